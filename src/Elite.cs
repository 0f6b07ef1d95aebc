/// <summary>
/// Marks a chessman as elite: isElite always returns true and the condition refuses dispel, so only
/// a forced removal takes it off. Its description appends the no-dispel notice to the elite text.
/// </summary>
public class Elite : Condition, IIsElite {
	public Elite()
	{
		
	}

	public override bool canBeDispelled ()
	{
		return false;
	}
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_elite_title");
	}

	public override string getBattleDescription()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_elite_desc") + loc.Get("battleinfo_no_dispel");
	}
	
	public override Condition.Category getCategory()
	{
		return Condition.Category.IsElite;
	}
	
	public override int getWeight()
	{
		return 100;
	}

	protected override void _activate ()
	{
		
	}

	protected override void _deactivate ()
	{
		
	}

	public bool isElite()
	{
		return true;
	}
}

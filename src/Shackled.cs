/// <summary>
/// Disables combat for as long as it stays on the chessman, since combatDisabled is always true and
/// no event removes it. At weight 101 it outranks Intermittent in the manager's lookup. Its merge
/// returns the run unchanged, so several Shackled conditions are all kept.
/// </summary>
public class Shackled : Condition, IDisableCombat {

	public Shackled()
	{
	}

	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_shackled_title");
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_shackled_desc");
	}

	public override string getAddonIconName()
	{
		return "state shackled";
	}

	public override int getWeight()
	{
		return 101;
	}
	
	public override Condition.Category getCategory()
	{
		return Condition.Category.DisableCombat;
	}
	
	public override System.Collections.Generic.List<Condition> mergeSameWeight(System.Collections.Generic.List<Condition> conditionWithSameWeight)
	{
		return conditionWithSameWeight;
	}


	protected override void _activate ()
	{
	}
	
	protected override void _deactivate ()
	{
	}
	
	public bool combatDisabled ()
	{
		return true;
	}
}

/// <summary>
/// Defines no event handling of its own: it only sets addon priority to -500, blocks dispelling,
/// returns no icon name and supplies localized battle title and description.
/// </summary>
public class KeyMaterial : ChessmanComponent, IBattleStart
{
	public KeyMaterial()
	{
	}

	public override int getAddonPriority()
	{
		return -500;
	}

	public override bool canBeDispelled()
	{
		return false;
	}

	public override string getAddonIconName()
	{
		return null;
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_key_material_title");
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_key_material_desc");
	}
}

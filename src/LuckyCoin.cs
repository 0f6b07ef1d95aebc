/// <summary>
/// Defines no event handling of its own: it only sets addon priority to -499, blocks dispelling,
/// returns no icon name and supplies localized battle title and description.
/// </summary>
public class LuckyCoin : ChessmanComponent, IBattleStart
{
	public LuckyCoin()
	{
	}

	public override int getAddonPriority()
	{
		return -499;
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
		return DCLocalization.instance.Get("battleinfo_lucky_coin_title");
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_lucky_coin_desc");
	}
}

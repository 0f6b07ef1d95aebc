/*
 * A Heal variant tied to battle start: it subscribes to BattleStart and fills {num} in its
 * localized title and description with the inherited amount, and it inherits its other behavior
 * from Heal.
 */
using System;

public class FastHeal : Heal, IBattleStart
{
	public FastHeal()
	{
	}

	public override string getBattleTitle()
	{
		string text = DCLocalization.instance.Get("battleinfo_fast_heal_title");
		// The placeholder is replaced with amount as converted by Convert.ToString.
		return text.Replace("{num}", Convert.ToString(amount));
	}

	public override string getBattleDescription()
	{
		string text = DCLocalization.instance.Get("battleinfo_fast_heal_desc");
		return text.Replace("{num}", Convert.ToString(amount));
	}

	protected override void _activate()
	{
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
	}
}

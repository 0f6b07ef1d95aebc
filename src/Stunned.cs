/*
 * Disables combat until the next battle end. At weight 102 it is the heaviest of these disablers,
 * so the manager's combatDisabled answers true while it is present. Equal-weight stuns are merged
 * through _mergeByLast. Activation registers for BattleEnd, and the first event received removes
 * it.
 */
using System.Collections;

public class Stunned : Condition, IDisableCombat, IGPEventHandler
{
	public Stunned()
	{
	}
	
	public override int getWeight()
	{
		return 102;
	}
	
	public override Condition.Category getCategory()
	{
		return Condition.Category.DisableCombat;
	}
	
	public override System.Collections.Generic.List<Condition> mergeSameWeight(System.Collections.Generic.List<Condition> conditionWithSameWeight)
	{
		return _mergeByLast(conditionWithSameWeight);
	}
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_stunned_title");
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_stunned_desc");
	}
	
	public override string getAddonIconName()
	{
		return "state stunned";
	}
	
	public bool combatDisabled ()
	{
			return true;
	}
	
	public IEnumerator onReceiveEvent (GPEvent e)
	{
				// The category is passed explicitly, and the removal is not forced, so it goes
				// through the dispel check.
				_chessman.cm.removeCondition(Condition.Category.DisableCombat, this);
		yield return null;
	}
	
	protected override void _activate ()
	{
		GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
	}
	
	protected override void _deactivate ()
	{
		GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);	
	}
}

/*
 * A Defense that lasts until the next battle end. At weight 101 it sorts after a plain Defense and
 * is not merged with it. Activation registers it for BattleEnd and _deactivate unregisters it. Any
 * event it receives removes it from the manager without force.
 */
using System.Collections;

public class DefenseOneTurn : Defense, IGPEventHandler{

	public DefenseOneTurn()
	{
	}
	
	public override int getWeight()
	{
		return 101;
	}

	public override string getAddonIconName()
	{
		return "state defense one turn";
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_defense_oneturn_title").Replace("{num}", reduceAmount.ToString());
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_defense_oneturn_desc").Replace("{num}", reduceAmount.ToString());
	}

	public IEnumerator onReceiveEvent (GPEvent e)
	{
		_chessman.cm.removeCondition(this);
		yield return null;
	}
	
	protected override void _activate ()
	{
		GamePlayManager gpm = GamePlayManager.instance;
		gpm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
	}
	
	protected override void _deactivate ()
	{
		GamePlayManager gpm = GamePlayManager.instance;
		gpm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
	}
}

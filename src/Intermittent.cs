/*
 * Lets a chessman fight only every other battle. While active it listens for combat events and
 * battle-end events. Its own combat moves it from Attackable to HadAttacked, the next battle end
 * moves it to Resting, and the battle end after that moves it back to Attackable. combatDisabled
 * is true only while Resting, which is also the only state that shows an icon.
 */
using System.Collections;

public class Intermittent : Condition, IDisableCombat, IGPEventHandler {
	
	IntermittentState intermittentState;
	
	public enum IntermittentState {
		Attackable,
		HadAttacked,
		Resting
	}
	
	public Intermittent()
	{	
	}
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_intermittent_title");
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_intermittent_desc");
	}
	
	public override string getAddonIconName()
	{
		if (getState() == IntermittentState.Resting) {
			return "state intermittent";
		} else {
			return null;
		}
	}
	
	
//-------------------------------------------------------------
//   Override Conditions methods.
//-------------------------------------------------------------
	
	public override Condition.Category getCategory()
	{
		return Condition.Category.DisableCombat;
	}
	
	public override int getWeight()
	{
		return 100;
	}
	
	public IEnumerator onReceiveEvent (GPEvent e)
	{
		ChessmanComponent cComp = e.sender as ChessmanComponent;
		// UnitCombat events from other chessmen are ignored; only the holder's own combat marks
		// it.
		if (e.type == ChessmanComponent.Type.UnitCombat && cComp.getChessman() == _chessman) {
			setState(IntermittentState.HadAttacked);
		}
	
		if (e.type == ChessmanComponent.Type.BattleEnd) {
			// A battle end while Attackable changes nothing, so a chessman that did not fight
			// stays ready. Example: it fights in battle 1, rests through battle 2 and may fight in
			// battle 3.
			if (getState() == IntermittentState.HadAttacked) {
				setState(IntermittentState.Resting);	
			} else if (getState() == IntermittentState.Resting) {
				setState(IntermittentState.Attackable);	
			}	
		}

		yield return null;
	}
	
	protected override void _activate ()
	{
		GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.UnitCombat, this);
		GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
		// Each activation starts the cycle afresh at Attackable.
		intermittentState = IntermittentState.Attackable;
	}
	
	protected override void _deactivate ()
	{
		GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.UnitCombat, this);
		GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
	}
	
	public bool combatDisabled ()
	{
		if (intermittentState == IntermittentState.Attackable || intermittentState == IntermittentState.HadAttacked) {
			return false;
		} else {
			return true;
		}
	}
	
	public IntermittentState getState ()
	{
		return intermittentState;
	}
	
	private void setState (IntermittentState newState)
	{
		intermittentState = newState;
		// The icon name depends on the state, so each change refreshes it.
		_chessman.updateAddonIcon ();
	}
}

/*
 * An FSM state whose enter blocks player input: battlefield events, the action and top buttons,
 * the leader UI and the hand chessmen are all disabled, and the pass tip is hidden.
 */
using UnityEngine;

using Nomads;

public class GPUIDisableState : FSMState<GamePlayManager>
{

	public GPUIDisableState() {
	}
	
	public void enter(GamePlayManager owner) {
		owner.uiController.disableBattlefieldUIEvent();
		owner.uiController.disableActionButton();
		owner.uiController.disableTopButton();
		owner.hero.holdLeaderUI();
		owner.hero.inactivateHandChessman();
		owner.uiController.hidePassTip();
	}
	
	public void update(GamePlayManager owner) {
	}
	
	public void exit(GamePlayManager owner) {
	}
}

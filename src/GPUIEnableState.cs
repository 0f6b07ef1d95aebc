/*
 * An FSM state whose enter reopens player input, reversing each lock the disabling state applies.
 */
using UnityEngine;

using Nomads;

public class GPUIEnableState : FSMState<GamePlayManager>
{

	public GPUIEnableState() {
	}
	
	public void enter(GamePlayManager owner) {
		owner.uiController.setTempFocus();
		owner.uiController.enableBattlefieldUIEvent();
		owner.uiController.enableActionButton();
		owner.uiController.enableTopButton();
		owner.hero.releaseLeaderUI();
		// Once a chessman has been played this turn, the hand only offers details and does not
		// activate the hand chessmen again.
		if (owner.hero.didPlayChessmanInTurn) {
			owner.hero.enableHandChessmanDetail();
		} else {
			owner.hero.activateHandChessman();
		}
		// The pass tip shows only when the hero has nothing left it can do.
		if (owner.hero.canDoSomething()) {
			owner.uiController.hidePassTip();
		} else {
			owner.uiController.showPassTip();
		}
	}
	
	public void update(GamePlayManager owner) {
	}
	
	public void exit(GamePlayManager owner) {
	}
}

/*
 * A click ends the turn at once unless the pass warning is on, the hero can still act, and has
 * played neither a chessman nor a leader this turn; then a reminder dialog asks for confirmation
 * first.
 */
using UnityEngine;
using System.Collections.Generic;

public class UEHPassButton : IUIEventHandler {
	public UEHPassButton() {
	}

	public virtual void onClick (GameObject o) {
		GamePlayManager gm = GamePlayManager.instance;
		
		// The "warn pass" preference defaults to 1, so the warning stays on until the player ticks
		// the dialog's toggle.
		if (PlayerPrefs.GetInt("warn pass", 1) == 1 && gm.hero.canDoSomething()) {
			if (!gm.hero.didPlayChessmanInTurn && !gm.hero.didPlayAnyLeader) {
				showPassWarnDialog(gm);
			} else {
				gm.endTurn();
			}
		} else {
			gm.endTurn();
		}
	}

	public void onPress (GameObject o, bool isDown) {
		if (isDown) {
			GamePlayManager.instance.uiController.buttonAnimation(o, null, false);
		}
	}

	public void onLongPress (GameObject o) {
	}

	public void onSelect (GameObject o, bool selected) {
	}

	public void onDrag (GameObject o, Vector2 delta) {
	}

	public void onDrop (GameObject o, GameObject drop) {
	}

	public void willRemove (GameObject o) {
	}

	private void showPassWarnDialog (GamePlayManager gm) {
		DCLocalization loc = DCLocalization.instance;
		ButtonInfo passButton = new ButtonInfo();
		
		passButton.buttonText = loc.Get("bf_btn_pass");
		passButton.buttonColor = Dialog.ButtonColor.Red;
		passButton.callback = delegate () {
			gm.uiController.dialogController.hideTopDialogThen(gm.endTurn);
		};
		
		List <ButtonInfo> buttonList = new List <ButtonInfo>();
		buttonList.Add(passButton);
		buttonList.Add(gm.uiController.dialogController.okThenCloseButton("bf_btn_dont_pass"));
		
		// The toggle shows checked when warnings are off; since this dialog only opens with the
		// preference at 1, it starts unchecked.
		bool toggleDescStatus = PlayerPrefs.GetInt("warn pass", 1) == 0;
		DialogMedium dialog = gm.uiController.dialogController.showMediumDialog(
			loc.Get("dialog_ttl_remind"),
			loc.Get("bf_pass_warning"),
			loc.Get("lbl_dont_ask_again"),
			toggleDescStatus,
			buttonList,
			true
		);
		
		// Each toggle change writes the preference at once, so unticking it turns warnings back
		// on.
		EventDelegate.Set(dialog.descToggle.onChange, delegate () {
			if (dialog.descToggle.value) {
				PlayerPrefs.SetInt("warn pass", 0);
			} else {
				PlayerPrefs.SetInt("warn pass", 1);
			}
		});
	}
}

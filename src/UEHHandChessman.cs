/*
 * Drives a hand chessman's button: press-down plays its button animation, a click finds or
 * attaches a StepHandChessman on the object and starts it, and a long press opens the detail panel
 * for the chessman.
 */
using UnityEngine;

public class UEHHandChessman : IUIEventHandler {
	protected Chessman _chessman;

	public UEHHandChessman() {
	}

	public UEHHandChessman(Chessman chessman) {
		_chessman = chessman;
	}

	public virtual void onClick (GameObject o) {
		GamePlayManager gm = GamePlayManager.instance;
		StepHandChessman step = o.GetComponent <StepHandChessman>();
		
		// Reuses a step already on the object, so repeated clicks don't add more components.
		if (step == null) {
			step = o.AddComponent <StepHandChessman>();
		}
		
		gm.stepController.beginStep(step);
	}

	public void onPress (GameObject o, bool isDown) {
		if (isDown) {
			_chessman.buttonAnimation(o, null, false);
		}
	}

	public virtual void onLongPress (GameObject o) {
		GamePlayManager.instance.uiController.detailPanel.showDetail(_chessman);
	}

	public void onSelect (GameObject o, bool selected) {
	}

	public void onDrag (GameObject o, Vector2 delta) {
	}

	public void onDrop (GameObject o, GameObject drop) {
	}

	public void willRemove (GameObject o) {
	}

	~UEHHandChessman () {
		_chessman = null;
	}
}

/*
 * Turns a flag press and click into a step: a press-down finds or attaches a StepValidPoint on the
 * object and caches it, then a click loads the action given to init into that step and starts it.
 */
using UnityEngine;

public class UEHEnableFlag : IUIEventHandler {
	protected IChessmanAction _action;
	protected StepValidPoint _step;

	public UEHEnableFlag() {
	}

	public virtual void onClick (GameObject o) {
		_step.init(_action);
		GamePlayManager.instance.stepController.beginStep(_step);
	}

	public void onPress (GameObject o, bool isDown) {
		// Only the first press-down after creation or willRemove looks up the step; later presses
		// reuse the cached one.
		if (isDown && _step == null) {
			_step = o.GetComponent <StepValidPoint>();

			if (_step == null) {
				_step = o.AddComponent <StepValidPoint>();
			}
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
		_action = null;
		_step = null;
	}

	public virtual void init (IChessmanAction action) {
		_action = action;
	}

	public IChessmanAction getActionComponent () {
		return _action;
	}
}

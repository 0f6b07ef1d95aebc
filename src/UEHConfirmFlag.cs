/*
 * A UI event handler for a confirm flag. init stores the chessman action. The first press finds,
 * or adds, a StepConfirmPoint on the flag, and a click binds the action to that step and begins
 * it.
 */
using UnityEngine;

using Nomads;

public class UEHConfirmFlag : IUIEventHandler
{
	protected IChessmanAction _action;
	protected StepConfirmPoint _step;
	
	public UEHConfirmFlag() {
	}
	
	public virtual void onClick(GameObject o) {
		_step.init(_action);
		GamePlayManager.instance.stepController.beginStep(_step);
	}
	
	public void onPress(GameObject o, bool isDown) {
		// The step is looked up only once; later presses reuse it until willRemove clears it.
		if (isDown && _step == null) {
			_step = o.GetComponent<StepConfirmPoint>();
			if (_step == null) {
				_step = o.AddComponent<StepConfirmPoint>();
			}
		}
	}
	
	public void onLongPress(GameObject o) {
	}
	
	public void onSelect(GameObject o, bool selected) {
	}
	
	public void onDrag(GameObject o, Vector2 delta) {
	}
	
	public void onDrop(GameObject o, GameObject drop) {
	}
	
	/// <summary>
	/// Clearing both references means that after reuse the next init and press must set them again.
	/// </summary>
	public void willRemove(GameObject o) {
		_action = null;
		_step = null;
	}

	public void init(IChessmanAction action) {
		_action = action;
	}
	
	public IChessmanAction getActionComponent() {
		return _action;
	}
}

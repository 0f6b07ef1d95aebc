/*
 * Lets the player mark or unmark a unit flag for sacrifice: a press-down caches a
 * StepSacrificeUnit found on or added to the object, and each click flips the selected state and
 * flag style, then passes the new state to the step, which is started only when toggleOblation
 * returns true.
 */
using UnityEngine;

public class UEHSacrificeFlag : IUIEventHandler {
	protected IChessmanAction _action;
	protected StepSacrificeUnit _step;
	protected bool _selected;

	public UEHSacrificeFlag() {
	}

	public virtual void onClick (GameObject o) {
		toggle(o.GetComponent <GamePlayFlag>());
		
		_step.init(_action);
		if (_step.toggleOblation(_selected)) {
			GamePlayManager.instance.stepController.beginStep(_step);
		}
	}

	public void onPress (GameObject o, bool isDown) {
		if (isDown && _step == null) {
			_step = o.GetComponent <StepSacrificeUnit>();
			
			if (_step == null) {
				_step = o.AddComponent <StepSacrificeUnit>();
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

	/// <summary>
	/// toggle picks the next style from this value alone, not from the flag's current style.
	/// </summary>
	public void init (IChessmanAction action, bool selected) {
		_action = action;
		_selected = selected;
	}

	public IChessmanAction getAction () {
		return _action;
	}

	public bool isSelected () {
		return _selected;
	}

	private void toggle (GamePlayFlag flag) {
		if (_selected) {
			_selected = false;
			
			flag.style = GamePlayFlag.Style.Sacrifice;
		} else {
			_selected = true;
			
			flag.style = GamePlayFlag.Style.SacrificeSelected;
		}
	}
}

/*
 * A press-down caches a StepSkillIcon found on or added to the object, and a click starts that
 * step with the stored action for proactive skills only, otherwise playing the alert sound.
 */
using UnityEngine;

public class UEHSkillDialogIcon : DCScriptBase, IUIEventHandler {
	protected IChessmanAction _action;
	protected SkillIcon.SkillType _skillType;
	protected StepSkillIcon _step;

	public UEHSkillDialogIcon() {
	}

	public virtual void onClick (GameObject o) {
		GamePlayManager gm = GamePlayManager.instance;
		
		if (_skillType == SkillIcon.SkillType.Proactive) {
			_step.init(_action);
			
			gm.stepController.beginStep(_step);
		} else {
			gm.playAlertSound();
		}
	}

	public void onPress (GameObject o, bool isDown) {
		// willRemove leaves the step set, so it is looked up once and kept for the handler's life.
		if (isDown && _step == null) {
			_step = o.GetComponent <StepSkillIcon>();
			
			if (_step == null) {
				_step = o.AddComponent <StepSkillIcon>();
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
	}

	/// <summary>
	/// actionOwner is not stored; only the action and skill type are kept.
	/// </summary>
	public void init (Chessman actionOwner, IChessmanAction action, SkillIcon.SkillType skillType) {
		_action = action;
		_skillType = skillType;
	}

	~UEHSkillDialogIcon () {
		_action = null;
	}

	public IChessmanAction getAction () {
		return _action;
	}

	public SkillIcon.SkillType getSkillType () {
		return _skillType;
	}
}

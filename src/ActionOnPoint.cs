/*
 * Lets a chessman act on a board point the player picks, with the effect itself supplied by a
 * ComponentImplement created by class name from the component's params. onAdd builds and
 * initialises that implement, and most queries (title, SP, icon, valid points) just delegate to
 * it. The step controller then drives the selection through onEnterStep and onLeaveStep. Hand or
 * skill-icon steps mark every valid point with an enable flag. A valid-point step shows the action
 * area plus one confirm flag, and a confirm-point step starts the onConfirmPoint coroutine. The
 * three flag lists are shared fields, so the leave and quit callbacks can hide whatever the enter
 * callbacks created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class ActionOnPoint : ChessmanComponent, IChessmanAction
{
	/// <summary>
	/// The effect object. It stays null when onAdd bails out early, and every member that delegates
	/// to it needs onAdd to have succeeded.
	/// </summary>
	protected ComponentImplement _implement;
	/// <summary>
	/// Set only from the "ultimate" param and false otherwise. When true, the ultimate animation
	/// plays before the effect.
	/// </summary>
	protected bool _isUltimate;
	
	/// <summary>
	/// Records which kind of step was entered last, so onLeaveStep can run the matching cleanup.
	/// </summary>
	protected enum ActionState
	{
		Hand,
		SkillIcon,
		SacrificeUnit,
		ValidPoint,
		ConfirmPoint,
	}
	protected ActionState state;
	
	/// <summary>
	/// Enable flags placed on valid points during the hand or skill-icon step. Each one's handler
	/// points back to this action.
	/// </summary>
	protected List<GamePlayFlag> enableFlagList;
	/// <summary>
	/// Flags showing the action area around the chosen point; replaced only when that area is
	/// non-empty.
	/// </summary>
	protected List<GamePlayFlag> actionFlagList;
	/// <summary>
	/// Holds the single confirm flag placed on the chosen point.
	/// </summary>
	protected List<GamePlayFlag> confirmFlagList;
	
	/// <summary>
	/// Each of three failures logs an error and returns, leaving _implement null: no param
	/// dictionary, no "name" key, or a name that does not create a ComponentImplement. The optional
	/// "param" entry is itself a JSON object string. It is deserialized into a string dictionary
	/// and passed to init, and null is passed when it is absent.
	/// </summary>
	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		ChessmanComponentData componentData = data as ChessmanComponentData;
		
		if (componentData.param == null)
		{
			Debug.LogError("[ActionOnPoint][onAdd] This component requires param");
			
			return;
		}
		
		if (componentData.param.ContainsKey("name") == false)
		{
			Debug.LogError("[ActionOnPoint][onAdd] This component requires 'name' param");
			
			return;
		}
		
		// CreateInstance takes a type name; the as-cast yields null if the created object is not a
		// ComponentImplement.
		_implement = ScriptableObject.CreateInstance(componentData.param["name"]) as ComponentImplement;
		
		if (_implement == null)
		{
			Debug.LogError("[ActionOnPoint][onAdd] Create implement failed, name: " + componentData.param["name"]);
			
			return;
		}
		
		if (componentData.param.ContainsKey("ultimate"))
		{
			// bool.Parse accepts "true" or "false" in any letter case and throws FormatException
			// for anything else.
			_isUltimate = bool.Parse(componentData.param["ultimate"]);
		}
		
		Dictionary<string, string> implementParam;
		
		if (componentData.param.ContainsKey("param"))
		{
			implementParam = JsonReader.Deserialize<Dictionary<string, string>>(componentData.param["param"]);
		}
		else
		{
			implementParam = null;
		}
		
		_implement.init(chessman, this, implementParam);
	}
	
	/// <summary>
	/// Fills the localized "skill_format" template. For example, a template "{skill_name} [{sp}]"
	/// with implement title "Blast" and SP 3 gives "Blast [3]".
	/// </summary>
	public override string getBattleTitle()
	{
		DCLocalization instance = DCLocalization.instance;
		
		string title = instance.Get("skill_format");
		
		title = title.Replace("{skill_name}", _implement.getBattleTitle());
		title = title.Replace("{sp}", actionSP().ToString());
		
		return title;
	}
	
	public override string getBattleDescription()
	{
		return _implement.getBattleDescription();
	}
	
	public override bool canBeDispelled()
	{
		return false;
	}
	
	public string iconSpriteName()
	{
		return _implement.getIconSpriteName();
	}
	
	public int actionSP()
	{
		return _implement.getActionSP();
	}
	
	public SkillIcon.SkillType skillType()
	{
		return _implement.getActionType();
	}
	
	public bool isUltimate()
	{
		return _isUltimate;
	}
	
	public string getDungeonSkillTitle()
	{
		return _implement.getBattleTitle();
	}
	
	/// <summary>
	/// Both the chessman's general action conditions and the implement's own check must pass. The
	/// base ComponentImplement always answers false.
	/// </summary>
	public virtual bool canPlay()
	{
		return _chessman.cm.checkActionConditions() && _implement.canDoAction();
	}
	
	/// <summary>
	/// Dispatches on the runtime type of the step. Hand and skill-icon steps share the same setup.
	/// An unrecognised step is logged and leaves state unchanged.
	/// </summary>
	public virtual void onEnterStep(Step sender)
	{
		StepHandChessman stepHand = sender as StepHandChessman;
		
		if (stepHand != null)
		{
			state = ActionState.Hand;
			enterHandStep();
			
			return;
		}
		
		StepSkillIcon stepSkill = sender as StepSkillIcon;
		
		if (stepSkill != null)
		{
			state = ActionState.SkillIcon;
			enterHandStep();
			
			return;
		}
		
		StepValidPoint stepValid = sender as StepValidPoint;
		
		if (stepValid != null)
		{
			state = ActionState.ValidPoint;
			enterValidPointStep(stepValid);
			
			return;
		}
		
		StepConfirmPoint stepConfirm = sender as StepConfirmPoint;
		
		if (stepConfirm != null)
		{
			state = ActionState.ConfirmPoint;
			enterConfirmPointStep(stepConfirm);
			
			return;
		}
		
		Debug.LogError("[ActionOnPoint][onEnterStep] Cannot handle this step : " + sender.stepName());
	}
	
	/// <summary>
	/// Relies on state having been set by the matching onEnterStep; leaving a confirm-point step
	/// does nothing.
	/// </summary>
	public virtual void onLeaveStep(Step nextStep)
	{
		switch (state)
		{
		case ActionState.Hand:
		case ActionState.SkillIcon:
			
			leaveHandStep(nextStep);
			break;
			
		case ActionState.ValidPoint:
			
			leaveValidPointStep();
			break;
			
		case ActionState.ConfirmPoint:
			
			leaveConfirmPointStep();
			break;
		}
	}
	
	/// <summary>
	/// Null checks are needed because each list is created only when its step is first entered.
	/// Clearing drops the references so a second quit hides nothing twice.
	/// </summary>
	public virtual void onQuitStep()
	{
		GamePlayManager instance = GamePlayManager.instance;
		
		if (enableFlagList != null)
		{
			instance.prefabCenter.hideGamePlayFlags(enableFlagList);
			enableFlagList.Clear();
		}
		
		if (actionFlagList != null)
		{
			instance.prefabCenter.hideGamePlayFlags(actionFlagList);
			actionFlagList.Clear();
		}
		
		if (confirmFlagList != null)
		{
			instance.prefabCenter.hideGamePlayFlags(confirmFlagList);
			confirmFlagList.Clear();
		}
	}
	
	/// <summary>
	/// Holds the UI for the whole sequence. It plays the ultimate animation, fires OnLeaderSkill
	/// only when isSkillAction is true (a leader with a proactive action), then runs the
	/// implement's effect and resolves deaths. A hero leader is recorded as played only after all
	/// of that.
	/// </summary>
	public virtual IEnumerator onConfirmPoint(Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		gm.holdUI();
		
		if (_isUltimate)
		{
			yield return StartCoroutine(gm.uiController.ultimateController.playUltimateAnimation(_chessman.ultimateName, _chessman.camp));
		}
		
		if (_implement.isSkillAction())
		{
			Hashtable skillEventData = gm.eventCenter.defaultData(Type.OnLeaderSkill);
			
			skillEventData["chessman"] = _chessman;
			skillEventData["actionAddon"] = this;
			
			yield return gm.StartCoroutine(gm.eventCenter.startEvent(Type.OnLeaderSkill, _chessman, skillEventData));
		}
		
		yield return gm.StartCoroutine(_implement.onConfirmPoint(placeOn));
		
		yield return gm.StartCoroutine(gm.deadFlow.runDeadFlow());
		
		if (_chessman.type == Chessman.ChessmanType.Leader && _chessman.camp == DCPlayer.Camp.Hero)
		{
			gm.hero.didPlayedLeader(_chessman);
		}
		
		gm.releaseUI();
	}
	
	public List<Vector3> getValidPoints()
	{
		return _implement.getValidPoints();
	}

	#region protected
	
	/// <summary>
	/// When the action is playable and has points, it creates one Enable flag per valid point, so
	/// with 3 points flag i sits on point i for i = 0..2. Otherwise, including the case of an empty
	/// point list, it breaks the step chain and shows the cannot-play dialog.
	/// </summary>
	protected virtual void enterHandStep()
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		if (canPlay())
		{
			List<Vector3> validPoints = _implement.getValidPoints();
			
			if (validPoints == null || validPoints.Count == 0)
			{
				gm.stepController.breakSteps();
				
				showCannotPlayDialog(gm);
			}
			else
			{
				int flagCount = validPoints.Count;
				// Indexes the result up to flagCount, so getGamePlayFlags must return at least
				// that many flags.
				enableFlagList = gm.prefabCenter.getGamePlayFlags(flagCount, GamePlayFlag.Style.Enable);
				
				for (int i = 0; i < flagCount; i++)
				{
					GamePlayFlag flag = enableFlagList[i];
					flag.point = validPoints[i];
					flag.transform.localPosition = gm.bf.pointToLocalPosition(validPoints[i], 0);
					
					UEHEnableFlag handler = new UEHEnableFlag();
					handler.init(this);
					flag.setHandler(handler);
				}
			}
		}
		else
		{
			gm.stepController.breakSteps();
			
			showCannotPlayDialog(gm);
		}
	}
	
	/// <summary>
	/// Only hides the enable flags; the list is cleared later by onQuitStep.
	/// </summary>
	protected virtual void leaveHandStep(Step nextStep)
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		gm.prefabCenter.hideGamePlayFlags(enableFlagList);
	}
	
	/// <summary>
	/// The area is computed from the point the player chose in this step. The confirm flag is then
	/// placed on that same point.
	/// </summary>
	protected void enterValidPointStep(StepValidPoint step)
	{
		Vector3 fromPoint = step.getPoint();
		List<Vector3> actionArea = _implement.getActionArea(fromPoint);
		
		showActionAreaWithAnimation(actionArea, fromPoint);
		
		showConfirmFlag(fromPoint);
	}
	
	protected void leaveValidPointStep()
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		gm.prefabCenter.hideGamePlayFlags(actionFlagList);
	}
	
	/// <summary>
	/// Removes the flag from confirmFlagList before animating it, so hiding the list elsewhere
	/// during the tween skips it. The flag's collider is off so it cannot be tapped again. Over 0.2
	/// s it scales to 2x and fades to zero. When the scale tween ends, the collider is restored and
	/// the flag goes back into the list just to be hidden.
	/// </summary>
	protected void enterConfirmPointStep(StepConfirmPoint step)
	{
		GamePlayManager gm = GamePlayManager.instance;
		float time = 0.2f;
		
		GamePlayFlag flag = confirmFlagList[0];
		confirmFlagList.Clear();
		flag.GetComponent<Collider>().enabled = false;
		
		TweenScale tweenScale = TweenScale.Begin(flag.gameObject, time, Vector3.one * 2.0f);
		TweenAlpha.Begin(flag.gameObject, time, 0.0f);
		
		TweenSet tweenSet = TweenSet.create();
		tweenSet.addTween(tweenScale);
		tweenSet.onFinished += () => {
			
			flag.GetComponent<Collider>().enabled = true;
			confirmFlagList.Add(flag);
			
			gm.prefabCenter.hideGamePlayFlags(confirmFlagList);
		};
		
		// run confirm event
		gm.StartCoroutine(onConfirmPoint(flag.point));
		
		// if already selected point, break other step
		gm.stepController.breakSteps();
	}
	
	protected void leaveConfirmPointStep()
	{
		// do nothing
	}
	
	/// <summary>
	/// A reason supplied by the chessman's conditions wins. The implement's text is used only when
	/// that reason is null or empty.
	/// </summary>
	protected void showCannotPlayDialog(GamePlayManager gm)
	{
		string desc = _chessman.cm.getCannotDoActionDesc();
		
		if (string.IsNullOrEmpty(desc))
		{
			desc = _implement.descriptionForCannotPlayDialog();
		}
		
		showCannotPlayDialog(gm, desc);
	}
	
	/// <summary>
	/// Shows the description with a single OK button that closes the dialog.
	/// </summary>
	protected void showCannotPlayDialog(GamePlayManager gm, string description)
	{
		List<ButtonInfo> buttonInfos = new List<ButtonInfo>();
		buttonInfos.Add(gm.uiController.dialogController.okThenCloseButton(null));
		
		gm.uiController.dialogController.showSmallDialog(description, buttonInfos, false);
	}
	
	/// <summary>
	/// Null or empty areas show nothing and leave actionFlagList as it was. The loop runs over
	/// actionFlagList.Count, so it assumes one flag was returned per area point. Each flag animates
	/// from the chosen point to its own area point.
	/// </summary>
	protected void showActionAreaWithAnimation(List<Vector3> actionArea, Vector3 fromPoint)
	{
		if (actionArea == null || actionArea.Count == 0)
		{
			return;
		}
		
		GamePlayManager gm = GamePlayManager.instance;
		actionFlagList = gm.prefabCenter.getGamePlayFlags(actionArea.Count, GamePlayFlag.Style.Action);
		
		for (int i = 0, count = actionFlagList.Count; i < count; i++)
		{
			GamePlayFlag flag = actionFlagList[i];
			flag.point = actionArea[i];
			
			gm.uiController.showActionFlag(flag.gameObject, gm.bf.pointToLocalPosition(fromPoint, 0), gm.bf.pointToLocalPosition(actionArea[i], 0));
		}
	}
	
	/// <summary>
	/// Replaces confirmFlagList with a fresh one-flag list whose handler routes taps back to this
	/// action.
	/// </summary>
	protected void showConfirmFlag(Vector3 fromPoint)
	{
		GamePlayManager gm = GamePlayManager.instance;
		confirmFlagList = gm.prefabCenter.getGamePlayFlags(1, GamePlayFlag.Style.Confirm);
		
		confirmFlagList[0].point = fromPoint;
		confirmFlagList[0].transform.localPosition = gm.bf.pointToLocalPosition(fromPoint, 0);
		
		UEHConfirmFlag handler = new UEHConfirmFlag();
		handler.init(this);
		confirmFlagList[0].setHandler(handler);
	}
	#endregion
}

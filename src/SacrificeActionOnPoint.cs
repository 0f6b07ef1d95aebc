/*
 * Adds a sacrifice phase to point actions: the player marks allied units as oblations before
 * choosing a target, and those units are sacrificed when the action is confirmed. onEnterStep maps
 * each step type to an ActionState and its enter handler. onLeaveStep then uses that saved state
 * to pick the cleanup. The hand step places sacrifice flags on allies, and the sacrifice step
 * shows enable flags on points that are valid once the oblations are gone. onConfirmPoint
 * sacrifices them and then runs the implement and the dead flow. oblationList and the flag lists
 * are shared across these steps, and onQuitStep resets them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SacrificeActionOnPoint : ActionOnPoint, ISacrificeAction
{
	protected List<Chessman> oblationList;
    protected List<GamePlayFlag> oblationFlagList;

	/// <summary>
	/// Number of oblations required; defaults to 1 and is set from the component's amount
	/// parameter.
	/// </summary>
	protected int oblationAmount = 1;

	public SacrificeActionOnPoint()
	{

	}

	public int getOblationAmount()
	{
		return oblationAmount;
	}
	public List<Chessman> getSacrificeList()
    {
        return oblationList;
    }
	/// <summary>
	/// The list is created on first use. The result turns true once the required count is reached,
	/// so with amount 2 the second add returns true.
	/// </summary>
	public bool addOblation(Chessman oblation)
	{
		if (oblationList == null) {
			oblationList = new List<Chessman>(oblationAmount);
		}
		oblationList.Add(oblation);
		return oblationList.Count >= oblationAmount;
	}
	public void removeOblation(Chessman oblation)
	{
		if (oblationList == null) {
			oblationList = new List<Chessman>(oblationAmount);
		}
		else{
			oblationList.Remove(oblation);
		}
	}

	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);

		ChessmanComponentData componentData = _componentData;
		if (componentData.param.ContainsKey ("amount")) {
			oblationAmount = int.Parse(componentData.param["amount"]);
		}
	}

	/// <summary>
	/// The ally count is checked first, so base.canPlay is skipped when the sacrifice cannot be
	/// paid.
	/// </summary>
	public override bool canPlay ()
	{
		return hasEnoughAllies () && base.canPlay ();
	}

	#region implement ActionOnPoint

	/// <summary>
	/// Each recognised step type sets state before its handler runs. An unknown step only logs an
	/// error and leaves state unchanged.
	/// </summary>
	public override void onEnterStep (Step sender)
	{
		StepHandChessman handChessman = sender as StepHandChessman;
		if (handChessman != null) {
			state = ActionState.Hand;
			enterHandStep ();
			return;
		}
		StepSkillIcon skillIcon = sender as StepSkillIcon;
		if (skillIcon != null) {
			state = ActionState.SkillIcon;
			enterHandStep ();
			return;
		}
		StepSacrificeUnit sacrificeUnit = sender as StepSacrificeUnit;
		if (sacrificeUnit != null) {
			state = ActionState.SacrificeUnit;
			enterSacrificeStep ();
			return;
		}
		StepValidPoint validPoint = sender as StepValidPoint;
		if (validPoint != null) {
			state = ActionState.ValidPoint;
			enterValidPointStep (validPoint);
			return;
		}
		StepConfirmPoint confirmPoint = sender as StepConfirmPoint;
		if (confirmPoint != null) {
			state = ActionState.ConfirmPoint;
			enterConfirmPointStep (confirmPoint);
			return;
		}
		Debug.LogError ("[SacrificeActionOnPoint][onEnterStep] Cannot handle this step : " + sender.stepName ());
	}

	public override void onLeaveStep (Step nextStep)
	{
		// Dispatches on the state recorded at entry, not on nextStep; any other state gets no
		// cleanup.
		switch (state) {
		case ActionState.Hand:
		case ActionState.SkillIcon:
			leaveHandStep (nextStep);
			break;
		case ActionState.SacrificeUnit:
			leaveSacrificeStep (nextStep);
			break;
		case ActionState.ValidPoint:
			leaveValidPointStep ();
			break;
		case ActionState.ConfirmPoint:
			leaveConfirmPointStep ();
			break;
		}
	}

	public override void onQuitStep ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		base.onQuitStep ();
		// Quitting hides the sacrifice flags and restores the chosen oblations to their
		// battlefield layout before emptying the list, undoing the will-sacrifice look.
		if (oblationFlagList != null) {
            gm.prefabCenter.hideGamePlayFlags(oblationFlagList);
			oblationFlagList.Clear();
		}
		if (oblationList != null) {
			oblationBattlefieldLayout();
			oblationList.Clear();
		}
	}

	public override IEnumerator onConfirmPoint (Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;

		// The UI stays held for the whole sequence and is released only at the end.
		gm.holdUI ();

        // Oblations are sacrificed and their events processed before the ultimate animation, the
        // leader-skill event and the implement's own effect.
        yield return StartCoroutine(sacrificeOblations ());
		if (_isUltimate) {
			yield return new WaitForSeconds(1.0f);
			yield return StartCoroutine(gm.uiController.ultimateController.playUltimateAnimation(_chessman.ultimateName, _chessman.camp));
		}
        if (_implement.isSkillAction())
        {
            Hashtable skillEventData = gm.eventCenter.defaultData(ChessmanComponent.Type.OnLeaderSkill);
            skillEventData["chessman"] = _chessman;
            skillEventData["actionAddon"] = this;
            yield return gm.StartCoroutine(gm.eventCenter.startEvent(ChessmanComponent.Type.OnLeaderSkill, _chessman, skillEventData));
        }
		yield return gm.StartCoroutine (_implement.onConfirmPoint (placeOn));
		// The dead flow runs after the implement, so deaths it causes are resolved before the
		// leader play is reported to the hero.
		yield return gm.StartCoroutine (gm.deadFlow.runDeadFlow ());

		if (_chessman.type == Chessman.ChessmanType.Leader && _chessman.camp == DCPlayer.Camp.Hero) {
			gm.hero.didPlayedLeader(_chessman);
		}

		gm.releaseUI ();
	}

	#endregion implement ActionOnPoint

	// step
	protected override void enterHandStep ()
	{
		GamePlayManager gm = GamePlayManager.instance;

		// A shortage of allies breaks the step chain with its own message. Otherwise a failing
		// canPlay breaks it with the default dialog.
		if ( hasEnoughAllies() )
		{
			if (canPlay ())
			{
                List<Chessman> list = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
                // One sacrifice flag is fetched per ally and placed on that ally's point, with a
                // handler initialised with this action.
                oblationFlagList = gm.prefabCenter.getGamePlayFlags(list.Count, GamePlayFlag.Style.Sacrifice);
                for (int i = 0, count = list.Count; i < count; i++)
                {
                    GamePlayFlag flag = oblationFlagList[i];
                    flag.point = list[i].point;
                    flag.transform.localPosition = gm.bf.pointToLocalPosition(flag.point, 0);
                    UEHSacrificeFlag sacrificeFlag = new UEHSacrificeFlag();
                    sacrificeFlag.init(this, false);
                    flag.setHandler(sacrificeFlag);
                }
			}
			else{
				gm.stepController.breakSteps();
				showCannotPlayDialog(gm);
			}
		}
		else{
			gm.stepController.breakSteps();
			showCannotPlayDialog(gm, DCLocalization.instance.Get("bf_not_enough_unit_for_sacrifice"));
		}
	}
	protected override void leaveHandStep (Step nextStep)
	{
		if (oblationFlagList != null) {
			GamePlayManager gm = GamePlayManager.instance;
            gm.prefabCenter.hideGamePlayFlags(oblationFlagList);
			oblationFlagList.Clear ();
		}
	}

	protected void enterSacrificeStep ()
	{
		GamePlayManager gm = GamePlayManager.instance;

		// Chosen oblations switch to their will-sacrifice layout as this step begins.
		oblationWillSacrificeLayout ();

		// some unit fly above cannot play area
		gm.bf.unitController.removeUnitsTemporarily (oblationList);

		// show around empty grid as action valid area
		List<Vector3> validPoints = _implement.getValidPoints ();

		// Reverting right after the query limits the removal to computing validPoints.
		gm.bf.unitController.revertTemporarilyRemovedUnits ();

		int count = validPoints.Count;
        // enableFlagList is the inherited flag list that leaveSacrificeStep hides.
        enableFlagList = gm.prefabCenter.getGamePlayFlags(count, GamePlayFlag.Style.Enable);
        for (int i = 0; i < count; i++)
        {
            GamePlayFlag flag = enableFlagList[i];
            flag.point = validPoints[i];
            flag.transform.localPosition = gm.bf.pointToLocalPosition(validPoints[i], 0);
            UEHEnableFlag enableFlag = new UEHEnableFlag();
            enableFlag.init(this);
            flag.setHandler(enableFlag);
        }
	}

	protected void leaveSacrificeStep (Step nextStep)
	{
        GamePlayManager.instance.prefabCenter.hideGamePlayFlags(enableFlagList);
    }

	protected void oblationWillSacrificeLayout ()
	{
		if (oblationList != null) {
			for (int i = 0; i < oblationList.Count; i++) {
				oblationList[i].willSacrificeLayout ();
			}
		}
	}
	protected void oblationBattlefieldLayout ()
	{
		if (oblationList != null) {
			for (int i = 0; i < oblationList.Count; i++) {
				oblationList[i].battlefieldLayout (false);
			}
		}
	}

	protected bool hasEnoughAllies ()
	{
		// Dungeon-side casters skip the ally count entirely.
		if (_chessman.camp == DCPlayer.Camp.Dungeon) {
			return true;
		} 
		GamePlayManager gm = GamePlayManager.instance;
		// Counts allies at the ImmuneLeaderSkill level; with amount 2 and one such ally the result
		// is false.
		return gm.bf.unitController.getChessmanList (_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count >= oblationAmount; 
	}

	protected IEnumerator sacrificeOblations()
	{
        if (oblationList == null || oblationList.Count == 0 )
            yield break;

        // A copy is iterated, so the loops are not disturbed if oblationList changes while the
        // flows run.
        List<Chessman> list = new List<Chessman>(oblationList);
        yield return new WaitForSeconds(0.1f);
        // All but the last sacrifice flow start without waiting. Only the last is awaited before
        // events run, so the flows overlap.
        for (int i = 0; i < list.Count - 1; i++)
        {
            StartCoroutine(list[i].sacrificeFlow());
        }
        yield return StartCoroutine(list[list.Count - 1].sacrificeFlow());
        yield return StartCoroutine(GamePlayManager.instance.eventCenter.startEvent());
        // Entries that are still non-null are marked out of battle after the events.
        for (int i = 0; i < list.Count; i++)
        {
            if( list[i] != null)
            list[i].inBattle = false;
        }
	}
}

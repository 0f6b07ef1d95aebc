/*
 * Wraps a configurable implementation object as a chessman action that the step controller drives.
 * onAdd reads the component params and creates the named ComponentImplement as a ScriptableObject,
 * passing it an optional JSON dictionary; most queries (title, SP, icon, valid points) are
 * forwarded to it. Entering a hand or skill-icon step either shows one enlarged enable flag whose
 * handler points back here, or breaks the steps and shows a dialog. A valid-point step starts
 * onConfirmPoint as a coroutine and breaks the steps, and the state field lets onLeaveStep undo
 * the matching setup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionOnBattlefield : ChessmanComponent, IChessmanAction {

    protected enum ActionState {
        Hand,
        SkillIcon,
        SacrificeUnit,
        ValidPoint,
    }

    /// <summary>
    /// Created from the 'name' param in onAdd; it stays null if any check there fails, and the
    /// forwarding members below assume onAdd succeeded.
    /// </summary>
    protected ComponentImplement _implement;
    protected bool _isUltimate;
    /// <summary>
    /// Kind of step last entered; onEnterStep sets it and onLeaveStep reads it to pick the cleanup.
    /// </summary>
    protected ActionState state;
    /// <summary>
    /// Flags fetched when a hand or skill-icon step can be played; index 0 is the enlarged one with
    /// the handler, and leaveHandStep and onQuitStep shrink it and hide the list.
    /// </summary>
    protected List<GamePlayFlag> enableFlagList;

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);

        ChessmanComponentData cd = data as ChessmanComponentData;
        if (cd.param == null) {
            Debug.LogError("[ActionOnBattlefield][onAdd] This component requires param");
            return;
        }
        if (!cd.param.ContainsKey("name")) {
            Debug.LogError("[ActionOnBattlefield][onAdd] This component requires 'name' param");
            return;
        }

        // The 'name' param must be the class name of a ComponentImplement subclass; any other name
        // makes the cast yield null and onAdd stops.
        _implement = ScriptableObject.CreateInstance(cd.param["name"]) as ComponentImplement;
        if (_implement == null) {
            Debug.LogError("[ActionOnBattlefield][onAdd] Create implement failed, name: " + cd.param["name"]);
            return;
        }

        if (cd.param.ContainsKey("ultimate")) {
            // bool.Parse accepts "true" or "false" in any letter case and throws on any other
            // text.
            _isUltimate = bool.Parse(cd.param["ultimate"]);
        }

        Dictionary<string, string> param;
        // The nested 'param' value is itself a JSON object string, read as string pairs; when it
        // is absent the implementation receives null and applies its own defaults.
        if (cd.param.ContainsKey("param")) {
            param = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, string>>(cd.param["param"]);
        } else {
            param = null;
        }
        _implement.init(chessman, this, param);
    }

    #region Implement UI

    public override string getBattleTitle() {
        DCLocalization loc = DCLocalization.instance;
        // Fills the localized template; for example a template "{skill_name} ({sp})" with title
        // "Fire" and SP 3 becomes "Fire (3)".
        string t = loc.Get("skill_format");
        t = t.Replace("{skill_name}", _implement.getBattleTitle());
        t = t.Replace("{sp}", actionSP().ToString());
        return t;
    }

    public override string getBattleDescription() {
        return _implement.getBattleDescription();
    }

    #endregion

    public override bool canBeDispelled() {
        return false;
    }

    #region Implement Action

    public string iconSpriteName() {
        return _implement.getIconSpriteName();
    }

    public int actionSP() {
        return _implement.getActionSP();
    }

    public SkillIcon.SkillType skillType() {
        return _implement.getActionType();
    }

    public bool isUltimate() {
        return _isUltimate;
    }

    public string getDungeonSkillTitle() {
        return _implement.getBattleTitle();
    }

    public virtual bool canPlay() {
        // The action is playable only if both the chessman's condition manager and the
        // implementation allow it.
        return _chessman.cm.checkActionConditions() && _implement.canDoAction();
    }

    public virtual void onEnterStep(Step sender) {
        // Steps are told apart by runtime type; hand and skill-icon steps share the same setup and
        // differ only in the recorded state.
        StepHandChessman handStep = sender as StepHandChessman;
        if (handStep != null) {
            state = ActionState.Hand;
            enterHandStep();
            return;
        }

        StepSkillIcon skillIconStep = sender as StepSkillIcon;
        if (skillIconStep != null) {
            state = ActionState.SkillIcon;
            enterHandStep();
            return;
        }

        StepValidPoint validPointStep = sender as StepValidPoint;
        if (validPointStep != null) {
            state = ActionState.ValidPoint;
            enterValidPointStep(validPointStep);
            return;
        }

        // Any other step type is logged and leaves state unchanged.
        Debug.LogError("[ActionOnBattlefield][onEnterStep] Cannot handle this step : " + sender.stepName());
    }

    public virtual void onLeaveStep(Step nextStep) {
        // Cleanup depends on the step that was entered, not on nextStep.
        switch (state) {
            case ActionState.Hand:
            case ActionState.SkillIcon:
                leaveHandStep(nextStep);
                break;
            case ActionState.ValidPoint:
                leaveValidPointStep();
                break;
        }
    }

    public virtual void onQuitStep() {
        GamePlayManager gm = GamePlayManager.instance;
        // A quit can come before any flag was fetched, so the list is checked before it is
        // restored and hidden.
        if (enableFlagList != null && enableFlagList.Count > 0) {
            toSmallFlag(enableFlagList[0]);
            gm.prefabCenter.hideGamePlayFlags(enableFlagList);
        }
    }

    public virtual IEnumerator onConfirmPoint(Vector3 placeOn) {
        GamePlayManager gm = GamePlayManager.instance;
        // The UI stays held for the whole sequence and is released only after the dead flow and
        // the leader bookkeeping.
        gm.holdUI();

        if (_isUltimate) {
            // Order: ultimate animation, then the OnLeaderSkill event for skill actions, then the
            // implementation's effect, so event listeners run before the effect.
            yield return StartCoroutine(gm.uiController.ultimateController.playUltimateAnimation(_chessman.ultimateName, _chessman.camp));
        }
        if (_implement.isSkillAction()) {
            Hashtable skillEventData = gm.eventCenter.defaultData(Type.OnLeaderSkill);
            skillEventData["chessman"] = _chessman;
            skillEventData["actionAddon"] = this;
            yield return gm.StartCoroutine(gm.eventCenter.startEvent(Type.OnLeaderSkill, _chessman, skillEventData));
        }
        yield return gm.StartCoroutine(_implement.onConfirmPoint(placeOn));

        // Dead units are resolved after the effect, so units it killed are handled before the UI
        // is released.
        yield return gm.StartCoroutine(GamePlayManager.instance.deadFlow.runDeadFlow());

        // Only a leader of the hero camp is reported to gm.hero.
        if (_chessman.type == Chessman.ChessmanType.Leader && _chessman.camp == DCPlayer.Camp.Hero) {
            gm.hero.didPlayedLeader(_chessman);
        }

        gm.releaseUI();
    }

    public List<Vector3> getValidPoints() {
        return _implement.getValidPoints();
    }
    #endregion

    #region Steps


    protected virtual void enterHandStep() {
        GamePlayManager gm = GamePlayManager.instance;
        if (canPlay()) {
            // A single enable flag is fetched, enlarged, and given a UEHEnableFlag handler that
            // refers back to this action.
            enableFlagList = gm.prefabCenter.getGamePlayFlags(1, GamePlayFlag.Style.Enable);
            enableFlagList[0] = toBigFlag(enableFlagList[0]);
            UEHEnableFlag handler = new UEHEnableFlag();
            handler.init(this);
            enableFlagList[0].setHandler(handler);
        } else {
            // If the action cannot be played, the step sequence is broken first and a dialog then
            // explains why.
            gm.stepController.breakSteps();
            showCannotPlayDialog(gm);
        }
    }

    protected virtual void leaveHandStep(Step nextStep) {
        GamePlayManager gm = GamePlayManager.instance;
        toSmallFlag(enableFlagList[0]);
        gm.prefabCenter.hideGamePlayFlags(enableFlagList);
    }

    #region ValidPointStep

    protected void enterValidPointStep(StepValidPoint step) {
        GamePlayManager gm = GamePlayManager.instance;
        Vector3 point = step.getPoint();
        // The confirm coroutine runs on the GamePlayManager, so breaking the steps on the next
        // line does not stop it.
        gm.StartCoroutine(onConfirmPoint(point));
        gm.stepController.breakSteps();
    }

    protected void leaveValidPointStep() {
    }

    #endregion
    #endregion

    #region Utility

    protected GamePlayFlag toBigFlag(GamePlayFlag flag) {
        GamePlayManager gm = GamePlayManager.instance;
        // Places the flag at grid point (2,2) at 640x640; the collider is refreshed so the touch
        // area matches the new size.
        flag.point = new Vector3(2, 2);
        flag.transform.localPosition = gm.bf.pointToLocalPosition(flag.point);
        flag.sprite.width = 640;
        flag.sprite.height = 640;
        NGUITools.UpdateWidgetCollider(flag.gameObject);
        return flag;
    }

    protected GamePlayFlag toSmallFlag(GamePlayFlag flag) {
        // Restores unit scale and 128x128 size but does not move the flag back from (2,2).
        flag.transform.localScale = Vector3.one;
        flag.sprite.width = 128;
        flag.sprite.height = 128;
        NGUITools.UpdateWidgetCollider(flag.gameObject);
        return flag;
    }

    protected void showCannotPlayDialog(GamePlayManager gm) {
        // The condition manager's reason takes precedence; the implementation's text is used when
        // that is null or empty.
        string description = _chessman.cm.getCannotDoActionDesc();
        if (string.IsNullOrEmpty(description)) {
            description = _implement.descriptionForCannotPlayDialog();
        }
        showCannotPlayDialog(gm, description);
    }

    protected void showCannotPlayDialog(GamePlayManager gm, string description) {
        List<ButtonInfo> bis = new List<ButtonInfo>();
        // The dialog has a single OK button that closes it.
        bis.Add(gm.uiController.dialogController.okThenCloseButton());
        gm.uiController.dialogController.showSmallDialog(description, bis, false);
    }

    #endregion
}

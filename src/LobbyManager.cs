/*
 * Runs the lobby scene as a singleton that is found lazily. Start plays music, shows the frames,
 * then picks the first page in priority order: tutorial, pending battle verification, news, or
 * missions. Every page switch goes through _changePageFlow, which blocks input, awaits the old
 * page's leave, swaps the active objects, configures the bottom tabs and awaits the new page's
 * enter. checkNews runs on a one-second timer and reads currentPage and isChangeingPage so the
 * new-day dialog never opens mid-transition. Another one-second timer recomputes stamina. Loading
 * a gameplay or tutorial scene reuses the page flow with no target, deducts stamina, then loads
 * the level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LobbyManager : DCBase {
    private static LobbyManager mInstance;

    public static LobbyManager instance {
        get {
            // The scene is searched only on first access. OnDestroy clears the cache so a later
            // scene's instance can be found.
            if (mInstance == null) {
                mInstance = FindObjectOfType(typeof(LobbyManager)) as LobbyManager;
            }

            return mInstance;
        }
    }

    // members
    public AudioSource bgm;

    public AudioClip audioClipConfirm;
    public AudioClip audioClipCancel;
    public AudioClip audioClipAlert;
    public AudioClip audioClipCheckout;
    public AudioClip audioClipSmelt;
    public AudioClip audioClipPoke1;
    public AudioClip audioClipPoke2;
    public AudioClip audioClipPoke3;
    public AudioClip audioClipAward;
    public AudioClip audioClipChestOpen;
    public AudioClip audioClipNumberAdding;

    public DetailPanel detailPanel;
    public DCDialogController dialogController;

    public UIPanel blockingPanel;
    public UISprite whiteMask;

    public LobbyTopFrame topFrame;
    public LobbyBottomFrame bottomFrame;

    /// <summary>
    /// Holds fractional stamina, refreshed every second by updateStamina. _loadLevel reads it to
    /// charge stamina.
    /// </summary>
    private float _currentStamina;

    public List<LobbyPage> pages;
    private LobbyPage currentPage;

    /// <summary>
    /// True for the whole of _changePageFlow, and checkNews skips its check while it is set.
    /// </summary>
    private bool isChangeingPage;


    void OnDestroy() {
        if (mInstance == this) {
            mInstance = null;
        }

        unbindEvents();
    }

    public void playConfirmSound() {
        NGUITools.PlaySound(audioClipConfirm);
    }

    public void playCancelSound() {
        NGUITools.PlaySound(audioClipCancel);
    }

    public void playAlertSound() {
        NGUITools.PlaySound(audioClipAlert);
    }

    /// <summary>
    /// Stores the battle under key "d_2" with status Init. lobbyFlow checks that same key at
    /// startup and opens "verify battle result" when a record exists. This assumes the "missions"
    /// page is a PageMissions, because the cast yields null otherwise.
    /// </summary>
    public void saveBattleData(
        string battleId, DungeonData dungeonData,
        PlayerMissionData.MissionGroupData groupData, PlayerMissionData.MissionData missionData,
        PlayerInfoData stranger) {

        BattlefieldData data = new BattlefieldData();
        data.battleId = battleId;
        data.groupName = groupData.groupName;
        data.missionName = missionData.missionName;
        data.missionType = (getPage("missions") as PageMissions).getCurrentMissionType();
        data.dungeonData = dungeonData;
        data.status = BattlefieldData.BattleStatus.Init;
        data.stranger = stranger;
        DCIo.instance.writePersistentData<BattlefieldData>("d_2", data);
    }

    // flow
    IEnumerator Start() {
        yield return Resources.UnloadUnusedAssets();
        yield return new WaitForSeconds(0.5f);

        DCAudioController.playMusic(bgm, 3.0f);
        // Restores normal game speed on entering the lobby.
        Time.timeScale = 1.0f;

        bindEvents();
        topFrame.updatePlayerInfo(PlayerPostman.instance.playerData);
        // Tabs start disabled. Each page's flow enables or disables them according to the page's
        // isTabEnabled.
        bottomFrame.disableAllTabs();
        topFrame.show();
        // bottomFrame.show returns the duration of its animation, so lobbyFlow starts only once
        // the frame is in place.
        yield return new WaitForSeconds(bottomFrame.show());

        yield return StartCoroutine(lobbyFlow());
    }

    void bindEvents() {
        // Both timers fire immediately and then once a second until unbindEvents cancels them.
        InvokeRepeating("checkNews", 0, 1);
        InvokeRepeating("oneSecondPassed", 0, 1);
        Nomads.NotificationCenter.DefaultCenter().onNotification("show detail info", null, onNotifyShowDetail);
    }

    void unbindEvents() {
        CancelInvoke("checkNews");
        CancelInvoke("oneSecondPassed");
        Nomads.NotificationCenter.DefaultCenter().offNotifications();
    }

    bool onNotifyShowDetail(string n, object sender, Dictionary<string, object> info) {
        // Expects the "chessmanData" key, which UEHBoxChessman.onLongPress supplies. Returning
        // true reports the notification as handled.
        ChessmanData chessmanData = info["chessmanData"] as ChessmanData;
        detailPanel.showDetail(chessmanData);

        return true;
    }

    void checkNews() {
        if (dialogController.isShowingAnyDialog()) {
            return;
        }

        if (detailPanel.isOpen()) {
            return;
        }

        if (isChangeingPage) {
            return;
        }

        // The new-day dialog appears only when the current page allows it through canChangeToNews.
        if (NewsPostman.instance.isNewsExpired()) {
            if(currentPage != null && currentPage.canChangeToNews()) {
                showNewDayDialog();
            }
        }
    }

    void oneSecondPassed() {
        updateStamina();
    }

    void updateStamina() {
        PlayerData playerData = PlayerPostman.instance.playerData;
        if (playerData != null) {
            // Regained stamina is elapsed seconds divided by the recovery time.
            System.TimeSpan offset = Authentication.instance.getNow() - playerData.lastPlayTime.ToUniversalTime();
            float staminaRecoveryTime = Authentication.instance.getServerSetting().staminaRecoverSeconds;

            float floatValue = (float)offset.TotalSeconds / staminaRecoveryTime;
            // Worked example: lastStamina 3, recovery 300 s, 450 s elapsed gives 3 + 1.5 = 4.5,
            // which is clamped to between 0 and maxStamina.
            _currentStamina = Mathf.Clamp(playerData.lastStamina + floatValue, 0, playerData.maxStamina);

            float currentIntValue = Mathf.Floor(_currentStamina);
            float maxValue = playerData.maxStamina;

            float timeToFill = 0;
            if (currentIntValue != maxValue) {
                // Tail is the fractional part taken to five decimals. For 4.5 the tail is 0.5, so
                // timeToFill is 300 × 0.5 = 150 s until the next point. At full stamina timeToFill
                // stays 0.
                float tail = (Mathf.FloorToInt((_currentStamina) * 100000) % 100000) / 100000.0f;
                timeToFill = staminaRecoveryTime * (1 - tail);
            }

            topFrame.updateStamina(currentIntValue, maxValue, timeToFill);
        } else {
            _currentStamina = 0;
            topFrame.updateStamina(0, 0, 0);
        }
    }

    public float getCurrentStamina() {
        return _currentStamina;
    }

    private void showNewDayDialog() {
        DCLocalization localization = DCLocalization.instance;

        string msg = localization.Get("dialog_msg_new_day");

        ButtonInfo okButton = new ButtonInfo();
        {
            okButton.buttonText = localization.Get("dialog_btn_ok");
            // OK takes the player to the news page.
            okButton.callback = delegate() {
                changePage(getPage("news"));
            };
        }

        List<ButtonInfo> buttons = new List<ButtonInfo> { okButton };
        dialogController.showSmallDialog(msg, buttons, true);
    }

    // pages
    public void blockUI() {
        NGUITools.SetActiveSelf(blockingPanel.gameObject, true);
    }

    public void releaseUI() {
        NGUITools.SetActiveSelf(blockingPanel.gameObject, false);
    }

    /// <summary>
    /// Blocks input and tweens the white mask from transparent to opaque. Input stays blocked until
    /// fadein finishes, so the two calls must be paired.
    /// </summary>
    public Coroutine fadeout(float duration) {
        return StartCoroutine(_fadeout(duration));
    }

    IEnumerator _fadeout(float duration) {
        blockUI();

        whiteMask.alpha = 0;
        NGUITools.SetActiveSelf(whiteMask.gameObject, true);
        TweenAlpha.Begin(whiteMask.gameObject, duration, 1.0f);

        yield return new WaitForSeconds(duration);
        // Waits one more frame so the tween's final alpha has been drawn.
        yield return new WaitForEndOfFrame();
    }

    public Coroutine fadein(float duration) {
        return StartCoroutine(_fadein(duration));
    }

    IEnumerator _fadein(float duration) {
        TweenAlpha.Begin(whiteMask.gameObject, duration, 0);

        yield return new WaitForSeconds(duration);
        yield return new WaitForEndOfFrame();

        NGUITools.SetActiveSelf(whiteMask.gameObject, false);

        releaseUI();
    }

    IEnumerator lobbyFlow() {
        PlayerData playerData = PlayerPostman.instance.playerData;
        // The order sets priority: unfinished tutorial first, then a saved battle record, then
        // expired news, and finally the default missions page.
        if (playerData._achievement.getNextTutorialIndex() >= 0) {
            changePage(getPage("tutorial menu"));
        } else if (DCIo.instance.readPersistentData<BattlefieldData>("d_2") != null) {
            changePage(getPage("verify battle result"));
        } else if (NewsPostman.instance.isNewsExpired()) {
            changePage(getPage("news"));
        } else {
            changePage(defaultPage);
        }

        yield return null;
    }

    public TweenPosition tweenObjectPosition(GameObject o, Vector3 destination) {
        TweenPosition tp = DCTweenPosition.Begin(o, 0.4f, destination);
        tp.method = UITweener.Method.EaseInOut;
        return tp;
    }

    public LobbyPage defaultPage {
        get {
            return getPage("missions");
        }
    }

    public void enterGamePlay(int staminaCost) {
        StartCoroutine(_loadLevel("game play", staminaCost));
    }

    public void enterTutorial(string levelName) {
        StartCoroutine(_loadLevel(levelName, 0));
    }


	public LobbyPage getCurrentPage() {
		return currentPage;
	}

    public LobbyPage getPage(string pageName) {
        // Linear search by page name that returns the first match, or null when nothing matches.
        for (int i = 0; i < pages.Count; ++i) {
            if (pages[i].getPageName() == pageName) {
                return pages[i];
            }
        }

        return null;
    }

    public void changePage(LobbyPage toPage) {
        changePage(toPage, null);
    }

    public void changePage(LobbyPage toPage, Dictionary<string, object> param) {
		// Switching to the page already shown is ignored. A null target skips this check, so the
		// current page is only left.
		if (toPage != null &&
			currentPage != null &&
			toPage.getPageName() == currentPage.getPageName()) {
			return;
		}

        LobbyPage fromPage = (currentPage == null) ? null : currentPage;

        ChangePageParam param0 = new ChangePageParam(fromPage, toPage, param);

        StartCoroutine(_changePageFlow(param0));
    }

    public float showTitleBar(string titleText, LobbyTitleBar.Size size, EventDelegate.Callback callback = null) {
        return topFrame.titleBar.show(titleText, size, callback);
    }

    public float hideTitleBar() {
        return topFrame.titleBar.hide();
    }

    /// <summary>
    /// Carries the source and target pages plus optional named arguments to each page's enter and
    /// leave.
    /// </summary>
    public class ChangePageParam {
        private LobbyPage _fromPage;
        private LobbyPage _toPage;
        private Dictionary<string, object> param;

        public ChangePageParam(LobbyPage from, LobbyPage to, Dictionary<string, object> p) {
            _fromPage = from;
            _toPage = to;
            param = p;
        }

        public LobbyPage fromPage { get { return _fromPage; } }
        public LobbyPage toPage { get { return _toPage; } }

        /// <summary>
        /// Returns null both when no dictionary was given and when the key is absent.
        /// </summary>
        public object getParam(string key) {
            if (param == null) {
                return null;
            }

            if (param.ContainsKey(key)) {
                return param[key];
            }
            return null;
        }
    }

    private IEnumerator _loadLevel(string levelName, int staminaCost) {
        // Leaves the current page with no target. That flow ends with releaseUI, which is why
        // blockUI follows it.
        ChangePageParam changeParam = new ChangePageParam(currentPage, null, null);
        yield return StartCoroutine(_changePageFlow(changeParam));

        blockUI();
        DCAudioController.stopMusic(1.0f);

        if (staminaCost > 0) {
            float cost = staminaCost;

            PlayerData playerData = PlayerPostman.instance.playerData;
            // Worked example: current 4.5 and cost 3 animate the bar from 4 to 1. lastStamina
            // becomes 1.5 and lastPlayTime becomes now, so later recovery is measured from this
            // moment.
            float displayStamina = Mathf.Floor(getCurrentStamina());
            yield return StartCoroutine(topFrame.animateStaminaBar(displayStamina, displayStamina - cost, playerData.maxStamina));

            playerData.lastStamina = getCurrentStamina() - cost;
            playerData.lastPlayTime = Authentication.instance.getNow();

            yield return new WaitForSeconds(0.5f);
        }

        topFrame.hide();
        // bottomFrame.hide returns the animation length, which is waited before assets are
        // unloaded.
        yield return new WaitForSeconds(bottomFrame.hide());

        yield return Resources.UnloadUnusedAssets();
        Application.LoadLevel(levelName);
    }

    private IEnumerator _changePageFlow(ChangePageParam param) {
        blockUI();
        isChangeingPage = true;

        // currentPage is null while the old page is hidden and the new one not yet set.
        if (param.fromPage != null) {
            yield return StartCoroutine(param.fromPage.leave(this, param));
            NGUITools.SetActiveSelf(param.fromPage.gameObject, false);
            currentPage = null;
        }

        if (param.toPage != null) {
            currentPage = param.toPage;
            NGUITools.SetActiveSelf(currentPage.gameObject, true);

            // Tabs are selected and configured before enter so the bar is correct while the page
            // animates in.
            bottomFrame.selectTab(currentPage.tabName());

            if (currentPage.isTabEnabled()) {
                bottomFrame.enableAllTabs();
            } else {
                bottomFrame.disableAllTabs();
            }

            if (currentPage.isTabHidden()) {
                bottomFrame.hide();
            } else {
                bottomFrame.show();
            }
                
            // Input stays blocked and isChangeingPage stays true until the new page's enter has
            // finished.
            yield return StartCoroutine(param.toPage.enter(this, param));
        }

        releaseUI();
        isChangeingPage = false;

        yield return null;
    }

    /// <summary>
    /// Passes the retry and cancel callbacks on to the dialog controller's error message.
    /// </summary>
    public void handleError(ServerConnection.ErrorCode errorCode, string code, string errorMessage, EventDelegate.Callback onRetry, EventDelegate.Callback onCancel) {
        dialogController.showErrorMessage(errorCode, code, errorMessage, onRetry, onCancel);
    }
}

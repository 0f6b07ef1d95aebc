/*
 * Runs the title screen: it fades out a logo and a white mask, shows a pulsing start prompt, and
 * on tap sends the player through a new-account flow (EULA, then create or transfer) or straight
 * into server checks. The server steps chain through callbacks: server settings, token request,
 * player data, chessman dictionary version, string dictionary version, smelt version, and finally
 * playFlow, which picks the scene to load. Each failing step passes its own entry method to
 * handleError as the retry callback, so a retry restarts only that step. Fields such as
 * loginKeyInput, playerNameInput, transferDialog and eulaOK carry state between dialogs and
 * coroutines.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// LogoManager calls these hooks on enable and disable, and runs waitForStarter to completion
/// before the start prompt appears.
/// </summary>
public interface ILogoStarter {
  void onLogoEnable(LogoManager logomanager);
  void onLogoDisable(LogoManager logomanager);
  IEnumerator waitForStarter(LogoManager logomanager);
}

public class LogoManager : DCBase {
  /// <summary>
  /// The three timings below are in seconds; logoFlow waits exactly each fade's length before
  /// destroying the faded object.
  /// </summary>
  public float logoDelayTime = 1f;
  public float logoFadeOutTime = 1f;
  public float whiteMaskFadeOutTime = 1f;


  /// <summary>
  /// Length of one leg of the start prompt's ping-pong alpha tween, fading to 0 and back.
  /// </summary>
  public float buttonPingPongTime = 0.7f;

  public AudioSource bgm;

  public DCDialogController dialogController;

  public UISprite whiteSprite;
  public UISprite nomadsLogo;
  public UISprite startButton;

  public UILabel versionInfo;
  public UILabel displayId;

  public UIButton resetButton;
  public UIButton clearBattledataButton;

  /// <summary>
  /// Its Click binding is made only at the end of logoFlow, and its collider is switched off on the
  /// first click so the flow cannot start twice.
  /// </summary>
  public DCUIEventHandler clickHandler;

  
  /// <summary>
  /// OnDisable sets this to null, so each re-enable creates a fresh default starter.
  /// </summary>
  private ILogoStarter starter;

  void OnEnable() {
    if (starter == null) {
      starter = new ImpAndroidLogoStarter();
    }
    if (starter != null) {
      starter.onLogoEnable(this);
    }
  }

  void OnDisable() {
    if (starter != null) {
      starter.onLogoDisable(this);
    }
    starter = null;
  }

	// Use this for initialization
  void Awake() {
    // A missing key reads as "0.0.0", so a fresh install counts as older than every migration
    // threshold.
    string previousVersion = PlayerPrefs.GetString("previous version", "0.0.0");
    if (previousVersion != "1.0.3") {
      // On a first run "0.0.0" is on or before "0.7.2" (0 equals 0, then 0 < 7), so this branch is
      // taken.
      if (isVersionOnOrBefore(previousVersion, "0.7.2")) {
      }


      // Storing the current version means this check runs again only after the stored string
      // changes.
      PlayerPrefs.SetString("previous version", "1.0.3");
    }
  }

  IEnumerator Start() {
    DCAudioController.playMusic(bgm, 3f);
    // WaitForSeconds in logoFlow uses scaled time, so a timeScale left at 0 by another scene would
    // stop the intro forever.
    Time.timeScale = 1f;
    DCLocalization l10n = DCLocalization.instance;
    versionInfo.text = l10n.Get("version_info").Replace("{ver}", "1.0.3");
    loadDisplayId();

    yield return StartCoroutine(logoFlow());
  }

  /// <summary>
  /// Fills the label only while it is empty, so a later call after the player data refresh does not
  /// overwrite an id already shown; the key is mapped through io.toPrivacy and the stored value is
  /// decrypted.
  /// </summary>
  void loadDisplayId() {
    if (string.IsNullOrEmpty(displayId.text)) {
      DCIo io = DCIo.instance;
      string encryptedId = PlayerPrefs.GetString(io.toPrivacy("display id"));
      if (!string.IsNullOrEmpty(encryptedId)) {
        string id = DCLocalization.instance.Get("display_id").Replace("{id}", io.decrypt(encryptedId));
        displayId.text = id;
      }
    }
  }

  /// <summary>
  /// The order is fixed: logo fade, logo destroy, mask fade, mask destroy, optional starter wait,
  /// and only then the prompt and click binding.
  /// </summary>
  IEnumerator logoFlow() {
    yield return new WaitForSeconds(logoDelayTime);
    
    DCTweenAlpha.Begin(nomadsLogo.gameObject, logoFadeOutTime, 0f);
    yield return new WaitForSeconds(logoFadeOutTime);
    Destroy(nomadsLogo.gameObject);
    
    DCTweenAlpha.Begin(whiteSprite.gameObject, whiteMaskFadeOutTime, 0f);
    yield return new WaitForSeconds(whiteMaskFadeOutTime);
    Destroy(whiteSprite.gameObject);
    // starter is null here only if the object was disabled in the meantime.
    if (starter != null) {
      yield return StartCoroutine(starter.waitForStarter(this));
    }

    NGUITools.SetActiveSelf(startButton.gameObject, true);

    TweenAlpha buttonAlphaTween = DCTweenAlpha.Begin(startButton.gameObject, buttonPingPongTime, 0f);
    buttonAlphaTween.style = UITweener.Style.PingPong;

    clickHandler.bind(DCUIEventHandler.EventType.Click, clickScreen);
  }

  void clickScreen(GameObject o) {
    // Stops further taps from re-entering this method while dialogs and requests are in progress.
    clickHandler.GetComponent<Collider>().enabled = false;

    NGUITools.SetActiveSelf(startButton.gameObject, false);

    if (shouldRunNewAccountFlow()) {
      StartCoroutine(newAccountFlow());
    } else {
      checkServerConfig();
    }

  }

  void checkServerConfig() {
    dialogController.showConnecting();

    Authentication auth = Authentication.instance;
    // A server that needs a login key while no account exists gets the key dialog first, and the
    // key later reaches createAccount through getUserLoginKey.
    auth.requestServerSetting((settings) => {
      if (settings.needLoginKey && !auth.isAccountExist()) {
        dialogController.hideConnectionDialogThen(showLoginKeyDialog);
      } else {
        startRequestToken();
      }
    }, handleServerConfigError);
  }

  void startRequestToken() {
    StartCoroutine(_startRequestToken());
  }

  /// <summary>
  /// requestToken writes its result into the hashtable under "response", and the yield waits for
  /// it. OK continues to player data, NoAccount creates an account, and any other code shows an
  /// error that retries this method.
  /// </summary>
  IEnumerator _startRequestToken() {
    dialogController.showConnecting();

    Hashtable tokenResult = new Hashtable();
    yield return Authentication.instance.requestToken(tokenResult);

    ConnectionData<Dictionary<string, string>> tokenResponse =
      tokenResult["response"] as ConnectionData<Dictionary<string, string>>;

    if (tokenResponse.errorCode == ServerConnection.ErrorCode.OK) {
      startGetPlayerData();
    } else if (tokenResponse.errorCode == ServerConnection.ErrorCode.NoAccount) {
      createAccountWithDefaultName();
    } else {
      handleRequestTokenError(tokenResponse.errorCode, tokenResponse.code, tokenResponse.errorMessage);
    }
  }


  /// <summary>
  /// After the fetch the display id is reloaded, since a new account only gets one here. A chessman
  /// version failure retries from this method, so player data is fetched again.
  /// </summary>
  void startGetPlayerData() {
    dialogController.showConnecting();
    PlayerPostman.instance.getPlayerFullData( () => {
      loadDisplayId();
      ChessPostman.instance.checkChessmanDictionaryVersion(checkDownloadableData, handleCheckChessmanVersionError);
    }, handleGetPlayerDataError);
  }

  void checkDownloadableData() {
    dialogController.showConnecting();
    DownloadPostman.instance.checkStringDictionaryVersion(checkSmeltData, handleCheckDownloadableDataError);
  }
  
  void checkSmeltData() {
    dialogController.showConnecting();
    DownloadPostman.instance.checkSmeltVersion(playFlow, handleCheckSmeltDataError);
  }


  /// <summary>
  /// Example: a next tutorial index of 0 loads "tutorial 1". Otherwise a saved "d_2" battle whose
  /// status is neither Win nor Lose resumes in "game play"; with no save, or a finished battle, the
  /// lobby loads.
  /// </summary>
  void playFlow() {
    PlayerData playerData = PlayerPostman.instance.playerData;

    if (playerData._achievement.getNextTutorialIndex() == 0) {
      StartCoroutine(loadLevel("tutorial 1"));
    } else {
      BattlefieldData battleData = DCIo.instance.readPersistentData<BattlefieldData>("d_2");
      if (battleData != null && (battleData.status != BattlefieldData.BattleStatus.Win) && (battleData.status != BattlefieldData.BattleStatus.Lose)) {
        DungeonData dungeonData = battleData.dungeonData;
        // Chest drops are cleared and written back before resuming, so the resumed battle starts
        // without pending chests.
        dungeonData.dropChest = null;
        dungeonData.specialChest = null;
        DCIo.instance.writePersistentData("d_2", battleData);

        StartCoroutine(loadLevel("game play"));
      } else {
        StartCoroutine(loadLevel("lobby"));
      }
    }
  }

  /// <summary>
  /// Music fades over 1 second and the load waits the same second, so the fade finishes before the
  /// scene changes.
  /// </summary>
  IEnumerator loadLevel(string levelName) {
    DCAudioController.stopMusic(1.0f);
    yield return new WaitForSeconds(1.0f);
    Application.LoadLevel(levelName);
  }

  #region New Account


  /// <summary>
  /// Stays null until the login key dialog is shown; getUserLoginKey then returns an empty string,
  /// which handleCreateAccountError uses to pick its branch.
  /// </summary>
  UIInput loginKeyInput;

  void showLoginKeyDialog() {
    ButtonInfo confirm = new ButtonInfo();
    confirm.buttonText = DCLocalization.instance.Get("dialog_btn_ok");
    confirm.callback = onSubmitLoginKey;

    List<ButtonInfo> buttons = new List<ButtonInfo>( new ButtonInfo[]{ confirm });

    DialogMedium dialog = dialogController.showLoginKeyDialog(buttons, 0);
    loginKeyInput = dialog.loginKeyInput;
    // Normalises input as it is typed, e.g. " ab12cd " becomes "AB12CD".
    EventDelegate.Set(loginKeyInput.onChange, () => {
      string input = loginKeyInput.value;
      input = input.Trim().ToUpper();
      loginKeyInput.value = input;
    });
  }

  void onSubmitLoginKey() {
    // Any length other than 6 is ignored, and the dialog stays open.
    if (loginKeyInput.value.Length == 6) {
      dialogController.hideTopDialogThen(startRequestToken);
    }
  }
  

  string getUserLoginKey() {
    if (loginKeyInput == null) {
      return string.Empty;
    } else {
      return loginKeyInput.value;
    }
  }

  bool shouldRunNewAccountFlow() {
    return !Authentication.instance.isAccountExist();
  }

  bool l10nOK = false;
  bool eulaOK = false;
  /// <summary>
  /// l10nOK is set true at once, so the first loop yields one frame. The second loop polls each
  /// frame until the agree button sets eulaOK.
  /// </summary>
  IEnumerator newAccountFlow() {
    DialogLarge largeDialog = null;

    l10nOK = true;
    do {
      yield return null;
    } while (!l10nOK);

    largeDialog = dialogController.showEulaMenu();
    EventDelegate.Set(largeDialog.readEULAButton.onClick, showEulaPage);

    EventDelegate.Set(largeDialog.agreeEULAButton.onClick, onClickAgreeEula);
    EventDelegate.Set(largeDialog.disagreeEULAButton.onClick, onClickDisagreeEula);

    do {
      yield return null;
    } while (!eulaOK);
    
    showCreateOrTransferDialog();
    yield return null;
  }

  void showEulaPage() {
    List<ButtonInfo> buttons = new List<ButtonInfo>();
    buttons.Add(dialogController.okThenCloseButton("dialog_btn_close"));
    // show eula dialog
    string largeText = null;
    // The region is fixed here, so the path always resolves to "EULA/eula zhTW".
    string eulaAsset = "EULA/eula {region}".Replace("{region}", "zhTW");
    largeText = (Resources.Load(eulaAsset) as TextAsset).text;
    DialogLarge dialog = dialogController.showLargeDialog(null, string.Empty, largeText, buttons, false);
    dialog.portraitChessman.useNomadsIcon();
  }

  void onClickAgreeEula() {
    eulaOK = true;
  }
  /// <summary>
  /// Shows only a message; eulaOK stays false, so newAccountFlow keeps waiting for agreement.
  /// </summary>
  void onClickDisagreeEula() {
    List<ButtonInfo> buttons = new List<ButtonInfo>();
    buttons.Add(dialogController.okThenCloseButton(null));
    dialogController.showSmallDialog(DCLocalization.instance.Get("msg_disagree_eula"), buttons, false);
  }

  /// <summary>
  /// Create goes to checkServerConfig, where a NoAccount token reply leads to
  /// createAccountWithDefaultName. Transfer opens the transfer dialog, whose cancel returns here.
  /// </summary>
  void showCreateOrTransferDialog() {
    DCLocalization l10n = DCLocalization.instance;
    ButtonInfo createAccountButton = new ButtonInfo();
    createAccountButton.buttonColor = Dialog.ButtonColor.Red;
    createAccountButton.buttonText = l10n.Get("btn_new_account");
    createAccountButton.callback = () => {
      dialogController.hideTopDialogThen(checkServerConfig);
    };

    ButtonInfo transferButton = new ButtonInfo();
    transferButton.buttonText = l10n.Get("btn_transfer_account");
    transferButton.callback = showTransferDialog;

    List<ButtonInfo> buttons = new List<ButtonInfo>();
    buttons.Add(createAccountButton);
    buttons.Add(transferButton);

    dialogController.showMediumDialog(l10n.Get("dialog_ttl_create_account"), l10n.Get("msg_create_account"), buttons, true);
  }

  DialogLarge transferDialog = null;
  void showTransferDialog() {
    DCLocalization l10n = DCLocalization.instance;
    ButtonInfo confirm = new ButtonInfo();
    confirm.buttonText = l10n.Get("dialog_btn_ok");
    confirm.callback = submitTransferCode;
    
    ButtonInfo cancel = new ButtonInfo();
    cancel.buttonText = l10n.Get("dialog_btn_cancel");
    cancel.callback = showCreateOrTransferDialog;

    List<ButtonInfo> buttons = new List<ButtonInfo>();
    buttons.Add(confirm);
    buttons.Add(cancel);
    
    transferDialog = dialogController.showTransferMenu(buttons);
  }
  
  /// <summary>
  /// reset wipes PlayerPrefs and local data first; the login key survives because it is read from
  /// the live input field, not from prefs.
  /// </summary>
  void createAccountWithDefaultName() {
    reset();
    string playerName = DCLocalization.instance.Get("default_player_name");
    // The account is first created under the localised default name, and the player can rename it
    // in the dialog that follows.
    Authentication.instance.createAccount(playerName, getUserLoginKey(), createAccountOK, handleCreateAccountError);
  }

  void createAccountOK() {
    dialogController.hideConnectionDialogThen(showPlayerNameDialog);
  }
  

  public UIInput playerNameInput;
  void showPlayerNameDialog() {    
    DCLocalization l10n = DCLocalization.instance;
    ButtonInfo confirm = new ButtonInfo();
    confirm.buttonText = l10n.Get("dialog_btn_ok");
    confirm.callback = onSubmitUserName;

    ButtonInfo cancel = new ButtonInfo();
    cancel.buttonText = l10n.Get("dialog_btn_skip_naming");
    cancel.callback = onSkipNaming;

    List<ButtonInfo> buttons = new List<ButtonInfo>();
    buttons.Add(confirm);
    buttons.Add(cancel);

    DialogMedium dialog = dialogController.showUserNameDialog(buttons, 0);
    playerNameInput = dialog.userNameInput;
  }

  /// <summary>
  /// The name is corrected before validation. On success, setPlayerName resumes the chain at
  /// startGetPlayerData; an invalid name shows a message and leaves the name dialog open.
  /// </summary>
  void onSubmitUserName() {
    string playerName = playerNameInput.value;
    playerName = PlayerPostman.instance.correctPlayerName(playerName);
    if (PlayerPostman.instance.validatePlayerName(playerName)) {
      dialogController.hideTopDialog();
      dialogController.showConnecting();
      PlayerPostman.instance.setPlayerName(playerName, startGetPlayerData, handleRenameError);
    } else {      
      List<ButtonInfo> buttons = new List<ButtonInfo>();
      buttons.Add(dialogController.okThenCloseButton(null));
      dialogController.showSmallDialog(DCLocalization.instance.Get("dialog_msg_invalid_player_name"), buttons, false);
    }
  }

  /// <summary>
  /// Skipping still goes through the same correction, validation and server rename, using the
  /// default name.
  /// </summary>
  public void onSkipNaming() {
    playerNameInput.value = DCLocalization.instance.Get("default_player_name");
    onSubmitUserName();
  }
  #endregion New Account


  #region  error handling

  void handleServerConfigError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
    handleError(errorCode, code, errorMessage, checkServerConfig, null);
  }

  void handleRequestTokenError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
    handleError(errorCode, code, errorMessage, startRequestToken, null);
  }

  /// <summary>
  /// With no login key entered, any failure retries account creation. With a key, code "000008"
  /// reopens the key dialog, and other codes retry creation.
  /// </summary>
  void handleCreateAccountError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
    if (string.IsNullOrEmpty(getUserLoginKey())) {
      handleError(errorCode, code, errorMessage, createAccountWithDefaultName, null);
    } else if (code == "000008") {
      string msg = DCLocalization.instance.Get("dialog_msg_invalid_login_key");
      ButtonInfo button = new ButtonInfo();
      button.buttonText = DCLocalization.instance.Get("dialog_btn_ok");
      button.callback = () => {
        dialogController.hideConnectionDialogThen(showLoginKeyDialog);
      };
      List<ButtonInfo> buttons = new List<ButtonInfo>();
      buttons.Add(button);
      dialogController.showConnectionMessage(msg, buttons);
    } else {
      handleError(errorCode, code, errorMessage, createAccountWithDefaultName, null);
    }
  }

  void handleRenameError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
    // There is no retry here; cancel reopens the name dialog so the player can enter a name again.
    handleError(errorCode, code, errorMessage, null, showPlayerNameDialog);
  }

  void handleGetPlayerDataError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
    handleError(errorCode, code, errorMessage, startGetPlayerData, null);
  }

  void handleCheckChessmanVersionError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
    handleError(errorCode, code, errorMessage, startGetPlayerData, null);
  }

  void handleCheckDownloadableDataError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
    handleError(errorCode, code, errorMessage, checkDownloadableData, null);
  }

  void handleCheckSmeltDataError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
    handleError(errorCode, code, errorMessage, checkSmeltData, null);
  }

  /// <summary>
  /// Codes matching 202 or 203 show the same transfer-failure message with the code inserted, while
  /// the dialog stays open. Other codes go to the generic error whose cancel closes the connection
  /// dialog.
  /// </summary>
  void handleTransferCodeError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
    DCLocalization l10n = DCLocalization.instance;
    string message = null;
    if (ServerConnection.MatchErrorCode(203, code)) {
      message = l10n.Get("msg_transfer_fail");
      message = message.Replace("{error_code_format}", l10n.Get("error_code_format"));
      message = message.Replace("{code}", code);
    } else if (ServerConnection.MatchErrorCode(202, code)) {
      message = l10n.Get("msg_transfer_fail");
      message = message.Replace("{error_code_format}", l10n.Get("error_code_format"));
      message = message.Replace("{code}", code);
    } else {
      handleError(errorCode, code, errorMessage, null, dialogController.hideConnectionDialog);
    }
    if (message != null) {
      List<ButtonInfo> buttons = new List<ButtonInfo>();
      buttons.Add(dialogController.connectionOKThenCloseButton(null));
      dialogController.showConnectionMessage(message, buttons);
    }
  }

  /// <summary>
  /// A null onRetry or onCancel is passed on unchanged to showErrorMessage.
  /// </summary>
  void handleError(ServerConnection.ErrorCode errorCode, string code, string errorMessage, EventDelegate.Callback onRetry, EventDelegate.Callback onCancel) {
    dialogController.showErrorMessage(errorCode, code, errorMessage, onRetry, onCancel);
  }
  #endregion error handling

  /// <summary>
  /// Reset runs only after the red button is confirmed, and the dialog is closed before reset runs.
  /// </summary>
  public void onClickResetButton() {
    DCLocalization l10n = DCLocalization.instance;
    ButtonInfo button = new ButtonInfo();
    button.buttonColor = Dialog.ButtonColor.Red;
    button.buttonText = l10n.Get("dialog_btn_reset_account");
    button.callback = () => {
      dialogController.hideTopDialogThen(reset);
    };

    List<ButtonInfo> buttons = new List<ButtonInfo>();
    buttons.Add(button);
    buttons.Add(dialogController.okThenCloseButton("dialog_btn_cancel"));
    dialogController.showMediumDialog(l10n.Get("dialog_ttl_warn"), l10n.Get("dialog_msg_reset_account"), buttons, true);
  }


  /// <summary>
  /// Removes the saved "d_2" battle and the chess dictionary without touching the account.
  /// </summary>
  public void onClickClearBattleDataButton() {
    DCIo.instance.removePersistentData("d_2");
    ChessPostman.instance.clearDictionary();
  }


  /// <summary>
  /// PlayerPrefs.DeleteAll also removes the stored version, so it is written back at the end;
  /// otherwise the next Awake would treat the install as "0.0.0".
  /// </summary>
  void reset() {
    PlayerPrefs.DeleteAll();
    Authentication auth = Authentication.instance;
    auth.reset();
    DCIo.instance.removePersistentData("d_2");
    ChessPostman.instance.clearDictionary();
    DownloadPostman.instance.clearData();
    
    PlayerPrefs.SetString("previous version", "1.0.3");
  }

  /// <summary>
  /// If either field is empty the method returns quietly and the dialog stays open. On success the
  /// connection dialog closes, then the transfer dialog, then clickScreen re-runs the account
  /// check.
  /// </summary>
  void submitTransferCode() {
    string displayId = transferDialog.displayIdInput.value;
    string transferCode = transferDialog.transferCodeInput.value;
    if (string.IsNullOrEmpty(displayId) || string.IsNullOrEmpty(transferCode)) {
      return;
    }

    dialogController.showConnecting();
    Authentication.instance.requestTransfer(displayId, transferCode,
      (token) => {
        dialogController.hideConnectionDialogThen(() => {
          dialogController.hideTopDialogThen(() => {
            clickScreen(null);
          });
        });
      }, handleTransferCodeError);
  }

  #region version layer

  /// <summary>
  /// Compares dotted versions numerically, part by part. For example, "0.6.9" against "0.7.2" is
  /// true (6 &lt; 7), and "1.0.3" against "0.7.2" is false (1 &gt; 0). An empty, equal or
  /// unparseable previous version counts as on or before.
  /// </summary>
  bool isVersionOnOrBefore(string previousVersion, string targetVersion) {
    if (string.IsNullOrEmpty(previousVersion)) {
      return true;
    }
    if (previousVersion == targetVersion) {
      return true;
    }
    // The fourth part is optional; a missing part reads as "0" in the loop.
    string r = @"^(?<v0>\d+)\.(?<v1>\d+)\.(?<v2>\d+)(?:\.(?<v3>\d+))?$";
    Match match = Regex.Match(previousVersion, r);
    if (match.Success) {
      Match targetMatch = Regex.Match(targetVersion, r);
      // Groups 1 to 4 are v0 to v3, because the optional group is non-capturing and group 0 is the
      // whole match.
      for (int index = 1; index < targetMatch.Groups.Count; index ++) {
        string s1 = string.IsNullOrEmpty(match.Groups[index].Value) ? "0" : match.Groups[index].Value;
        string s2 = string.IsNullOrEmpty(targetMatch.Groups[index].Value) ? "0" : targetMatch.Groups[index].Value;
        int i1;
        // Digit runs too large for int fail TryParse and are treated as on or before.
        if (!int.TryParse(s1, out i1)) {
          Debug.LogWarning("Parse previous version failed. " + previousVersion);
          return true;
        }
        // The target is parsed without a check; in this class it is only the literal "0.7.2".
        int i2 = int.Parse(s2);
        if (i1 < i2) {
          return true;
        }
        if (i1 > i2) {
          return false;
        }
      }
      return false;
    } else {
      Debug.LogWarning("Previous version match failed. " + previousVersion);
      return true;
    }
  }
  #endregion version layer
}

/*
 * Builds the settings menu: a list of rows whose count depends on server settings, plus the dialog
 * flow each row starts. onUpdateWrapItem maps each visible row to a fixed slot in the switch,
 * skipping slots the server has turned off. Rename, transfer and gift code share one path: a
 * dialog collects the input, the connecting dialog shows, a postman request runs, and the success
 * or error callback closes or replaces the dialog. Each request method is handed to handleError as
 * its retry. A gift code is checked first, shown as a reward summary, then used in a second
 * request, with lastGiftCode carrying the code between steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PagesSystem : LobbyPage {

	public DCWrapContent wrapContent;

	/// <summary>
	/// Inputs of the open rename and gift code dialogs; both are cleared on leave, so later
	/// callbacks see null.
	/// </summary>
	private UIInput playerNameInput;
	private UIInput giftCodeInput;
	/// <summary>
	/// Trimmed code from the last submit; the check, its retry and the use request all send this
	/// value.
	/// </summary>
	private string lastGiftCode;
	/// <summary>
	/// Cached on first use for the language current at that moment; set to empty when the resource
	/// is missing, so the load is not attempted again.
	/// </summary>
	private string credits;
	/// <summary>
	/// Taps on the hidden button; reset on enter and each time the dialog opens.
	/// </summary>
	private int hiddenCounter;
	
	public override string getPageName() {
		return "system";
	}

	public override bool canChangeToNews() {
		return true;
	}

	public override LobbyBottomFrame.TabNames tabName() {
		return LobbyBottomFrame.TabNames.Preference;
	}
	
	public override bool isTabEnabled() {
		return true;
	}
	
	public override bool isTabHidden() {
		return false;
	}

	#region Page Transition
	
	public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
		hiddenCounter = 0;
		initWrap();
		
		DCLocalization l10n = DCLocalization.instance;
		lm.showTitleBar(l10n.Get("lobby_ttl_preference"), LobbyTitleBar.Size.Normal, null);
		
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
	}
	
	public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
		playerNameInput = null;
		giftCodeInput = null;
		lm.hideTitleBar();
		
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0, 0)).waitTweener());
	}

	#endregion

	#region Wrap
	
	/// <summary>
	/// Four rows always exist: credits, rename, transfer and preference. One more is added for each
	/// enabled optional row, so community off with gift code on gives 5 rows.
	/// </summary>
	private void initWrap() {
		int itemNumber = 4; // default button number
		ServerSettingData settings = Authentication.instance.getServerSetting();
		if (settings.communityEnabled) {
			itemNumber++;
		}
		if (settings.giftCodeEnabled) {
			itemNumber++;
		}

		wrapContent.rowCount = itemNumber;
		wrapContent.onUpdateItem = onUpdateWrapItem;
		wrapContent.Start();
	}
	
	/// <summary>
	/// Turns a row index into a switch slot. A missing community row shifts every row by one. The
	/// gift code check then runs on the already shifted index, shifting slot 4 and above by one
	/// more. With both disabled, row 3 becomes 4 and then 5, which is preference.
	/// </summary>
	private void onUpdateWrapItem(GameObject o, int index, int rowIndex) {
		LobbyMenuButton button = o.GetComponent<LobbyMenuButton>();
		
		ServerSettingData settings = Authentication.instance.getServerSetting();
		if (!settings.communityEnabled) {
			rowIndex++;
		}
		if (!settings.giftCodeEnabled && rowIndex >= 4) {
			// jump to next index if gift code is disabled and current item is after gift code button
			rowIndex++;
		}
		
		switch (rowIndex) {
		case 0:
			setCommunityButton(button);
			break;
		case 1:
			setCreditsButton(button);
			break;
		case 2:
			setRenameButton(button);
			break;
		case 3:
			setTransferButton(button);
			break;
		case 4:
			setGiftCodeButton(button);
			break;
		case 5:
			setPreferenceButton(button);
			break;
		case 6:
			setLanguageButton(button);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Every tenth tap opens the info dialog and restarts the count.
	/// </summary>
	public void onClickHiddenButton() {
		hiddenCounter++;
		if (hiddenCounter >= 10) {
			LobbyManager lm = LobbyManager.instance;
			
			List<ButtonInfo> buttons = new List<ButtonInfo>();
			buttons.Add(lm.dialogController.okThenCloseButton(null));
			DialogLarge dialog = lm.dialogController.showLargeDialog(null,
				"Harbor Studio", "2015 © Sample Works Inc. \nAll Rights Reserved.\n\n" + DCLocalization.instance.Get("dialog_hidden_msg"),
				buttons, true);
			dialog.portraitChessman.useNomadsIcon();
			
			hiddenCounter = 0;
		}
	}

	#endregion

	#region Buttons

	private void setCommunityButton(LobbyMenuButton button) {
		button.setButtonIcon(LobbyMenuButton.IconStyle.Gamer);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_community");
		button.noComment();
		
		button.onClickButton = onClickCommunityButton;
	}

	private void setCreditsButton(LobbyMenuButton button) {
		button.setButtonIcon(LobbyMenuButton.IconStyle.Setting);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_credits");
		button.noComment();
		
		button.onClickButton = onClickCreditsButton;
	}
	
	private void setRenameButton(LobbyMenuButton button) {
		button.setButtonIcon(LobbyMenuButton.IconStyle.Setting);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_rename");
		button.noComment();
		
		button.onClickButton = onClickRenameButton;
	}
	
	private void setTransferButton(LobbyMenuButton button) {
		button.setButtonIcon(LobbyMenuButton.IconStyle.Setting);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_transfer");
		button.noComment();
		
		button.onClickButton = onClickTransferButton;
	}
	
	private void setGiftCodeButton(LobbyMenuButton button) {
		button.setButtonIcon(LobbyMenuButton.IconStyle.Setting);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_gift_code");
		button.noComment();
		
		button.onClickButton = onClickGiftCodeButton;
	}
	
	private void setPreferenceButton(LobbyMenuButton button) {
		button.setButtonIcon(LobbyMenuButton.IconStyle.Setting);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_system_pref");
		button.noComment();

		button.onClickButton = onClickSystemPrefButton;
	}

	private void setLanguageButton(LobbyMenuButton button) {
		button.setButtonIcon(LobbyMenuButton.IconStyle.Setting);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_language");
		button.noComment();
		
		button.onClickButton = onClickLanguageButton;
	}
	
	private void onClickCommunityButton(LobbyMidButton button) {
		EtceteraAndroid.showWebView("http://m.gamer.com.tw/forum/B.php?bsn=25664&nl=1");
	}

	private void onClickCreditsButton(LobbyMidButton button) {
		// Loads the TextAsset at L10n/<current language>/credits through Resources.Load only while
		// nothing is cached.
		if (credits == null) {
			string path = string.Format("L10n/{0}/credits", DCLocalization.instance.currentLanguage);
			TextAsset creditAsset = Resources.Load(path) as TextAsset;
			
			if (creditAsset != null) {
				credits = creditAsset.text;
			} else {
				Debug.LogWarning("Cannot load credits with path : " + path);
				credits = string.Empty;
			}
		}
		LobbyManager lm = LobbyManager.instance;
		
		List<ButtonInfo> buttons = new List<ButtonInfo>();
		buttons.Add(lm.dialogController.okThenCloseButton(null));
		
		DialogLarge dialog = lm.dialogController.showLargeDialog(null,
			DCLocalization.instance.Get("dialog_ttl_support").Replace("{email}", "support@harbor-studio.example"), 
			credits,
			buttons,
			true);
		dialog.portraitChessman.useNomadsIcon();
	}
	
	private void onClickRenameButton(LobbyMidButton button) {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;

		ButtonInfo okButton = new ButtonInfo();
		okButton.buttonText = l10n.Get("dialog_btn_ok");
		okButton.callback = onSubmitRename;
		
		List<ButtonInfo> buttons = new List<ButtonInfo>();
		buttons.Add(okButton);
		buttons.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));

		// The input is kept so onSubmitRename can read it when OK is pressed.
		DialogMedium dialog = lm.dialogController.showRenameDialog(buttons, 0);
		playerNameInput = dialog.userNameInput;
	}
	
	private void onClickTransferButton(LobbyMidButton button) {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		
		ButtonInfo okButton = new ButtonInfo();
		okButton.buttonText = l10n.Get("dialog_btn_ok");
		// OK closes this intro dialog before asking for a transfer code; the message shows the
		// server's cooldown in days.
		okButton.callback = delegate() {
			lm.dialogController.hideTopDialogThen(requestTransferCode);
		};
		
		List<ButtonInfo> buttons = new List<ButtonInfo>();
		buttons.Add(okButton);
		buttons.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
		string days = Authentication.instance.getServerSetting().getTransferCooldownDays().ToString();
		lm.dialogController.showMediumDialog(l10n.Get("dialog_ttl_transfer"), l10n.Get("dialog_msg_intro_transfer").Replace("{days}", days), buttons, true);
	}

	private void onClickGiftCodeButton(LobbyMidButton button) {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		
		ButtonInfo okButton = new ButtonInfo();
		okButton.buttonText = l10n.Get("dialog_btn_ok");
		okButton.callback = onSubmitGiftCode;
		
		List<ButtonInfo> buttons = new List<ButtonInfo>();
		buttons.Add(okButton);
		buttons.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
		
		DialogMedium dialog = lm.dialogController.showGiftCodeDialog(buttons, 0);
		giftCodeInput = dialog.giftCodeInput;
		
		// automatic trimming and uppercase conversion
		EventDelegate.Set(giftCodeInput.onChange, delegate() {
			// Does nothing once the page has left. Otherwise each change writes back the trimmed,
			// upper-cased text, so " ab12 " becomes "AB12".
			if (giftCodeInput == null) {
				return;
			}
			
			string value = giftCodeInput.value;
			value = value.Trim().ToUpper();
			giftCodeInput.value = value;
		});
	}

	private void onClickSystemPrefButton(LobbyMidButton button) {
		LobbyManager lm = LobbyManager.instance;
		List<ButtonInfo> okButtons = new List<ButtonInfo>();
		okButtons.Add(lm.dialogController.okThenCloseButton(null));
		
		lm.dialogController.showSystemPrefDialog(okButtons);
	}
	
	private void onClickLanguageButton(LobbyMidButton button) {
		Debug.Log("onClickLanguageButton");
	}

	/// <summary>
	/// Returns quietly when there is no dialog or the input is empty. The name is corrected before
	/// validation. An invalid name shows a notice over the rename dialog, which stays open. A retry
	/// after a server error reads the same input again.
	/// </summary>
	private void onSubmitRename() {
		if (playerNameInput == null) {
			return;
		}
		string playerName = playerNameInput.value;
		if (string.IsNullOrEmpty(playerName)) {
			return;
		}
		
		DCDialogController dcdc = LobbyManager.instance.dialogController;
		playerName = PlayerPostman.instance.correctPlayerName(playerName);
		if (PlayerPostman.instance.validatePlayerName(playerName)) {
			dcdc.hideTopDialog();
			dcdc.showConnecting();
			PlayerPostman.instance.setPlayerName(playerName, onRenameOK, handleRenameError);
		} else {
			List<ButtonInfo> buttons = new List<ButtonInfo>();
			buttons.Add(dcdc.okThenCloseButton(null));
			dcdc.showSmallDialog(DCLocalization.instance.Get("dialog_msg_invalid_player_name"), buttons, false);
		}
	}
	
	/// <summary>
	/// The top frame's player info is refreshed from PlayerPostman's playerData before the
	/// connecting dialog closes.
	/// </summary>
	private void onRenameOK() {
		LobbyManager lm = LobbyManager.instance;
		lm.topFrame.updatePlayerInfo(PlayerPostman.instance.playerData);
		lm.dialogController.hideConnectionDialog();
	}

	private void handleRenameError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		lm.handleError(errorCode, code, errorMessage, onSubmitRename, lm.dialogController.hideConnectionDialog);
	}

	#endregion

	#region Transfer & GiftCode

	private void requestTransferCode() {
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		Authentication.instance.requestTransferCode(onTransferCodeOK, handleTransferCodeError);
	}

	/// <summary>
	/// OK closes the connection message, then moves to the "messages" page.
	/// </summary>
	private void onTransferCodeOK() {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;

		ButtonInfo okButton = new ButtonInfo();
		okButton.buttonText = l10n.Get("dialog_btn_ok");
		okButton.callback = delegate() {
			lm.dialogController.hideConnectionDialogThen(delegate() {
				lm.changePage(lm.getPage("messages"));
			});
		};
		
		List<ButtonInfo> buttons = new List<ButtonInfo>();
		buttons.Add(okButton);
		
		lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_transfer_ok"), buttons);
	}

	/// <summary>
	/// A match on code 301 shows the cooldown message with only a close button. Any other error
	/// goes to handleError with requestTransferCode as the retry.
	/// </summary>
	private void handleTransferCodeError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;

		if (ServerConnection.MatchErrorCode(301, code)) {
			DCLocalization l10n = DCLocalization.instance;
			
			List<ButtonInfo> buttons = new List<ButtonInfo>();
			buttons.Add(lm.dialogController.connectionOKThenCloseButton(null));
			lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_transfer_cooldown"), buttons);

		} else {
			lm.handleError(errorCode, code, errorMessage, requestTransferCode, lm.dialogController.hideConnectionDialog);
		}
	}
	
	/// <summary>
	/// Whitespace-only input stops here; otherwise the gift code dialog closes before the check
	/// request is sent.
	/// </summary>
	private void onSubmitGiftCode() {
		lastGiftCode = giftCodeInput.value;
		lastGiftCode = lastGiftCode.Trim();
		if (string.IsNullOrEmpty(lastGiftCode)) {
			return;
		}
		
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.hideTopDialogThen(requestCheckGiftCode);
	}
	
	private void requestCheckGiftCode() {
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		PlayerPostman.instance.checkGiftCode(lastGiftCode, onCheckGiftOK, handleCheckGiftError);
	}
	
	/// <summary>
	/// The reward summary opens only after the connection dialog has closed.
	/// </summary>
	private void onCheckGiftOK(RewardData gift) {
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.hideConnectionDialogThen(delegate() {
			showGiftDialog(gift);
		});
	}
	
	/// <summary>
	/// Builds one message from the base text plus one localized part per reward. Coin and gem are
	/// added only when above zero, and each chess piece id is resolved through ResourceLoader for
	/// its name. For example, coin 100, gem 0 and one piece give the base text, the coin text and
	/// one piece text.
	/// </summary>
	private void showGiftDialog(RewardData gift) {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		
		string msg = l10n.Get("dialog_msg_use_gift_code");
		if (gift.coin > 0) {
			msg += l10n.Get("gift_code_coin").Replace("{num}", gift.coin.ToString());
		}
		if (gift.gem > 0) {
			msg += l10n.Get("gift_code_gem").Replace("{num}", gift.gem.ToString());
		}
		if (gift.chesspieces != null && gift.chesspieces.Length > 0) {
			ResourceLoader rl = ResourceLoader.instance;
			ChessmanData chessData = null;
			for (int i = 0; i < gift.chesspieces.Length; i++) {
				chessData = rl.getChessmanData(gift.chesspieces[i]);
				msg += l10n.Get("gift_code_chesspiece").Replace("{name}", l10n.Get(chessData.name));
			}
		}
		
		ButtonInfo yesButton = new ButtonInfo();
		yesButton.buttonText = l10n.Get("dialog_btn_use_gift_code");
		yesButton.callback = delegate() {
			lm.dialogController.hideTopDialogThen(requestUseGiftCode);
		};
		
		List<ButtonInfo> buttons = new List<ButtonInfo>();
		buttons.Add(yesButton);
		buttons.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
		
		lm.dialogController.showMediumDialog(null, msg, buttons, true);
	}
	
	/// <summary>
	/// Three matched codes each show their own message with only a close button; anything else goes
	/// to handleError with requestCheckGiftCode as the retry.
	/// </summary>
	private void handleCheckGiftError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		
		if (ServerConnection.MatchErrorCode(130101, code)) {
			List<ButtonInfo> buttons = new List<ButtonInfo>();
			buttons.Add(lm.dialogController.connectionOKThenCloseButton(null));
			lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_invalid_gift_code"), buttons);
		
		} else if (ServerConnection.MatchErrorCode(130102, code)) {
			List<ButtonInfo> buttons = new List<ButtonInfo>();
			buttons.Add(lm.dialogController.connectionOKThenCloseButton(null));
			lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_gift_code_expire"), buttons);

		} else if (ServerConnection.MatchErrorCode(130103, code)) {
			List<ButtonInfo> buttons = new List<ButtonInfo>();
			buttons.Add(lm.dialogController.connectionOKThenCloseButton(null));
			lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_gift_code_used"), buttons);
			
		} else {
			lm.handleError(errorCode, code, errorMessage, requestCheckGiftCode,lm.dialogController.hideConnectionDialog);
		}
	}
	
	/// <summary>
	/// Sends the same lastGiftCode that passed the check.
	/// </summary>
	private void requestUseGiftCode() {
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		PlayerPostman.instance.useGiftCode(lastGiftCode, onUseGiftOK, handleUseGiftError);
	}

	/// <summary>
	/// The top frame's gem and coin counters are refreshed from PlayerPostman's playerData before
	/// the success message shows.
	/// </summary>
	private void onUseGiftOK() {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		
		PlayerData playerData = PlayerPostman.instance.playerData;
		lm.topFrame.updateGem(playerData.gem);
		lm.topFrame.updateCoin(playerData.coin);
		
		List<ButtonInfo> buttons = new List<ButtonInfo>();
		buttons.Add(lm.dialogController.connectionOKThenCloseButton(null));
		lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_use_gift_ok"), buttons);
	}

	/// <summary>
	/// A retry resends lastGiftCode through requestUseGiftCode.
	/// </summary>
	private void handleUseGiftError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		lm.handleError(errorCode, code, errorMessage, requestUseGiftCode, lm.dialogController.hideConnectionDialog);
	}

	#endregion
}

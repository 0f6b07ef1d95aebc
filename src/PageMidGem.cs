/*
 * Lobby page whose five rows spend gems: a gem store link, stamina recharge, friend cooldown
 * reset, box space extension and friend space extension. The spending actions share one flow. A
 * perform or onClick method checks local limits and the gem balance, then shows a limit dialog, a
 * go-to-store dialog or a confirm dialog. Confirming hides that dialog and calls a request method,
 * which shows the connecting indicator and calls a postman. The did… callback refreshes the gem
 * count and shows a result, while the handle…Error callback turns two known server codes into
 * messages and sends any other failure to the lobby's handleError. Success callbacks from the
 * public entry points are kept in fields between these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PageMidGem : LobbyPage
{
	public DCWrapContent wrapContent;
	/// <summary>
	/// Stamina read just before the recharge request, used as the starting point of the stamina bar
	/// animation after success.
	/// </summary>
	private float oldStamina;
	/// <summary>
	/// Success callbacks given by outside callers of the public perform methods, kept between the
	/// confirm dialog and the server result. The page's own row buttons pass null, so nothing extra
	/// runs for them.
	/// </summary>
	private EventDelegate.Callback onRechargeStaminaOK;
	private EventDelegate.Callback onResetFriendCooldownOK;
	private EventDelegate.Callback onExtendFriendSpaceOK;
	/// <summary>
	/// Built lazily by getGotoStoreButton and reused by every go-to-store dialog.
	/// </summary>
	private ButtonInfo gotoStoreButton;

	public override string getPageName()
	{
		return "mid gem";
	}

	public override bool canChangeToNews()
	{
		return true;
	}

	public override LobbyBottomFrame.TabNames tabName()
	{
		return LobbyBottomFrame.TabNames.Gem;
	}

	public override bool isTabEnabled()
	{
		return true;
	}

	public override bool isTabHidden()
	{
		return false;
	}

	public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		// The rows are rebuilt on each enter before the page slides to the origin.
		this.initWrap();
		lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_gem"), LobbyTitleBar.Size.Normal, null);
		yield return base.StartCoroutine(lm.tweenObjectPosition(base.gameObject, Vector3.zero).waitTweener());
		yield break;
	}

	public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		lm.hideTitleBar();
		// Slides the page to x=640 and waits for the tween to finish.
		yield return base.StartCoroutine(lm.tweenObjectPosition(base.gameObject, new Vector3(640f, 0f)).waitTweener());
		yield break;
	}

	private void initWrap()
	{
		// Fixed five rows, matching the five cases in onUpdateWrapItem.
		this.wrapContent.rowCount = 5;
		this.wrapContent.onUpdateItem = new DCWrapContent.OnUpdateItem(this.onUpdateWrapItem);
		this.wrapContent.Start();
	}

	private void onUpdateWrapItem(GameObject o, int index, int rowIndex)
	{
		LobbyMenuButton component = o.GetComponent<LobbyMenuButton>();
		// Row order is store, stamina, friend cooldown, box space, friend space; a row index
		// outside 0–4 leaves the button as it was.
		switch (rowIndex)
		{
		case 0:
			this.setGemStoreButton(component);
			break;
		case 1:
			this.setRechargeStaminaButton(component);
			break;
		case 2:
			this.setResetFriendCooldownButton(component);
			break;
		case 3:
			this.setAddBoxSpaceButton(component);
			break;
		case 4:
			this.setAddFriendSpaceButton(component);
			break;
		}
	}

	private void setGemStoreButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.BuyGem);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_gem_store");
		button.noComment();
		// Unlike the other rows, this one opens a page directly and does no gem check.
		button.onClickButton = new LobbyMidButton.OnClickButton(this.onClickGemStoreButton);
	}

	private void setRechargeStaminaButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Gem);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_recharge_stamina");
		button.noComment();
		button.onClickButton = new LobbyMidButton.OnClickButton(this.onClickRechargeStaminaButton);
	}

	private void setResetFriendCooldownButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Gem);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_reset_friend_cooldown");
		button.noComment();
		button.onClickButton = new LobbyMidButton.OnClickButton(this.onClickFriendCooldownButton);
	}

	private void setAddBoxSpaceButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Gem);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_extend_box_space");
		button.noComment();
		button.onClickButton = new LobbyMidButton.OnClickButton(this.onClickAddBoxSpaceButton);
	}

	private void setAddFriendSpaceButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Gem);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_extend_friend_space");
		button.noComment();
		button.onClickButton = new LobbyMidButton.OnClickButton(this.onClickAddFriendSpaceButton);
	}

	private void onClickGemStoreButton(LobbyMidButton button)
	{
		LobbyManager instance = LobbyManager.instance;
		instance.changePage(instance.getPage("gem store"), null);
	}

	private void onClickAddBoxSpaceButton(LobbyMidButton button)
	{
		this.performClickExtendBoxButton();
	}

	/// <summary>
	/// Public entry to the box-extension flow with no success callback. The extension count is
	/// checked against the server maximum first, then the gem balance, and only when both pass is a
	/// confirm dialog shown.
	/// </summary>
	public void performClickExtendBoxButton()
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization instance = DCLocalization.instance;
		PlayerData playerData = PlayerPostman.instance.playerData;
		List<ButtonInfo> list = new List<ButtonInfo>();
		int gemCostBox = Authentication.instance.getServerSetting().gemCostBox;
		// Because the limit is tested first, a player who has reached maxBoxExtendTime sees the
		// max-extension message even with enough gems. For example, 10 extensions done with a
		// maximum of 10 hits this branch.
		if (playerData._box.extendTimes >= Authentication.instance.getServerSetting().maxBoxExtendTime)
		{
			list.Add(lm.dialogController.okThenCloseButton(null));
			lm.dialogController.showSmallDialog(instance.Get("dialog_msg_max_extension"), list, true);
		}
		else if (playerData.gem < gemCostBox)
		{
			this.showGotoStoreDialog(null);
		}
		else
		{
			ButtonInfo buttonInfo = new ButtonInfo();
			buttonInfo.buttonColor = Dialog.ButtonColor.Red;
			buttonInfo.buttonText = instance.Get("dialog_btn_extend");
			buttonInfo.callback = delegate()
			{
				// The confirm dialog is hidden first, and the request is sent from the hide
				// callback.
				lm.dialogController.hideTopDialogThen(new EventDelegate.Callback(this.requestExtendBox));
			};
			list.Add(buttonInfo);
			list.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
			// The server-set cost replaces {gem} in the message; for example, a cost of 50 puts
			// "50" into the confirm text.
			lm.dialogController.showMediumDialog(null, instance.Get("dialog_msg_confirm_extend_box_space").Replace("{gem}", gemCostBox.ToString()), list, true);
		}
	}

	private void requestExtendBox()
	{
		LobbyManager instance = LobbyManager.instance;
		instance.dialogController.showConnecting();
		// Success goes to didExtendBox; failure goes to handleExtendBoxError, which can hand this
		// method to handleError again.
		PlayerPostman.instance.requestExtendBox(new Action(this.didExtendBox), new APIPostman.OnFail(this.handleExtendBoxError));
	}

	private void didExtendBox()
	{
		LobbyManager instance = LobbyManager.instance;
		DCLocalization instance2 = DCLocalization.instance;
		PlayerData playerData = PlayerPostman.instance.playerData;
		// After the request, the top bar's gem count is refreshed from playerData.
		instance.topFrame.updateGem(playerData.gem);
		List<ButtonInfo> list = new List<ButtonInfo>();
		list.Add(instance.dialogController.connectionOKThenCloseButton(null));
		instance.dialogController.showConnectionMessage(instance2.Get("dialog_msg_did_extend_box_space"), list);
	}

	/// <summary>
	/// Two server codes get their own localized messages with the error-code format and the code
	/// filled in. Any other failure goes to LobbyManager.handleError, with requestExtendBox and
	/// hideConnectionDialog as its two callbacks.
	/// </summary>
	private void handleExtendBoxError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager instance = LobbyManager.instance;
		DCLocalization instance2 = DCLocalization.instance;
		if (ServerConnection.MatchErrorCode(10501, code))
		{
			string message = instance2.Get("dialog_msg_max_extension_server");
			// The format string is inserted before {code} is replaced, so a {code} placeholder
			// inside error_code_format also receives the code.
			message = message.Replace("{error_code_format}", instance2.Get("error_code_format"));
			message = message.Replace("{code}", code);
			List<ButtonInfo> list = new List<ButtonInfo>();
			list.Add(instance.dialogController.connectionOKThenCloseButton(null));
			List<ButtonInfo> buttonInfoList = list;
			instance.dialogController.showConnectionMessage(message, buttonInfoList);
		}
		else if (ServerConnection.MatchErrorCode(10502, code))
		{
			string message2 = instance2.Get("dialog_msg_not_enough_gem_server");
			message2 = message2.Replace("{error_code_format}", instance2.Get("error_code_format"));
			message2 = message2.Replace("{code}", code);
			List<ButtonInfo> list2 = new List<ButtonInfo>();
			list2.Add(instance.dialogController.connectionOKThenCloseButton(null));
			List<ButtonInfo> buttonInfoList2 = list2;
			instance.dialogController.showConnectionMessage(message2, buttonInfoList2);
		}
		else
		{
			instance.handleError(errorCode, code, errorMessage, new EventDelegate.Callback(this.requestExtendBox), new EventDelegate.Callback(instance.dialogController.hideConnectionDialog));
		}
	}

	private void onClickRechargeStaminaButton(LobbyMidButton button)
	{
		this.performClickRechargeStaminaButton(null, null);
	}

	/// <summary>
	/// notEnoughGemMessage replaces the default text in the go-to-store dialog when it is not
	/// empty. onSuccess is stored and later passed to hideConnectionDialogThen when the success
	/// dialog's OK is pressed.
	/// </summary>
	public void performClickRechargeStaminaButton(string notEnoughGemMessage, EventDelegate.Callback onSuccess)
	{
		this.onRechargeStaminaOK = onSuccess;
		LobbyManager lm = LobbyManager.instance;
		DCLocalization instance = DCLocalization.instance;
		PlayerData playerData = PlayerPostman.instance.playerData;
		List<ButtonInfo> list = new List<ButtonInfo>();
		int gemCostRecharge = Authentication.instance.getServerSetting().gemCostRecharge;
		// Full stamina ends the flow before any request, so the stored callback is dropped at
		// once.
		if (lm.getCurrentStamina() >= playerData.maxStamina)
		{
			this.onRechargeStaminaOK = null;
			list.Add(lm.dialogController.okThenCloseButton(null));
			lm.dialogController.showSmallDialog(instance.Get("dialog_msg_no_need_to_recharge_stamina"), list, true);
		}
		else if (playerData.gem < gemCostRecharge)
		{
			this.showGotoStoreDialog(notEnoughGemMessage);
		}
		else
		{
			ButtonInfo buttonInfo = new ButtonInfo();
			buttonInfo.buttonColor = Dialog.ButtonColor.Red;
			buttonInfo.buttonText = instance.Get("dialog_btn_recharge_stamina");
			buttonInfo.callback = delegate()
			{
				lm.dialogController.hideTopDialogThen(new EventDelegate.Callback(this.requestRechargeStamina));
			};
			list.Add(buttonInfo);
			list.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
			lm.dialogController.showMediumDialog(null, instance.Get("dialog_msg_confirm_recharge_stamina").Replace("{gem}", gemCostRecharge.ToString()), list, true);
		}
	}

	private void requestRechargeStamina()
	{
		LobbyManager instance = LobbyManager.instance;
		instance.dialogController.showConnecting();
		// Captured before the request so didRechargeStamina can animate from the value shown
		// before recharging.
		this.oldStamina = instance.getCurrentStamina();
		PlayerPostman.instance.requestRechargeStamina(new Action(this.didRechargeStamina), new APIPostman.OnFail(this.handleRechargeStaminaError));
	}

	private void didRechargeStamina()
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization instance = DCLocalization.instance;
		PlayerData playerData = PlayerPostman.instance.playerData;
		lm.topFrame.updateGem(playerData.gem);
		// The bar animates from the old value up to the maximum; for example, 12 to 50 when
		// maxStamina is 50. The coroutine runs on the lobby manager, not on this page.
		lm.StartCoroutine(lm.topFrame.animateStaminaBar(this.oldStamina, playerData.maxStamina, playerData.maxStamina));
		ButtonInfo buttonInfo = new ButtonInfo();
		buttonInfo.buttonText = instance.Get("dialog_btn_ok");
		buttonInfo.callback = delegate()
		{
			// The stored success callback runs only when this OK button hides the connection
			// dialog.
			lm.dialogController.hideConnectionDialogThen(this.onRechargeStaminaOK);
		};
		List<ButtonInfo> list = new List<ButtonInfo>();
		list.Add(buttonInfo);
		List<ButtonInfo> buttonInfoList = list;
		lm.dialogController.showConnectionMessage(instance.Get("dialog_msg_did_recharge_stamina"), buttonInfoList);
	}

	private void handleRechargeStaminaError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager instance = LobbyManager.instance;
		DCLocalization instance2 = DCLocalization.instance;
		// Both known codes clear the stored callback because nothing was recharged; the generic
		// path leaves it set and passes requestRechargeStamina to handleError.
		if (ServerConnection.MatchErrorCode(10401, code))
		{
			this.onRechargeStaminaOK = null;
			string message = instance2.Get("dialog_msg_not_enough_gem_server");
			message = message.Replace("{error_code_format}", instance2.Get("error_code_format"));
			message = message.Replace("{code}", code);
			List<ButtonInfo> list = new List<ButtonInfo>();
			list.Add(instance.dialogController.connectionOKThenCloseButton(null));
			List<ButtonInfo> buttonInfoList = list;
			instance.dialogController.showConnectionMessage(message, buttonInfoList);
		}
		else if (ServerConnection.MatchErrorCode(10402, code))
		{
			this.onRechargeStaminaOK = null;
			string message2 = instance2.Get("dialog_msg_no_need_to_recharge_stamina");
			List<ButtonInfo> list2 = new List<ButtonInfo>();
			list2.Add(instance.dialogController.connectionOKThenCloseButton(null));
			List<ButtonInfo> buttonInfoList2 = list2;
			instance.dialogController.showConnectionMessage(message2, buttonInfoList2);
		}
		else
		{
			instance.handleError(errorCode, code, errorMessage, new EventDelegate.Callback(this.requestRechargeStamina), new EventDelegate.Callback(instance.dialogController.hideConnectionDialog));
		}
	}

	private void onClickFriendCooldownButton(LobbyMidButton button)
	{
		this.performClickFriendCooldownButton(null, null);
	}

	/// <summary>
	/// Follows the same check, confirm and request flow as the stamina recharge, but with no local
	/// limit check; only the gem balance is tested before confirming.
	/// </summary>
	public void performClickFriendCooldownButton(string notEnoughGemMessage, EventDelegate.Callback onSuccess)
	{
		this.onResetFriendCooldownOK = onSuccess;
		LobbyManager lm = LobbyManager.instance;
		DCLocalization instance = DCLocalization.instance;
		List<ButtonInfo> list = new List<ButtonInfo>();
		int gemCostResetCooldown = Authentication.instance.getServerSetting().gemCostResetCooldown;
		if (PlayerPostman.instance.playerData.gem < gemCostResetCooldown)
		{
			this.showGotoStoreDialog(notEnoughGemMessage);
		}
		else
		{
			ButtonInfo buttonInfo = new ButtonInfo();
			buttonInfo.buttonColor = Dialog.ButtonColor.Red;
			buttonInfo.buttonText = instance.Get("dialog_btn_reset_cooldown");
			buttonInfo.callback = delegate()
			{
				lm.dialogController.hideTopDialogThen(new EventDelegate.Callback(this.requestResetFriendCooldown));
			};
			list.Add(buttonInfo);
			list.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
			lm.dialogController.showMediumDialog(null, instance.Get("dialog_msg_confirm_reset_friend_cooldown").Replace("{gem}", gemCostResetCooldown.ToString()), list, true);
		}
	}

	private void requestResetFriendCooldown()
	{
		LobbyManager instance = LobbyManager.instance;
		instance.dialogController.showConnecting();
		RelationshipPostman.instance.requestResetFriendCooldown(new Action(this.didResetFriendCooldown), new APIPostman.OnFail(this.handleResetFriendCooldownError));
	}

	private void didResetFriendCooldown()
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization instance = DCLocalization.instance;
		// Gems are refreshed from playerData after the server call, as in the other success
		// handlers.
		lm.topFrame.updateGem(PlayerPostman.instance.playerData.gem);
		ButtonInfo buttonInfo = new ButtonInfo();
		buttonInfo.buttonText = instance.Get("dialog_btn_ok");
		// The stored success callback runs only after the connection dialog is hidden by this OK
		// button.
		buttonInfo.callback = delegate()
		{
			lm.dialogController.hideConnectionDialogThen(this.onResetFriendCooldownOK);
		};
		List<ButtonInfo> list = new List<ButtonInfo>();
		list.Add(buttonInfo);
		lm.dialogController.showConnectionMessage(instance.Get("dialog_msg_did_reset_friend_cooldown"), list);
	}

	private void handleResetFriendCooldownError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager instance = LobbyManager.instance;
		DCLocalization instance2 = DCLocalization.instance;
		// Both known codes show a result dialog with a single close button; only the first fills
		// in the error-code format and code.
		if (ServerConnection.MatchErrorCode(60701, code))
		{
			string message = instance2.Get("dialog_msg_not_enough_gem_server");
			message = message.Replace("{error_code_format}", instance2.Get("error_code_format"));
			message = message.Replace("{code}", code);
			List<ButtonInfo> list = new List<ButtonInfo>();
			list.Add(instance.dialogController.connectionOKThenCloseButton(null));
			List<ButtonInfo> buttonInfoList = list;
			instance.dialogController.showConnectionMessage(message, buttonInfoList);
		}
		else if (ServerConnection.MatchErrorCode(60702, code))
		{
			string message2 = instance2.Get("dialog_msg_no_need_to_reset_cooldown");
			List<ButtonInfo> list2 = new List<ButtonInfo>();
			list2.Add(instance.dialogController.connectionOKThenCloseButton(null));
			List<ButtonInfo> buttonInfoList2 = list2;
			instance.dialogController.showConnectionMessage(message2, buttonInfoList2);
		}
		else
		{
			instance.handleError(errorCode, code, errorMessage, new EventDelegate.Callback(this.requestResetFriendCooldown), new EventDelegate.Callback(instance.dialogController.hideConnectionDialog));
		}
	}

	/// <summary>
	/// Entry point for other code. The callback must be stored before the shared click handler
	/// runs, because that handler's limit and gem branches clear it. The handler ignores its button
	/// argument, so null is passed.
	/// </summary>
	public void performExtendFriendButton(EventDelegate.Callback onSuccess)
	{
		this.onExtendFriendSpaceOK = onSuccess;
		this.onClickAddFriendSpaceButton(null);
	}

	/// <summary>
	/// Every early exit and the cancel button clear onExtendFriendSpaceOK, so a callback stored by
	/// performExtendFriendButton does not carry over to a later row-button click.
	/// </summary>
	private void onClickAddFriendSpaceButton(LobbyMidButton button)
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization instance = DCLocalization.instance;
		RelationshipData relationshipData = RelationshipPostman.instance.getRelationshipData();
		List<ButtonInfo> list = new List<ButtonInfo>();
		int gemCostExtendFriendSpace = Authentication.instance.getServerSetting().gemCostExtendFriendSpace;
		// As with the box, the count limit is checked before the gem balance, against
		// maxFriendExtendTime from server settings.
		if (relationshipData.extendTimes >= Authentication.instance.getServerSetting().maxFriendExtendTime)
		{
			this.onExtendFriendSpaceOK = null;
			list.Add(lm.dialogController.okThenCloseButton(null));
			lm.dialogController.showSmallDialog(instance.Get("dialog_msg_max_extension"), list, true);
		}
		else if (PlayerPostman.instance.playerData.gem < gemCostExtendFriendSpace)
		{
			this.onExtendFriendSpaceOK = null;
			this.showGotoStoreDialog(null);
		}
		else
		{
			ButtonInfo buttonInfo = new ButtonInfo();
			buttonInfo.buttonColor = Dialog.ButtonColor.Red;
			buttonInfo.buttonText = instance.Get("dialog_btn_extend");
			buttonInfo.callback = delegate()
			{
				lm.dialogController.hideTopDialogThen(new EventDelegate.Callback(this.requestExtendFriendSpace));
			};
			// A custom cancel button is used instead of okThenCloseButton so that cancelling also
			// clears the stored callback before hiding the dialog.
			ButtonInfo buttonInfo2 = new ButtonInfo();
			buttonInfo2.buttonText = instance.Get("dialog_btn_cancel");
			buttonInfo2.callback = delegate()
			{
				this.onExtendFriendSpaceOK = null;
				lm.dialogController.hideTopDialog();
			};
			list.Add(buttonInfo);
			list.Add(buttonInfo2);
			lm.dialogController.showMediumDialog(null, instance.Get("dialog_msg_confirm_extend_friend_space").Replace("{gem}", gemCostExtendFriendSpace.ToString()), list, true);
		}
	}

	private void requestExtendFriendSpace()
	{
		LobbyManager instance = LobbyManager.instance;
		instance.dialogController.showConnecting();
		RelationshipPostman.instance.requestExtendFriendSpace(new Action(this.didExtendFriendSpace), new APIPostman.OnFail(this.handleExtendFriendSpaceError));
	}

	private void didExtendFriendSpace()
	{
		LobbyManager instance = LobbyManager.instance;
		DCLocalization instance2 = DCLocalization.instance;
		instance.topFrame.updateGem(PlayerPostman.instance.playerData.gem);
		List<ButtonInfo> list = new List<ButtonInfo>();
		list.Add(instance.dialogController.connectionOKThenCloseButton(null));
		instance.dialogController.showConnectionMessage(instance2.Get("dialog_msg_did_extend_friend_space"), list);
		// Unlike the stamina and cooldown flows, the callback runs at once while the result dialog
		// is still open, and is then cleared so it fires only once per stored value.
		if (this.onExtendFriendSpaceOK != null)
		{
			this.onExtendFriendSpaceOK();
			this.onExtendFriendSpaceOK = null;
		}
	}

	private void handleExtendFriendSpaceError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization instance = DCLocalization.instance;
		if (ServerConnection.MatchErrorCode(60601, code))
		{
			this.onExtendFriendSpaceOK = null;
			string message = instance.Get("dialog_msg_not_enough_gem_server");
			message = message.Replace("{error_code_format}", instance.Get("error_code_format"));
			message = message.Replace("{code}", code);
			List<ButtonInfo> list = new List<ButtonInfo>();
			list.Add(lm.dialogController.connectionOKThenCloseButton(null));
			List<ButtonInfo> buttonInfoList = list;
			lm.dialogController.showConnectionMessage(message, buttonInfoList);
		}
		else if (ServerConnection.MatchErrorCode(60602, code))
		{
			this.onExtendFriendSpaceOK = null;
			string message2 = instance.Get("dialog_msg_max_extension_server");
			message2 = message2.Replace("{error_code_format}", instance.Get("error_code_format"));
			message2 = message2.Replace("{code}", code);
			List<ButtonInfo> list2 = new List<ButtonInfo>();
			list2.Add(lm.dialogController.connectionOKThenCloseButton(null));
			List<ButtonInfo> buttonInfoList2 = list2;
			lm.dialogController.showConnectionMessage(message2, buttonInfoList2);
		}
		else
		{
			// The second callback given to handleError also clears the stored callback before
			// hiding the connection dialog.
			lm.handleError(errorCode, code, errorMessage, new EventDelegate.Callback(this.requestExtendFriendSpace), delegate
			{
				this.onExtendFriendSpaceOK = null;
				lm.dialogController.hideConnectionDialog();
			});
		}
	}

	private void showGotoStoreDialog(string notEnoughGemMessage)
	{
		LobbyManager instance = LobbyManager.instance;
		DCLocalization instance2 = DCLocalization.instance;
		List<ButtonInfo> list = new List<ButtonInfo>();
		list.Add(this.getGotoStoreButton());
		list.Add(instance.dialogController.okThenCloseButton("dialog_btn_cancel"));
		// The caller's message is used unless it is null or empty, in which case the generic
		// not-enough-gem text is shown.
		instance.dialogController.showMediumDialog(null, string.IsNullOrEmpty(notEnoughGemMessage) ? instance2.Get("dialog_msg_not_enough_gem") : notEnoughGemMessage, list, true);
	}

	private ButtonInfo getGotoStoreButton()
	{
		// The button's closure holds only the lobby singleton, so the one cached instance serves
		// every dialog that needs it.
		if (this.gotoStoreButton == null)
		{
			LobbyManager lm = LobbyManager.instance;
			DCLocalization instance = DCLocalization.instance;
			this.gotoStoreButton = new ButtonInfo();
			this.gotoStoreButton.buttonText = instance.Get("dialog_btn_goto_gem_store");
			this.gotoStoreButton.callback = delegate()
			{
				// The current dialog is hidden first, and the switch to the gem store page runs
				// from the hide callback.
				lm.dialogController.hideTopDialogThen(delegate
				{
					lm.changePage(lm.getPage("gem store"), null);
				});
			};
		}
		return this.gotoStoreButton;
	}
}

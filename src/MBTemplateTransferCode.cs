/*
 * Shows a system message carrying a transfer code. The content gets the player's display id, the
 * code and its expiry filled in, and appears under the system sender title with the nomads icon.
 * It offers close and a confirmed delete, and deletion goes through the current PageMessages.
 * getDescription is virtual so subclasses can replace only the text.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class MBTemplateTransferCode: IMessageButtonTemplate {
	protected MessageButton button = null;

	/// <summary>
	/// For subclasses that assign button themselves.
	/// </summary>
	public MBTemplateTransferCode () {
	}

	public MBTemplateTransferCode (MessageButton messageButton) {
		button = messageButton;
	}

	~MBTemplateTransferCode () {
		button = null;
	}

	/// <summary>
	/// Reads through DCLocalization.instance and fills no placeholders in the subject.
	/// </summary>
	public string getSubject (DCLocalization l10n) {
		var messageData = button.getMessageData ();
		return messageData.getSubject (DCLocalization.instance);
	}

	public ChessmanData getAvatarData () {
		return null;
	}

	#region event
	public void showDialog () {
		var lm = LobbyManager.instance;
		var l10n = DCLocalization.instance;

		var messageData = button.getMessageData ();
		var content = getDescription (l10n, messageData);

		var deleteButton = new ButtonInfo ();
		deleteButton.buttonColor = Dialog.ButtonColor.Red;
		deleteButton.buttonText = l10n.Get ("dialog_btn_delete_message");
		deleteButton.callback = showConfirmDeleteDialog;
		var buttons = new List<ButtonInfo> ();
		buttons.Add (deleteButton);
		buttons.Add (lm.dialogController.okThenCloseButton ("dialog_btn_close_message"));

		var title = l10n.Get ("system_sender_name");
		var dialog = lm.dialogController.showLargeDialog (null, title, content, buttons, true);
		dialog.portraitChessman.useNomadsIcon ();
	}

	protected virtual string getDescription (DCLocalization l10n, MessageData messageData) {
		var content = messageData.getContent(l10n);
		content = content.Replace ("{playerId}", PlayerPostman.instance.playerData.getDisplayId ());

		// When the param is not a dictionary, only {playerId} is filled and the other placeholders
		// stay in the text.
		var param = messageData.messageParam as Dictionary<string, object>;
		if (param == null)
		{
			Debug.LogError ("Incorrect message param of transfer code");
			return content;
		}

		// A missing or non-string code is logged and replaced by an empty string, and so is a
		// missing expire, so those placeholders disappear rather than showing raw.
		var transferCode = string.Empty;
		if (param.ContainsKey ("transferCode"))
		{
			transferCode = param ["transferCode"] as string;
			if (transferCode == null)
			{
				Debug.LogError ("Cannot find transfer code from message param");
				transferCode = string.Empty;
			}
		}
		else
		{
			Debug.LogError ("Cannot find transfer code from message param");
		}

		var expire = string.Empty;
		if (param.ContainsKey ("expire"))
		{
			// The expire value is converted from whatever object it holds and shown in local time
			// with the localized format. For example, a format of "HH:mm" shows only the hour and
			// minute.
			var expireDate = Convert.ToDateTime (param ["expire"]);
			var timeFormat = l10n.Get ("transfer_time_format");
			expire = string.Format ("{0:" + timeFormat + "}", expireDate.ToLocalTime ());
		}
		else
		{
			Debug.LogError ("Cannot find expire from message param");
		}

		content = content.Replace ("{transferCode}", transferCode)
			.Replace ("{expire}", expire);
		return content;
	}

	protected void showConfirmDeleteDialog () {
		var lm = LobbyManager.instance;
		var l10n = DCLocalization.instance;

		var content = l10n.Get ("dialog_msg_confirm_delete_message");
		var deleteButton = new ButtonInfo ();
		deleteButton.buttonColor = Dialog.ButtonColor.Red;
		deleteButton.buttonText = l10n.Get ("dialog_btn_delete_message");
		deleteButton.callback = delegate () {
			lm.dialogController.hideTopDialogThen (delegate () {
				var pageMessage = ((PageMessages)lm.getCurrentPage ());
				pageMessage.deleteMessage (button.getMessageData()._id);
			});
		};
		var buttons = new List<ButtonInfo> ();
		buttons.Add (deleteButton);
		buttons.Add (lm.dialogController.okThenCloseButton ("dialog_btn_cancel"));

		lm.dialogController.showSmallDialog (content, buttons);
	}
	#endregion
}

/*
 * Shows a friend-response message as a large dialog with the sender's avatar, the sender's title
 * and the content with {player} filled in. It offers close or a red delete. Delete opens a small
 * confirmation. Confirming closes it and asks the current PageMessages to delete the message,
 * which then rebuilds the list.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class MBTemplateFriendResponse : IMessageButtonTemplate {
	private MessageButton button = null;

	public MBTemplateFriendResponse (MessageButton messageButton) {
		button = messageButton;
	}

	~MBTemplateFriendResponse () {
		button = null;
	}

	/// <summary>
	/// Same subject rule as friend requests: {player} becomes the sender's name.
	/// </summary>
	public string getSubject (DCLocalization l10n) {
		var messageData = button.getMessageData ();
		return messageData.getSubject (DCLocalization.instance)
			.Replace ("{player}", button.getSenderInfo ().playerName);
	}

	public ChessmanData getAvatarData () {
		return ResourceLoader.instance.getChessmanData (button.getSenderInfo ().getSupportLeader ());
	}

	#region events
	public void showDialog () {
		var lm = LobbyManager.instance;
		var l10n = DCLocalization.instance;

		var friendInfo = button.getSenderInfo ();
		var title = friendInfo.dialogTitleText ();
		var content = button.getMessageData().getContent (l10n);
		content = content.Replace ("{player}", friendInfo.playerName);

		var deleteButton = new ButtonInfo ();
		deleteButton.buttonColor = Dialog.ButtonColor.Red;
		deleteButton.buttonText = l10n.Get ("dialog_btn_delete_message");
		deleteButton.callback = showConfirmDeleteDialog;
		var buttons = new List<ButtonInfo> ();
		buttons.Add (deleteButton);
		buttons.Add (lm.dialogController.okThenCloseButton ("dialog_btn_close_message"));

		lm.dialogController.showLargeDialog (getAvatarData(), title, content, buttons, true);
	}

	protected void showConfirmDeleteDialog () {
		var lm = LobbyManager.instance;
		var l10n = DCLocalization.instance;

		var content = l10n.Get ("dialog_msg_confirm_delete_message");
		var deleteButton = new ButtonInfo ();
		deleteButton.buttonColor = Dialog.ButtonColor.Red;
		deleteButton.buttonText = l10n.Get ("dialog_btn_delete_message");
		// The confirmation is closed before deleteMessage runs. Once the server answers,
		// deleteMessage hides one more top dialog before rebuilding the list.
		deleteButton.callback = delegate () {
			lm.dialogController.hideTopDialogThen (delegate () {
				// Assumes the current page is PageMessages. The cast throws otherwise.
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

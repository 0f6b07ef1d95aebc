/*
 * Builds the list row and dialog for a friend-request message. Opening it first fetches the friend
 * list, so the dialog can show the player's friend count and limit, and then offers accept, reject
 * and close. Accepting calls the server. On success, and on some known errors, the message data is
 * force-refreshed and the current PageMessages reloads. Rejecting deletes the message through that
 * page. Each network step shows the connecting dialog and hides it before the next dialog opens.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class MBTemplateFriendRequest : IMessageButtonTemplate {
	private MessageButton button = null;

	public MBTemplateFriendRequest (MessageButton messageButton) {
		button = messageButton;
	}

	~MBTemplateFriendRequest () {
		button = null;
	}

	/// <summary>
	/// Reads the subject through DCLocalization.instance and puts the sender's name in place of
	/// {player}. getSenderInfo falls back to the system sender when there is none.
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
		LobbyManager.instance.dialogController.showConnecting ();
		// On success the connecting dialog is hidden before the request dialog opens. On failure,
		// handleGetFriendListError offers to retry this whole method.
		RelationshipPostman.instance.getFriendList (relationshipData => 
			LobbyManager.instance.dialogController.hideConnectionDialogThen (() => 
				didGetFriendList (relationshipData)
			)
		, handleGetFriendListError);
	}

	private void didGetFriendList (RelationshipData relationshipData) {
		var lm = LobbyManager.instance;
		var l10n = DCLocalization.instance;

		var friendInfo = button.getSenderInfo ();
		var title = friendInfo.dialogTitleText ();
		var content = button.getMessageData ().getContent (l10n);
		content = content.Replace ("{player}", friendInfo.playerName);
		// {num} is the number of current friends and {max} is the limit. For example, 12 friends
		// with a limit of 30 gives "12" and "30".
		content = content.Replace ("{num}", relationshipData.friends.Length.ToString ());
		content = content.Replace ("{max}", relationshipData.friendLimit.ToString ());

		var acceptButton = new ButtonInfo ();
		acceptButton.buttonText = l10n.Get ("dialog_btn_accept_friend_request");
		// Accept and reject both close this dialog before running, so the connecting or result
		// dialog that follows is not stacked on top of it.
		acceptButton.callback = delegate () {
			lm.dialogController.hideTopDialogThen ( new EventDelegate.Callback(confirmRequest) );
		};
		var rejectButton = new ButtonInfo ();
		rejectButton.buttonText = l10n.Get ("dialog_btn_reject_friend_request");
		rejectButton.callback = delegate () {
			lm.dialogController.hideTopDialogThen ( new EventDelegate.Callback(rejectRequest) );
		};
		var buttons = new List<ButtonInfo> ();
		buttons.Add (acceptButton);
		buttons.Add (rejectButton);
		buttons.Add (lm.dialogController.okThenCloseButton ("dialog_btn_close_message"));

		lm.dialogController.showLargeDialog (getAvatarData(), title, content, buttons, true);
	}

	private void handleGetFriendListError (ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		var lm = LobbyManager.instance;
		lm.handleError (errorCode, code, errorMessage, 
			new EventDelegate.Callback(showDialog), 
			new EventDelegate.Callback(lm.dialogController.hideConnectionDialog));
	}

	private void confirmRequest () {
		LobbyManager.instance.dialogController.showConnecting ();
		var messageData = button.getMessageData ();
		RelationshipPostman.instance.confirmFriendRequest (messageData._id, didConfirmFriendRequest, handleConfirmFriendError);
	}

	private void didConfirmFriendRequest () {
		var lm = LobbyManager.instance;
		var l10n = DCLocalization.instance;
		var friendInfo = button.getSenderInfo ();

		// Forcing a refresh makes the next updateMessageBox fetch data that no longer includes the
		// accepted request. OK then reloads the list.
		MessagePostman.instance.forceRefreshMessageData ();
		var content = l10n.Get ("dialog_msg_accept_friend_request_ok").Replace ("{player}", friendInfo.playerName);
		var buttons = new List<ButtonInfo> ();
		var okay = new ButtonInfo ();
		okay.buttonText = l10n.Get ("dialog_btn_ok");
		// Assumes the current page is PageMessages. The cast throws on any other page.
		okay.callback = ((PageMessages)lm.getCurrentPage ()).updateMessageBox;
		buttons.Add (okay);
		lm.dialogController.showConnectionMessage (content, buttons);
	}

	private void handleConfirmFriendError (ServerConnection.ErrorCode errorCode, string code, string errorMessage){
		var lm = LobbyManager.instance;
		var l10n = DCLocalization.instance;
		var messagePage = ((PageMessages)lm.getCurrentPage ());
		var okay = new ButtonInfo ();
		var buttons = new List<ButtonInfo> ();
		// Three codes are handled: the other player's list is full, the two are already friends,
		// or this player's list is full. The first two refresh and reload the messages. The third
		// only closes the dialog and leaves the request in place. Any other code goes to the
		// generic handler, with confirmRequest as the retry.
		if (ServerConnection.MatchErrorCode ((int)RelationshipPostman.ErrorCode.ConfirmTargetFriendFull, code)) {
			MessagePostman.instance.forceRefreshMessageData ();
			okay.buttonText = l10n.Get ("dialog_btn_ok");
			okay.callback = ((PageMessages)lm.getCurrentPage ()).updateMessageBox;
			buttons.Add (okay);
			lm.dialogController.showConnectionMessage (l10n.Get ("dialog_msg_accept_but_target_full"), buttons);
		} else if (ServerConnection.MatchErrorCode ((int)RelationshipPostman.ErrorCode.ConfirmAlreadyFriend, code)) {
			MessagePostman.instance.forceRefreshMessageData ();
			// Already friends: no dialog is shown, and the list reloads straight away.
			messagePage.updateMessageBox ();
		} else if (ServerConnection.MatchErrorCode ((int)RelationshipPostman.ErrorCode.ConfirmPlayerFriendFull, code)) {
			okay.buttonText = l10n.Get ("dialog_btn_ok");
			okay.callback = lm.dialogController.hideConnectionDialog;
			buttons.Add (okay);
			lm.dialogController.showConnectionMessage (l10n.Get ("dialog_msg_accept_but_friend_full"), buttons);
		} else {
			lm.handleError (errorCode, code, errorMessage, 
				new EventDelegate.Callback(confirmRequest), 
				new EventDelegate.Callback(lm.dialogController.hideConnectionDialog));
		}
	}

	/// <summary>
	/// No separate reply is sent here. The request is removed by deleting its message through the
	/// current PageMessages.
	/// </summary>
	private void rejectRequest () {
		var messagePage = ((PageMessages)LobbyManager.instance.getCurrentPage ());
		messagePage.deleteMessage (button.getMessageData ()._id);
	}
	#endregion
}

/*
 * A lobby list button for one message. applyData stores the message, picks a template by the
 * message's kind, and fills in the subject, relative age, read icon and avatar. On click, the
 * template supplies the dialog. For an unread message, the server is told it was read and the top
 * frame is refreshed before the dialog opens. A read message opens its dialog at once.
 */
using System;

using UnityEngine;

/// <summary>
/// One per message kind: gives the list subject, the avatar (null for system messages) and the
/// dialog opened on click.
/// </summary>
public interface IMessageButtonTemplate {
	string getSubject (DCLocalization l10n);
	ChessmanData getAvatarData ();
	void showDialog ();
}

public class MessageButton : LobbyAvatarButton {
	private MessageData message = null;
	private IMessageButtonTemplate template = null;

	public MessageButton () {
	}

	public void applyData (MessageData messageData) {
		message = messageData;
		// Each template keeps a reference to this button and reads the message and sender from it
		// when its dialog opens.
		switch (messageData.template) {
		case MessageData.MessageTemplate.Gift:
			template = new MBTemplateGift (this);
			break;
		case MessageData.MessageTemplate.EventGift:
			template = new MBTemplateLoginGift (this);
			break;
		case MessageData.MessageTemplate.RequestFriend:
			template = new MBTemplateFriendRequest (this);
			break;
		case MessageData.MessageTemplate.FriendResponse:
			template = new MBTemplateFriendResponse (this);
			break;
		case MessageData.MessageTemplate.TransferCode:
			template = new MBTemplateTransferCode (this);
			break;
		case MessageData.MessageTemplate.Message:
			template = new MBTemplateMessage (this);
			break;
		}

		var l10n = DCLocalization.instance;
		// Message rows reuse the avatar button layout but hide its rank and comment labels.
		NGUITools.SetActiveSelf(rankLabel.gameObject, false);
		NGUITools.SetActiveSelf (commentLabel.gameObject, false);
		if (message.isRead)
		{
			setStateIcon (LobbyMidButton.StateIconStyle.None);
		}
		else
		{
			setStateIcon (LobbyMidButton.StateIconStyle.New);
		}
		subjectLabel.text = template.getSubject (l10n);
		dateLabel.text = createTimeToString (message.createAt);
		useDisplayChessman (template.getAvatarData(), null);
	}

	public void clearData () {
		message = null;
	}

	public MessageData getMessageData () {
		return message;
	}

	public PlayerInfoData getSenderInfo () {
		if (message.sendFrom == null)
		{
			// A missing sender is replaced by a placeholder with display id -1 and the localized
			// system name. It is stored on the message, so later calls return the same object.
			message.sendFrom = new PlayerInfoData ();
			message.sendFrom.displayId = -1;
			message.sendFrom.playerName = DCLocalization.instance.Get ("system_sender_name");
		}
		return message.sendFrom;
	}

	#region events
	public void OnClick () {
		var lm = LobbyManager.instance;
		NGUITools.PlaySound (lm.audioClipConfirm);

		if (message.isRead)
		{
			showMessageDialog ();
		}
		else
		{
			requestReadMessage ();
		}
	}

	private void requestReadMessage () {
		var lm = LobbyManager.instance;
		lm.dialogController.showConnecting ();
		// After the read succeeds, the top frame is updated from player data before the dialog
		// opens. A failure offers to retry the read.
		MessagePostman.instance.firstReadMessage (message, delegate() {
			lm.topFrame.updatePlayerInfo (PlayerPostman.instance.playerData);
			lm.dialogController.hideConnectionDialogThen (new EventDelegate.Callback(showMessageDialog));
		}, handleReadMessageError);
	}

	private void handleReadMessageError (ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		var lm = LobbyManager.instance;
		lm.handleError (errorCode, code, errorMessage, 
			new EventDelegate.Callback(requestReadMessage), 
			new EventDelegate.Callback(lm.dialogController.hideConnectionDialog));
	}

	private void showMessageDialog () {
		// Marks the message read locally and clears the New icon, so later clicks skip the server
		// call.
		message.isRead = true;
		setStateIcon (LobbyMidButton.StateIconStyle.None);
		template.showDialog ();
	}
	#endregion

	/// <summary>
	/// Picks the largest unit reached. An age of SECONDS_A_WEEK or more shows the local date;
	/// otherwise it shows whole days, hours or minutes, rounded down. For example, 90 minutes falls
	/// in the hours branch and shows 1. Ages under a minute, and creation times in the future
	/// (negative ages), show the "now" text.
	/// </summary>
	private static string createTimeToString (DateTime createAt) {
		var l10n = DCLocalization.instance;
		var fromNow = Authentication.instance.getNow () - createAt;
		var timeEscape = Convert.ToInt32 (fromNow.TotalSeconds);
		if (timeEscape >= ConstValue.SECONDS_A_WEEK)
		{
			return l10n.Get ("message_time_date").Replace ("{date}", createAt.ToLocalTime().ToShortDateString());
		}
		if (timeEscape >= ConstValue.SECONDS_A_DAY)
		{
			return l10n.Get ("message_time_days").Replace ("{num}", Mathf.FloorToInt (timeEscape / ConstValue.SECONDS_A_DAY).ToString());
		}
		if (timeEscape >= ConstValue.SECONDS_AN_HOUR)
		{
			return l10n.Get ("message_time_hours").Replace ("{num}", Mathf.FloorToInt (timeEscape / ConstValue.SECONDS_AN_HOUR).ToString());
		}
		if (timeEscape >= ConstValue.SECONDS_A_MINUTE)
		{
			return l10n.Get ("message_time_minutes").Replace ("{num}", Mathf.FloorToInt (timeEscape / ConstValue.SECONDS_A_MINUTE).ToString());
		}
		return l10n.Get ("message_time_now");
	}
}

/*
 * Shows a system gift message. The dialog text is the description followed by one localized line
 * per reward read from the message's readParam. It appears under the system sender title, with the
 * nomads icon as its portrait. The dialog offers close and a red delete, which asks for
 * confirmation before the current PageMessages deletes the message. Subclasses change only the
 * description, through getDescription.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class MBTemplateGift : IMessageButtonTemplate {
	protected MessageButton button = null;

	/// <summary>
	/// Lets subclasses assign button in their own constructors.
	/// </summary>
	public MBTemplateGift () {
	}

	public MBTemplateGift (MessageButton messageButton) {
		button = messageButton;
	}

	~MBTemplateGift () {
		button = null;
	}

	public virtual string getSubject (DCLocalization l10n) {
		var messageData = button.getMessageData ();
		return messageData.getSubject (DCLocalization.instance);
	}

	/// <summary>
	/// No avatar data; showDialog sets the portrait icon directly instead.
	/// </summary>
	public ChessmanData getAvatarData () {
		return null;
	}

	#region event
	public void showDialog () {
		var lm = LobbyManager.instance;
		var l10n = DCLocalization.instance;

		var messageData = button.getMessageData ();
		var content = getDescription (l10n, messageData);
		// readParam must be a string-keyed dictionary, and coin and gem must be boxed ints,
		// because the unboxing casts throw on any other type.
		var giftParam = messageData.readParam as Dictionary<string, object>;
		if (giftParam.ContainsKey ("coin"))
		{
			var coin = (int) giftParam ["coin"];
			if (coin > 0)
			{
				// N0 adds digit grouping, so 1500 becomes "1,500" in a culture with comma
				// separators. Zero or negative amounts add no line.
				content += l10n.Get ("gift_coin").Replace ("{num}", coin.ToString ("N0"));
			}
		}

		if (giftParam.ContainsKey ("gem"))
		{
			var gem = (int) giftParam ["gem"];
			if (gem > 0)
			{
				content += l10n.Get ("gift_gem").Replace ("{num}", gem.ToString ("N0"));
			}
		}

		if (giftParam.ContainsKey ("chesspieces"))
		{
			// Each chess piece id is looked up as chessman data, whose name is a localization key.
			// One line is appended per id, including duplicates.
			var pieces = giftParam ["chesspieces"] as string[];
			if (pieces != null)
			{
				var resLoader = ResourceLoader.instance;
				var nameKey = null as string;
				for (var i = 0; i < pieces.Length; ++i){
					nameKey = l10n.Get (resLoader.getChessmanData (pieces [i]).name);
					content += l10n.Get ("gift_chesspiece").Replace ("{name}", nameKey);
				}
			}
		}

		var deleteButton = new ButtonInfo ();
		deleteButton.buttonText = l10n.Get ("dialog_btn_delete_message");
		deleteButton.buttonColor = Dialog.ButtonColor.Red;
		deleteButton.callback = showConfirmDeleteDialog;

		var buttons = new List<ButtonInfo> ();
		buttons.Add (deleteButton);
		buttons.Add (lm.dialogController.okThenCloseButton("dialog_btn_close_message"));

		var title = l10n.Get ("system_sender_name");
		var dialog = lm.dialogController.showLargeDialog (null, title, content, buttons, true);
		dialog.portraitChessman.useNomadsIcon ();
	}

	protected virtual string getDescription (DCLocalization l10n, MessageData messageData) {
		return messageData.getContent(l10n);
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

/*
 * Messages page of the friends tab. Entering shows the connecting dialog and requests the message
 * box, then waits until a reply or a back action sets the state to OK before showing the title
 * bar. Messages are sorted newest first and fed to a wrapping list whose rows are MessageButtons.
 * The message templates reload and delete through this page's public methods. Leaving drops the
 * messages, slides the page out and clears the rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class PageMessages : LobbyPage {
	public DCWrapContent wrapContent;

	private enum ConnectionState { Connecting, OK };

	/// <summary>
	/// Gates enter, which keeps waiting while this is Connecting. requestMessageBoxOK and
	/// changeToPreviousPage set it to OK.
	/// </summary>
	private ConnectionState connectionState = ConnectionState.Connecting;
	private MessageData[] messages = null;

	public PageMessages () {
	}

	public override string getPageName()
	{
		return "messages";
	}

	public override bool canChangeToNews ()
	{
		return true;
	}

	public override LobbyBottomFrame.TabNames tabName()
	{
		return LobbyBottomFrame.TabNames.Friends;
	}

	public override bool isTabEnabled()
	{
		return true;
	}

	public override bool isTabHidden()
	{
		return false;
	}

	public override IEnumerator enter (LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		connectionState = ConnectionState.Connecting;

		updateMessageBox ();

		// If the request fails and the user retries, the loop keeps waiting. Choosing back sets OK
		// and changes page instead.
		while (connectionState == ConnectionState.Connecting) {
			yield return null;
		}

		var duration = lm.showTitleBar (
			DCLocalization.instance.Get ("lobby_ttl_messages"), 
			LobbyTitleBar.Size.Normal, 
			changeToPreviousPage);
		yield return new WaitForSeconds (duration);
	}

	public override IEnumerator leave (LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		messages = null;
		lm.hideTitleBar ();
		// Rows are cleared only after the slide-out tween finishes, so they stay visible while the
		// page moves.
		yield return lm.StartCoroutine (lm.tweenObjectPosition (gameObject, new Vector3 (640f, 0f)).waitTweener());
		wrapContent.clear ();
	}

	public void updateMessageBox () {
		var lm = LobbyManager.instance;
		lm.dialogController.showConnecting ();
		MessagePostman.instance.getMessageData (requestMessageBoxOK, handleGetMessageBoxError);
	}

	public void deleteMessage (string messageId) {
		var lm = LobbyManager.instance;
		lm.dialogController.showConnecting ();
		// On success the connecting dialog is hidden, then the top dialog. Only then is the list
		// rebuilt, from the box returned by the delete call, with no second fetch.
		MessagePostman.instance.deleteMessage (messageId, delegate(MessageBoxData data) {
			lm.dialogController.hideConnectionDialogThen (delegate(){
				lm.dialogController.hideTopDialogThen (delegate() {
					requestMessageBoxOK (data);
				});
			});
		}, handleDeleteMessageError);
	}
	#region events
	public void requestMessageBoxOK (MessageBoxData messageBox) {
		var lm = LobbyManager.instance;
		connectionState = ConnectionState.OK;
		// A null or empty box shows the no-message dialog, whose back button goes to the mid
		// social page, and the list is not built.
		if (messageBox == null || messageBox.messages.Length == 0)
		{
			showNoMessageDialog ();
			return;
		}
		lm.dialogController.hideConnectionDialog ();
		messages = messageBox.messages;
		initWrap ();
		// Slides the page back to the origin, reversing the move in leave.
		lm.tweenObjectPosition (gameObject, Vector3.zero);
	}
	#endregion

	private void changeToPreviousPage () {
		connectionState = ConnectionState.OK;
		var lm = LobbyManager.instance;
		lm.dialogController.hideConnectionDialog ();
		lm.changePage (lm.getPage ("mid social"));
	}

	private void showNoMessageDialog () {
		var lm = LobbyManager.instance;
		var l10n = DCLocalization.instance;
		var buttons = new List<ButtonInfo> ();
		var backButton = new ButtonInfo ();
		backButton.buttonText = l10n.Get ("dialog_btn_back");
		backButton.callback = changeToPreviousPage;
		buttons.Add (backButton);
		lm.dialogController.showConnectionMessage (l10n.Get ("dialog_msg_no_message"), buttons);
	}

	private void handleGetMessageBoxError (ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		var lm = LobbyManager.instance;
		lm.handleError (errorCode, code, errorMessage, 
			new EventDelegate.Callback(updateMessageBox), 
			new EventDelegate.Callback(changeToPreviousPage));
	}

	private void handleDeleteMessageError (ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		var lm = LobbyManager.instance;
		// A failed delete offers no retry; the dialog just closes.
		lm.handleError (errorCode, code, errorMessage, null, 
			new EventDelegate.Callback(lm.dialogController.hideConnectionDialog));
	}

	private void initWrap () {
		wrapContent.rowCount = messages.Length;
		// Negating the comparison sorts by createAt descending, newest first.
		Array.Sort (messages, delegate (MessageData x, MessageData y) {
			return -1 * x.createAt.CompareTo(y.createAt);
		});
		wrapContent.onUpdateItem = onWrapItemUpdate;
		wrapContent.onClear = onClearWrap;
		wrapContent.Start ();
	}

	private void onWrapItemUpdate (GameObject o, int index, int rowIndex) {
		// Rows outside the message array are ignored.
		if (rowIndex < 0 || rowIndex >= messages.Length)
			return;

		var messageButton = o.GetComponent<MessageButton> ();
		messageButton.applyData (messages[rowIndex]);
	}

	private void onClearWrap (List<GameObject> children) {
		for (int i = 0; i < children.Count; ++i)
		{
			var mb = children[i].GetComponent<MessageButton> ();
			mb.clearData ();
		}
	}
}

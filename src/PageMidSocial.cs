/*
 * Lobby page that opens a three-row social menu: messages, friend list and invite. On entering, it
 * first fetches the message box and then the friend list. It waits frame by frame until the last
 * of these requests succeeds, or until an error handler gives up and sends the player to the
 * chess-piece page. The friend data it keeps drives the friend-count row and the invite check. The
 * invite flow reads an ID typed into the topmost dialog and sends a friend request. Known server
 * error codes are shown as specific messages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PageMidSocial : LobbyPage
{
	public DCWrapContent wrapContent;
	
	/// <summary>
	/// Set to Connecting by enter, to OK once both requests succeed, and to Canceled by
	/// changeToSafePage. Both enter and leave branch on it.
	/// </summary>
	private ConnectionState connectionState;
	/// <summary>
	/// Friend list and limit from the server. The friend-count row and the invite check read it, so
	/// both rely on enter having reached OK. leave clears it.
	/// </summary>
	private RelationshipData relationship;
	
	enum ConnectionState
	{
		Connecting,
		OK,
		Canceled,
	}
	
	public override string getPageName()
	{
		return "mid social";
	}
	
	public override LobbyBottomFrame.TabNames tabName()
	{
		return LobbyBottomFrame.TabNames.Friends;
	}
	
	public override bool isTabEnabled()
	{
		return true;
	}
	
	public override bool isTabHidden ()
	{
		return false;
	}
	
	public override bool canChangeToNews()
	{
		return true;
	}
	
	public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		connectionState = ConnectionState.Connecting;
		
		getMessageData();
		// Polls once per frame. Only didGetRelationshipData or changeToSafePage end the wait; an
		// error that is retried keeps it waiting.
		while(connectionState == ConnectionState.Connecting){yield return null;}
		
		if(connectionState == ConnectionState.OK)
		{
			// Rows are built only after relationship is set, because the friend-count row reads
			// it.
			initWrapContent();
			lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_social"), LobbyTitleBar.Size.Normal);
			yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
		}
		else if (connectionState == ConnectionState.Canceled)
		{
			
		}
	}
	
	public override IEnumerator leave (LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		relationship = null;
		
		// The title bar is shown and the page slid in only after an OK entry, so only then are
		// they undone.
		if(connectionState == ConnectionState.OK)
		{
			lm.hideTitleBar();
			// Slides the page 640 units to the right, reversing the slide to zero done in enter.
			yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640f, 0)).waitTweener());
		}
		else if (connectionState == ConnectionState.Canceled)
		{
			
		}
		yield return null;
	}
	
	void initWrapContent()
	{
		// Three rows, each filled by onUpdateWrapItem according to its row index.
		wrapContent.rowCount = 3;
		wrapContent.onUpdateItem = onUpdateWrapItem;
		wrapContent.Start();	
	}
	
	void onUpdateWrapItem(GameObject o, int index, int rowIndex)
	{	
		// Row order is messages, friend list, invite. Each case gives the row's LobbyMenuButton
		// its icon, label, comment and click handler.
		switch(rowIndex)
		{
		case 0:
			setMessageButton(o.GetComponent<LobbyMenuButton>());
			break;
		case 1:
			setFriendListButton(o.GetComponent<LobbyMenuButton>());
			break;
		case 2:
			setInviteFriendButton(o.GetComponent<LobbyMenuButton>());
			break;
		case 3:
			setExtendFriendSpaceButton(o.GetComponent<LobbyMenuButton>());
			break;
		default:
			break;
		}
	}
	
	void setMessageButton(LobbyMenuButton button)
	{
		int messageCount = MessagePostman.instance.getUnraedMessageCount();
		button.setButtonIcon(LobbyMenuButton.IconStyle.Friend);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_messages");
		// The comment line appears only when there are unread messages; for example, 2 unread
		// turns {num} into 2.
		if(messageCount > 0)
			button.setComment(DCLocalization.instance.Get("unread_message").Replace("{num}", messageCount.ToString()));
		else
			button.noComment();
		button.onClickButton = onClickMessageButton;
	}
	
	void setFriendListButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Friend);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_friend");
		// Shows the friend count against the cap; for example, 12 friends with a limit of 50 reads
		// 12/50.
		button.setComment(string.Format("{0}/{1}", relationship.friends.Length, relationship.friendLimit));
		button.onClickButton = onClickFriendListButton;
	}
	
	void setInviteFriendButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Friend);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_invite_friend");
		button.noComment();
		button.onClickButton = onClickInviteFriendButton;
	}
	
	void setExtendFriendSpaceButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Friend);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_extend_friend_space");
		button.noComment();
		button.onClickButton = onClickExtendFriendSpaceButton;
	}
	
	void onClickMessageButton(LobbyMidButton button)
	{
		LobbyManager lm = LobbyManager.instance;
		lm.changePage(lm.getPage("messages"));
	}
	
	void onClickFriendListButton(LobbyMidButton button)
	{
		LobbyManager lm = LobbyManager.instance;
		lm.changePage(lm.getPage("friends"));
	}
	
	void onClickInviteFriendButton(LobbyMidButton button)
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		List<ButtonInfo> bis = new List<ButtonInfo>();
		// At or over the cap (for example, 50 of 50), only an info dialog appears. Otherwise the
		// invite dialog shows the player's own display ID with invite and cancel buttons.
		if(relationship.friends.Length >= relationship.friendLimit)
		{
			bis.Add(lm.dialogController.okThenCloseButton(null));
			lm.dialogController.showSmallDialog(l10n.Get("dialog_msg_friend_full"), bis, true);
		}
		else
		{
			ButtonInfo bi1 = new ButtonInfo();
			bi1.buttonText = l10n.Get("dialog_btn_invite_friend");
			
			// onInvite reads the typed ID back from whichever dialog is on top when the button is
			// clicked.
			bi1.callback = onInvite;
			bis.Add(bi1);
			bis.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
			lm.dialogController.showInviteFriendDialog(PlayerData.getDisplayId(PlayerPostman.instance.getDisplayId()), bis);
		}
	}
	
	void onClickExtendFriendSpaceButton(LobbyMidButton button)
	{
		// The extension is done by the gem page; initWrapContent is passed to it as the argument
		// of performExtendFriendButton.
		LobbyManager lm = LobbyManager.instance;
		(lm.getPage("mid gem") as PageMidGem).performExtendFriendButton(initWrapContent);
	}
	
	void onInvite()
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		// The invite dialog must be the topmost dialog and a DialogMedium. Otherwise the click is
		// logged and ignored.
		DialogMedium dialog = lm.dialogController.getMostTopDialog() as DialogMedium;
		if(dialog == null)
		{
			Debug.LogError("Click invite but there's no any dialog on the screen");
			return;
		}
		
		string inputString = dialog.friendIDInput.value;
		int friendId = PlayerData.toNumberDisplayId(inputString);
		
		List<ButtonInfo> bis = new List<ButtonInfo>();	
		// A converted ID of zero or below counts as invalid and gets a message instead of a server
		// request.
		if(friendId > 0)
		{
			lm.dialogController.showConnecting();
			RelationshipPostman.instance.sendFriendRequest(friendId, delegate(){
				
				ButtonInfo bi = new ButtonInfo();
				bi.buttonText = l10n.Get("dialog_btn_close");
				// Closing the success message hides the connection dialog first and then the
				// dialog beneath it.
				bi.callback = delegate(){
					lm.dialogController.hideConnectionDialogThen(lm.dialogController.hideTopDialog);
				};
				bis.Add(bi);
				
				lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_invite_ok"), bis);
			}, handleInviteFriendError);
		}
		else
		{
			bis.Add(lm.dialogController.connectionOKThenCloseButton("dialog_btn_close"));
			lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_invite_incorrect_friend_id"), bis);
		}
	}
	
	
	/// <summary>
	/// First load step: fetch the message box and, on success, chain into getRelationshipData. The
	/// message data itself is not stored on this page.
	/// </summary>
	void getMessageData()
	{
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		MessagePostman.instance.getMessageData(delegate(MessageBoxData data)
		{
			getRelationshipData();
		},handleGetMessageBoxError);
	}
	
	void getRelationshipData()
	{
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		RelationshipPostman.instance.getFriendList(didGetRelationshipData, handleGetFriendsError);
	}
	
	/// <summary>
	/// End of the load chain: storing the data and setting OK release the wait in enter.
	/// </summary>
	void didGetRelationshipData(RelationshipData data)
	{
		relationship = data;
		connectionState = ConnectionState.OK;
		LobbyManager.instance.dialogController.hideConnectionDialog();
	}
	
	void handleGetMessageBoxError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager lm = LobbyManager.instance;
		// handleError receives getMessageData as the retry action and changeToSafePage as the
		// other action, so a retry restarts at the message request.
		lm.handleError(errorCode, code, errorMessage, getMessageData, changeToSafePage);
	}
	
	void handleGetFriendsError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager lm = LobbyManager.instance;
		// Retrying resumes at the friend-list request without fetching messages again.
		lm.handleError(errorCode, code, errorMessage, getRelationshipData, changeToSafePage);
	}
	
	void handleInviteFriendError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		string errorString = null;
		List<ButtonInfo> bis = new List<ButtonInfo>();
		// Every recognised code shares this one close button.
		bis.Add(lm.dialogController.connectionOKThenCloseButton("dialog_btn_close"));
		
		// Known codes map to specific messages. Any other code goes to the lobby's generic handler
		// with no retry action, and errorString stays null so no second dialog opens.
		if(ServerConnection.MatchErrorCode(60305, code))
		{
			errorString = l10n.Get("dialog_msg_invite_already_friend");
		}
		else if(ServerConnection.MatchErrorCode(60304, code))
		{
			errorString = l10n.Get("dialog_msg_invite_target_friend_full");
		}
		else if(ServerConnection.MatchErrorCode(60303, code))
		{
			errorString = l10n.Get("dialog_msg_invite_cannot_invite_self");
		}
		else if(ServerConnection.MatchErrorCode(60302, code))
		{
			errorString = l10n.Get("dialog_msg_invite_target_not_found");
		}
		else
		{
			lm.handleError(errorCode, code, errorMessage, null, lm.dialogController.hideConnectionDialog);
		}
		
		if(!string.IsNullOrEmpty(errorString))
		{
			lm.dialogController.showConnectionMessage(errorString, bis);
		}
	}
	
	void changeToSafePage()
	{
		// Canceled ends the wait loop in enter without building the rows, and it makes leave skip
		// the slide-out.
		connectionState = ConnectionState.Canceled;
		LobbyManager lm = LobbyManager.instance;
		// The page changes to the chess-piece page only after the connection dialog has closed.
		lm.dialogController.hideConnectionDialogThen(delegate {
			lm.changePage(lm.getPage("mid chesspiece"));
		});
	}
	
}

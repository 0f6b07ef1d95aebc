/*
 * Offers a friend request to a stranger passed as the "stranger" parameter, as a tabless lobby
 * page. Entering opens a large dialog with invite and decline buttons, and with no stranger the
 * page returns straight to the default page. Invite first fetches the friend list and stops with a
 * message if the player's list is at its limit, otherwise it sends the request. Each success,
 * known error or decline ends in onCancel, which closes dialogs and returns to the default page.
 * Other server errors go to LobbyManager.handleError, whose retry repeats the step that failed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PageAskFriend : LobbyPage {
    /// <summary>
    /// Set in enter and cleared in leave. sendFriendRequest uses its displayId.
    /// </summary>
    private PlayerInfoData stranger;

    public override string getPageName() {
        return "ask friend";
    }

    /// <summary>
    /// Returning false keeps the new-day dialog from interrupting this page.
    /// </summary>
    public override bool canChangeToNews() {
        return false;
    }

    public override bool isTabEnabled() {
        return false;
    }

    public override bool isTabHidden() {
        return false;
    }

    public override LobbyBottomFrame.TabNames tabName() {
        return LobbyBottomFrame.TabNames.None;
    }

    public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
        // The as cast gives null when the key is missing or holds another type, which leads
        // showDialog to leave the page.
        stranger = param.getParam("stranger") as PlayerInfoData;

        showDialog();

        yield return null;
    }

    public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
        stranger = null;

        // Delegates to the base page's leave coroutine after clearing the stranger.
        return base.leave(lm, param);
    }

    private void showDialog() {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization localization = DCLocalization.instance;

        if (stranger != null) {
            // show ask friend dialog
            ChessmanData chessmanData = ResourceLoader.instance.getChessmanData(stranger.getSupportLeader());

            ButtonInfo inviteAsk = new ButtonInfo();
            inviteAsk.buttonText = localization.Get("dialog_btn_invite_friend");
            inviteAsk.callback = onClickInvite;

            ButtonInfo cancel = new ButtonInfo();
            cancel.buttonText = localization.Get("dialog_donot_invite");
            cancel.callback = onCancel;

            List<ButtonInfo> buttons = new List<ButtonInfo> { inviteAsk, cancel };
            lm.dialogController.showLargeDialog(chessmanData, stranger.dialogTitleText(), buttons, true);
        } else {
            leavePage();
        }
    }

    private void onCancel() {
        LobbyManager lm = LobbyManager.instance;

        // Order matters: the connection dialog closes first, then the top dialog, and only then
        // does the page change.
        lm.dialogController.hideConnectionDialogThen(delegate() {
            lm.dialogController.hideTopDialogThen(leavePage);
        });
    }

    private void leavePage() {
        LobbyManager.instance.changePage(LobbyManager.instance.defaultPage);
    }

    private void onClickInvite() {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
        RelationshipPostman.instance.getFriendList(didGetFriendList, handleGetFriendListError);
    }

    private void didGetFriendList(RelationshipData data) {
        LobbyManager lm = LobbyManager.instance;
        // Reaching the limit counts as full, so 50 friends with a limit of 50 blocks the invite.
        if (data.friends.Length >= data.friendLimit) {
            DCLocalization localization = DCLocalization.instance;

            ButtonInfo okButton = new ButtonInfo();
            okButton.buttonText = localization.Get("dialog_btn_ok");
            okButton.callback = onCancel;

            string msg = localization.Get("dialog_msg_friend_full");
            List<ButtonInfo> buttons = new List<ButtonInfo> { okButton };
            lm.dialogController.showConnectionMessage(msg, buttons);
        } else {
            sendFriendRequest();
        }
    }

    private void handleGetFriendListError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
        // Retry restarts the whole invite, refetching the friend list.
        LobbyManager.instance.handleError(errorCode, code, errorMessage, onClickInvite, onCancel);
    }

    private void sendFriendRequest() {
        LobbyManager.instance.dialogController.showConnecting();
        RelationshipPostman.instance.sendFriendRequest(stranger.displayId, didSendFriendRequest, handleSendFriendRequestError);
    }

    private void didSendFriendRequest() {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization localization = DCLocalization.instance;
        lm.dialogController.hideConnectionDialog();

        string msg = localization.Get("dialog_msg_invite_ok");

        ButtonInfo okButton = new ButtonInfo();
        okButton.buttonText = localization.Get("dialog_btn_ok");
        okButton.callback = onCancel;

        List<ButtonInfo> buttons = new List<ButtonInfo> { okButton };
        lm.dialogController.showConnectionMessage(msg, buttons);
    }

    private void handleSendFriendRequestError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization localization = DCLocalization.instance;

        string msg = null;
        List<ButtonInfo> buttons = new List<ButtonInfo>();

        ButtonInfo okButton = new ButtonInfo();
        okButton.buttonText = localization.Get("dialog_btn_ok");
        okButton.callback = onCancel;
        buttons.Add(okButton);

        // Each of the four recognized codes gets its own message whose OK returns via onCancel.
        if (ServerConnection.MatchErrorCode(ServerErrorCode.ftg60305, code)) {
            // display already friend
            msg = localization.Get("dialog_msg_invite_already_friend");
        } else if (ServerConnection.MatchErrorCode(ServerErrorCode.ftg60304, code)) {
            // display target friend list is full
            msg = localization.Get("dialog_msg_invite_target_friend_full");
        } else if (ServerConnection.MatchErrorCode(ServerErrorCode.ftg60303, code)) {
            // display cannot invite self
            msg = localization.Get("dialog_msg_invite_cannot_invite_self");
        } else if (ServerConnection.MatchErrorCode(ServerErrorCode.ftg60302, code)) {
            // display target player not found
            msg = localization.Get("dialog_msg_invite_target_not_found");
        } else {
            // msg stays null here, so the check below shows no second dialog on top of the generic
            // error, whose retry resends only the request.
            lm.handleError(errorCode, code, errorMessage, sendFriendRequest, onCancel);
        }

        if (!string.IsNullOrEmpty(msg)) {
            lm.dialogController.showConnectionMessage(msg, buttons);
        }
    }
}

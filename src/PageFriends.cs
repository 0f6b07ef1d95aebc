/*
 * Runs the friend list page. enter fetches the list and polls every frame until connectionState
 * leaves Connecting, then shows the title bar. With no friends, a message with a back button is
 * shown; otherwise the list is sorted by the stored choice, shown in a wrap list with a count
 * label, and the page starts sliding in. Clicking a friend opens a detail dialog whose delete
 * button leads to a confirmation, a server delete and a refetch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 友だち一覧
public class PageFriends : LobbyPage {
  public DCWrapContent wrapContent;
  public UILabel friendNumberLabel;

  /// <summary>
  /// Has only two values, and changeToPreviousPage also sets OK, so enter's loop ends on every exit
  /// path.
  /// </summary>
  private ConnectionState connectionState = ConnectionState.Connecting;
  private RelationshipData relationship;
  private List<RelationshipData.CompanionData> friends;

  public override string getPageName() {
    return "friends";
  }

  public override bool canChangeToNews() {
    return true;
  }

  public override LobbyBottomFrame.TabNames tabName() {
    return LobbyBottomFrame.TabNames.Friends;
  }

  public override bool isTabEnabled() {
    return true;
  }

  public override bool isTabHidden() {
    return false;
  }

  public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
    connectionState = ConnectionState.Connecting;
    getFriendList();
    while(connectionState == ConnectionState.Connecting) {
      yield return null;
    }

    // The slide-in tween was already started in didGetRelationshipData and is not awaited here.
    float duration = lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_friend"), LobbyTitleBar.Size.Normal, changeToPreviousPage);
    yield return new WaitForSeconds(duration);
  }

  public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
    relationship = null;
    if(friends != null) {
      friends.Clear();
    }
    lm.hideTitleBar();
    // The wrap list is cleared only after the slide-out finishes, so rows stay visible during the
    // animation.
    yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640f, 0f)).waitTweener());
    wrapContent.clear();
  }

  /** 友だち削除 */
  public void deleteFriend(int displayId) {
    // On success the top dialog closes before the list is refetched; failures go to
    // handleDeleteError.
    RelationshipPostman.instance.deleteFriend(
                                 displayId,
                                 () => {
                                   // 成功
                                   LobbyManager lm = LobbyManager.instance;
                                   lm.dialogController.hideTopDialogThen(getFriendList);
                                 }, handleDeleteError);
  }

  private void getFriendList() {
    LobbyManager lm = LobbyManager.instance;
    lm.dialogController.showConnecting();
    RelationshipPostman.instance.getFriendList(didGetRelationshipData, handleGetFriendsError);
  }

  private void didGetRelationshipData(RelationshipData data) {
    relationship = data;

    // Set before the branch, so enter moves on to the title bar even while the no-friends message
    // is open.
    connectionState = ConnectionState.OK;
    if(relationship.friends == null || relationship.friends.Length == 0) {
      showNoFriendsDialog();
    }
    else {
      LobbyManager lm = LobbyManager.instance;
      lm.dialogController.hideConnectionDialog();
      initWrap();
      // The tween is started without waiting for it.
      lm.tweenObjectPosition(gameObject, Vector3.zero);
    }
  }

  private void showNoFriendsDialog() {
    LobbyManager lm = LobbyManager.instance;
    DCLocalization l10n = DCLocalization.instance;

    List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
    ButtonInfo backButtonInfo = new ButtonInfo();
    backButtonInfo.buttonText = l10n.Get("dialog_btn_back");
    // Back goes through changeToPreviousPage, which hides this message and switches page.
    backButtonInfo.callback = changeToPreviousPage;
    buttonInfoList.Add(backButtonInfo);

    lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_no_friend"), buttonInfoList);
  }

  private void changeToPreviousPage() {
    // Setting OK ends enter's wait loop if it is still polling, for example after the error
    // handler's cancel.
    connectionState = ConnectionState.OK;
    LobbyManager lm = LobbyManager.instance;
    lm.dialogController.hideConnectionDialog();
    lm.changePage(lm.getPage("mid social"));
  }

  /** ソートボタン押下 */
  public void onClickSort() {
    LobbyManager lm = LobbyManager.instance;
    DCLocalization l10n = DCLocalization.instance;
    string[] names = FilterData.getFriendSortingNames(l10n);
    var currentSorting = FilterData.readSorting("sort friend", FilterData.FriendSorting.Rank);

    ButtonInfo okButtonInfo = new ButtonInfo();
    okButtonInfo.buttonText = l10n.Get("dialog_btn_ok");
    okButtonInfo.callback = () => {
      int index = int.Parse(UIToggle.GetActiveToggle((int)DCRadioGroup.Group.Sorting).name);
      if(index != (int)currentSorting) {
        FilterData.writeSorting("sort friend", (FilterData.FriendSorting)index);
        initWrap();
      }
      lm.dialogController.hideTopDialog();
    };

    List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
    buttonInfoList.Add(okButtonInfo);
    lm.dialogController.showLargeDialogWithRadioGroup(l10n.Get("dialog_title_sorting"), names, (int)currentSorting, buttonInfoList);
  }

  private void initWrap() {
    int num = relationship.friends.Length;
    // For example, 3 friends with a limit of 50 fills {num} with 3 and {max} with 50.
    friendNumberLabel.text = DCLocalization.instance.Get("friend_space").Replace("{num}", num.ToString()).Replace("{max}", relationship.friendLimit.ToString());

    // 結果0件の場合でも一つだけ表示
    wrapContent.rowCount = num + 1;
    FilterData.FriendSorting sorting = FilterData.readSorting("sort friend", FilterData.FriendSorting.Rank);
    // The sorted list holds the same count as relationship.friends, which is what onWrapItemUpdate
    // bounds against.
    friends = FilterData.sortFriends(relationship.friends, sorting);
    wrapContent.onUpdateItem = onWrapItemUpdate;
    wrapContent.onClear = onClearWrap;
    wrapContent.Start();
  }

  private void onWrapItemUpdate(GameObject o, int index, int rowIndex) {
    if(rowIndex < 0 || rowIndex >= relationship.friends.Length) {
      // 結果0件の場合もアイテムを一つ生成している
      o.transform.localPosition = new Vector3(10000f, o.transform.localPosition.y);
      return;
    }
    else {
      o.transform.localPosition = new Vector3(0f, o.transform.localPosition.y);
    }

    FriendButton friendButton = o.GetComponent<FriendButton>();
    friendButton.applyData(friends[rowIndex]);
    friendButton.onClickButton = onClickItem;
  }

  private void onClearWrap(List<GameObject> children) {
    for(int i = 0; i < children.Count; i++) {
      children[i].GetComponent<FriendButton>().clearData();
    }
  }

  /** Wrap内のアイテムを押下 */
  private void onClickItem(LobbyMidButton button) {
    LobbyManager lm = LobbyManager.instance;
    DCLocalization l10n = DCLocalization.instance;
    FriendButton friendButton = (FriendButton)button;
    RelationshipData.CompanionData friendData = friendButton.getData();

    NGUITools.PlaySound(lm.audioClipConfirm);

    // ダイアログボタン作成
    string friendName = friendData.player.dialogTitleText();

    ButtonInfo deleteFriendButtonInfo = new ButtonInfo();
    deleteFriendButtonInfo.buttonText = l10n.Get("dialog_btn_delete_friend");
    deleteFriendButtonInfo.buttonColor = Dialog.ButtonColor.Red;
    deleteFriendButtonInfo.callback = () => {
      // The confirmation button closes its own dialog and then deletes; on success, deleteFriend
      // closes the next top dialog before refetching.
      showConfirmDeleteDialog(friendButton);
    };

    List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
    buttonInfoList.Add(deleteFriendButtonInfo);
    buttonInfoList.Add(lm.dialogController.okThenCloseButton("dialog_btn_close"));

    lm.dialogController.showLargeDialog(friendButton.getAvatarData(),
                                        friendName,
                                        buttonInfoList);
  }

  /** 友だち削除確認ダイアログ */
  private void showConfirmDeleteDialog(FriendButton friendButton) {
    LobbyManager lm = LobbyManager.instance;
    DCLocalization l10n = DCLocalization.instance;
    RelationshipData.CompanionData friendData = friendButton.getData();

    string message = l10n.Get("dialog_msg_delete_friend");
    // The {player} placeholder is filled with the friend's name.
    message = message.Replace("{player}", friendData.player.playerName);

    ButtonInfo doubtfulButtonInfo = new ButtonInfo();
    doubtfulButtonInfo.buttonText = l10n.Get("dialog_btn_delete_friend");
    doubtfulButtonInfo.buttonColor = Dialog.ButtonColor.Red;
    doubtfulButtonInfo.callback = () => {
      lm.dialogController.hideTopDialogThen(() => {
        deleteFriend(friendData.player.displayId);
      });
    };

    List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
    buttonInfoList.Add(doubtfulButtonInfo);
    buttonInfoList.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));

    lm.dialogController.showSmallDialog(message, buttonInfoList, false);
  }

  private void handleGetFriendsError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
    LobbyManager lm = LobbyManager.instance;
    // Retry refetches the list; cancel returns to "mid social".
    lm.handleError(errorCode, code, errorMessage, getFriendList, changeToPreviousPage);
  }

  private void handleDeleteError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
    LobbyManager lm = LobbyManager.instance;
    // This one server code skips the error dialog and just refetches once the top dialog has
    // closed. Other errors go to handleError with no retry, and cancel hides the connection
    // dialog.
    if(ServerConnection.MatchErrorCode(60203, code)) {
      // NGUIの仕様上、Dialogが閉じる前に友だちリストを再取得するすとコライダーが押せなくなる
      // なのでいったんダイアログを閉じてから再取得
      lm.dialogController.hideTopDialogThen(getFriendList);
    }
    else {
      lm.handleError(errorCode, code, errorMessage, null, lm.dialogController.hideConnectionDialog);
    }
  }

  private enum ConnectionState {
    Connecting,
    OK,
  }
}

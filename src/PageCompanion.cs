/*
 * Controls the companion selection page. enter requests candidates and polls every frame until
 * connectionState leaves Connecting. On success it shows the title bar and slides the page in; on
 * cancel it returns to "sub missions". Candidates are the friends plus strangers wrapped as
 * CompanionData, sorted by the stored sort choice and shown in a wrap list. Clicking an enabled
 * entry offers select, which passes the player to "team confirm", along with detail info and
 * close. A disabled entry starts the gem cooldown reset on the "mid gem" page and refetches
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using Nomads;

// 助っ人選択画面のcontrller
public class PageCompanion : LobbyPage {
  public DCWrapContent wrapContent;

  /// <summary>
  /// Written by the network callbacks and polled by enter.
  /// </summary>
  private ConnectionState connectionState = ConnectionState.Connecting;
  private RelationshipData.CompanionCandidates companionData;
  private List<RelationshipData.CompanionData> companions;

  public override string getPageName() {
    return "companion";
  }

  public override bool canChangeToNews() {
    return true;
  }

  public override LobbyBottomFrame.TabNames tabName(){
    return LobbyBottomFrame.TabNames.Dungeon;
  }

  public override bool isTabEnabled() {
    return true;
  }

  public override bool isTabHidden() {
    return false;
  }

  public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
    connectionState = ConnectionState.Connecting;
    getCompanionCandidates();
    // Only didGetCompanionCandidates or the cancel path of the error handler end this loop; a
    // retry keeps it waiting.
    while(connectionState == ConnectionState.Connecting) {
      yield return null;
    }
    if(connectionState == ConnectionState.OK) {
      lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_select_companion"),
                      LobbyTitleBar.Size.Normal,
                      changeToPreviousPage);
                      
      yield return StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
    } else {
      changeToPreviousPage();
    }
  }

  public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
    companionData = null;
    if(companions != null) {
      companions.Clear();
    }
    wrapContent.clear();
    lm.hideTitleBar();
    yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640f, 0f)).waitTweener());
  }

  private void getCompanionCandidates() {
    LobbyManager lm = LobbyManager.instance;
    lm.dialogController.showConnecting();
    RelationshipPostman.instance.getCompanionCandidates(didGetCompanionCandidates, handleGetCompanionCandidatesError);
  }

  private void didGetCompanionCandidates(RelationshipData.CompanionCandidates data) {
    LobbyManager lm = LobbyManager.instance;
    companionData = data;
    // The list is built before the state becomes OK, so it is filled by the time enter slides the
    // page in.
    initWrap();	
    lm.dialogController.hideConnectionDialog();
    connectionState = ConnectionState.OK;
  }

  private void changeToPreviousPage() {
    LobbyManager lm = LobbyManager.instance;
    lm.changePage(lm.getPage("sub missions"));
  }

  /** get companion candidates に失敗 */
  private void handleGetCompanionCandidatesError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
    LobbyManager lm = LobbyManager.instance;    
    // Retry refetches, which shows the connecting indicator again; cancel sets Canceled so enter
    // returns to the previous page.
    lm.handleError(errorCode, code, errorMessage, () => {
      getCompanionCandidates();
    }, () => {
      lm.dialogController.hideConnectionDialog();
      connectionState = ConnectionState.Canceled;
    });
  }

  private void initWrap() {
    if(companions != null) {
      companions.Clear();
    }
    // Friends come first and strangers are appended, but sortCompanions sets the final order.
    companions = new List<RelationshipData.CompanionData>(companionData.friends);
    if(companionData != null) {
      for(int i = 0; i < companionData.strangers.Length; i++) {
        RelationshipData.CompanionData strangerData = new RelationshipData.CompanionData();
        // Strangers get fixed flags, and isStranger makes both the button and the dialog title use
        // the stranger form.
        strangerData.available = true;
        strangerData.favorite = false;
        strangerData.player = companionData.strangers[i];
        strangerData.isStranger = true;
        companions.Add(strangerData);
      }
    }
    // Assigns the sorted result to the companions field, so rowCount below reads the sorted list's
    // count.
    sortCompanions(companions);

    wrapContent.rowCount = companions.Count;
    wrapContent.onUpdateItem = onWrapItemUpdate;
    wrapContent.onClear = onClearWrap;
    wrapContent.Start();
  }

  private void onWrapItemUpdate(GameObject o, int index, int rowIndex) {
    if(rowIndex < 0 || rowIndex >= wrapContent.rowCount) {
      return;
    }
    CompanionButton button = o.GetComponent<CompanionButton>();
    button.applyData(companions[rowIndex], companions[rowIndex].isStranger);
    button.onClickButton = onClickItem;
  }

  private void onClearWrap(List<GameObject> children) {
    for(int i = 0; i < children.Count; i++) {
      children[i].GetComponent<CompanionButton>().clearData();
    }
  }

  private void onClickItem(LobbyMidButton button) {
    DCLocalization l10n = DCLocalization.instance;
    LobbyManager lm = LobbyManager.instance;
    CompanionButton b = (CompanionButton)button;

    NGUITools.PlaySound(lm.audioClipConfirm);
  
    // Enabled entries open the detail dialog; the rest go to the cooldown reset flow.
    if(b.isEnabled) {
      RelationshipData.CompanionData friendData = b.getData();
      string friendName;
      if(friendData.isStranger) {
        friendName = friendData.player.dialogTitleTextStranger();
      }
      else {
        friendName = friendData.player.dialogTitleText();
      }

      ButtonInfo selectButtonInfo = new ButtonInfo();
      selectButtonInfo.buttonText = l10n.Get("dialog_btn_select_companion");
      selectButtonInfo.callback = () => {
        lm.dialogController.hideTopDialogThen(() => {
          var param = new Dictionary<string, object>();
          // The next page receives the player under the key "companion".
          param.Add("companion", friendData.player);
          lm.changePage(lm.getPage("team confirm"), param);
        });
      };

      ButtonInfo detailInfoButtonInfo = new ButtonInfo();
      detailInfoButtonInfo.buttonText = l10n.Get("dialog_detail_info");
      // Posts a notification for the avatar; this dialog is not closed.
      detailInfoButtonInfo.callback = () => {
        var param = new Dictionary<string, object>();
        param.Add("chessmanData", b.getAvatarData());
        NotificationCenter.DefaultCenter().postNotification("show detail info", null, param);
      };

      List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
      buttonInfoList.Add(selectButtonInfo);
      buttonInfoList.Add(detailInfoButtonInfo);
      buttonInfoList.Add(lm.dialogController.okThenCloseButton("dialog_btn_close"));
      
      lm.dialogController.showLargeDialog(b.getAvatarData(), friendName, buttonInfoList);
    }
    else {
      string message = l10n.Get("dialog_msg_reset_cooldown_not_enough_gem");
      // The {gem} placeholder is filled with the reset cost from the server settings.
      message = message.Replace("{gem}", Authentication.instance.getServerSetting().gemCostResetCooldown.ToString());
      PageMidGem pageMidGem = (PageMidGem)lm.getPage("mid gem");
      pageMidGem.performClickFriendCooldownButton(message, () => {
        // Candidates are refetched afterwards so the list reflects the reset.
        getCompanionCandidates();
      });
    }
  }

  /** リストを選択したソートでソートする */
  private void sortCompanions(List<RelationshipData.CompanionData> list) {
    // Falls back to Friend when no sorting is stored.
    FilterData.CompanionSorting companionSort = FilterData.readSorting("sort companion", FilterData.CompanionSorting.Friend);
    companions = FilterData.sortCompanions(list, companionSort);
  }

  /** ソートボタン押下 */
  public void onClickSort() {
    LobbyManager lm = LobbyManager.instance;
    DCLocalization l10n = DCLocalization.instance;
    string[] names = FilterData.getCompanionSortingNames(l10n);
    int currentSorting = (int)FilterData.readSorting("sort companion", FilterData.CompanionSorting.Friend);

    ButtonInfo okButtonInfo = new ButtonInfo();
    okButtonInfo.buttonText = l10n.Get("dialog_btn_ok");
    okButtonInfo.callback = () => {
      // The active toggle's object name is parsed as the sort index. Only a changed value is
      // stored and rebuilds the list; the same value just closes the dialog.
      int index = int.Parse(UIToggle.GetActiveToggle((int)DCRadioGroup.Group.Sorting).name);
      if(index != currentSorting) {
        FilterData.writeSorting("sort companion", (FilterData.CompanionSorting)index);
        this.initWrap();
      }
      lm.dialogController.hideTopDialog();
    };

    List<ButtonInfo> buttonInfo = new List<ButtonInfo>();
    buttonInfo.Add(okButtonInfo);
    lm.dialogController.showLargeDialogWithRadioGroup(l10n.Get("dialog_title_sorting"), names, (int)currentSorting, buttonInfo);
  }

  private enum ConnectionState {
    Connecting,
    OK,
    Canceled,
  }
}

/*
 * Runs the gem store page on Android through Google Play billing. If billing is unsupported, enter
 * shows a message whose OK returns to the "mid gem" page, and it stops there. Otherwise it fills
 * the wrap list from the product list and subscribes seven purchase notifications, which leave
 * unsubscribes. A purchase passes through these handlers in order: the click starts the purchase,
 * success checks the payload and asks the server to validate, and the Valid or Invalid handler
 * records the verdict in isBillingValid and validateInfo. Either handler then consumes the item,
 * and the consume handlers read that shared state to pick the final dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using Nomads;

public class ImpAndroidGemStore : DCScriptBase, IGemStore {

  /// <summary>
  /// Row source for the wrap list; a row index, and in onClickItem a button's sibling index, index
  /// straight into this list.
  /// </summary>
  List<GoogleSkuInfo> _productList;
  PageGemStore _page;
  /// <summary>
  /// Set by the validation handlers and read only when consumption finishes, so the consume dialog
  /// reflects the server's verdict.
  /// </summary>
  private bool isBillingValid;
  private Dictionary<string, object> validateInfo;

  public void init(PageGemStore page) {
    _page = page;
  }

  void OnDestroy() {
    _page = null;
  }

  public IEnumerator enter(LobbyManager lm,
                           LobbyManager.ChangePageParam param) {
    DCLocalization l10n = DCLocalization.instance;

    // Returning here skips initWrap and every subscription, so no purchase handler is active on
    // this visit.
    if(DCIAPAndroid.isBillingSupport() == false) {
      List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
      ButtonInfo okThenLeaveButton = new ButtonInfo();
      okThenLeaveButton.buttonText = l10n.Get("dialog_btn_ok");

      // The dialog is hidden first, and the page change runs only once hiding finishes.
      okThenLeaveButton.callback = () => {
        lm.dialogController.hideConnectionDialogThen(gotoPreviousPage);
      };

      buttonInfoList.Add(okThenLeaveButton);

      lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_google_play_billing_not_support"), buttonInfoList);

      yield break;
    }

    // The list is built before any purchase notification can arrive, so onClickItem always finds
    // _productList set.
    initWrap();

    NotificationCenter nc = NotificationCenter.DefaultCenter();

    nc.onNotification("PurchaseSucceeded", null, onPurchaseSucceeded);
    nc.onNotification("PurchaseFailed", null, onPurchaseFailed);
    nc.onNotification("PurchaseValid", null, onValidBilling);
    nc.onNotification("PurchaseInvalid", null, onInvalidBilling);
    nc.onNotification("PurchaseNeedValidateAgain", null, onNeedValidateAgain);
    nc.onNotification("PurchaseConsumeSucceeded", null, onConsumeSucceeded);
    nc.onNotification("PurchaseConsumeFailed", null, onConsumeFailed);

    lm.showTitleBar(l10n.Get("lobby_ttl_gem_store"), LobbyTitleBar.Size.Normal,
    () => {
      lm.changePage(lm.getPage("mid gem"));
    });
    // Slides the page to the origin and waits for the tween before the page counts as entered.
    yield return _page.StartCoroutine(lm.tweenObjectPosition(_page.gameObject, Vector3.zero).waitTweener());
    yield return null;
  }

  public IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
    NotificationCenter nc = NotificationCenter.DefaultCenter();
    nc.offNotification("PurchaseSucceeded", null, onPurchaseSucceeded);
    nc.offNotification("PurchaseFailed", null, onPurchaseFailed);
    nc.offNotification("PurchaseValid", null, onValidBilling);
    nc.offNotification("PurchaseInvalid", null, onInvalidBilling);
    nc.offNotification("PurchaseNeedValidateAgain", null, onNeedValidateAgain);
    nc.offNotification("PurchaseConsumeSucceeded", null, onConsumeSucceeded);
    nc.offNotification("PurchaseConsumeFailed", null, onConsumeFailed);

    // Cleared so a later visit cannot show a server code left over from an earlier purchase.
    validateInfo = null;

    lm.hideTitleBar();
    yield return _page.StartCoroutine(lm.tweenObjectPosition(_page.gameObject, new Vector3(640, 0)).waitTweener());
    yield return null;
  }

  void gotoPreviousPage() {
    LobbyManager lm = LobbyManager.instance;
    lm.changePage(lm.getPage("mid gem"));
  }

  void initWrap() {
    _productList = DCIAPAndroid.getProductList();
    // Row count follows the product count; Start then builds the rows, calling onWrapItemUpdate
    // for each visible one.
    _page.wrapContent.rowCount = _productList.Count;
    _page.wrapContent.onUpdateItem = onWrapItemUpdate;
    _page.wrapContent.Start();
  }

  void onWrapItemUpdate(GameObject o, int index, int rowIndex) {
    // Rows outside the product list are left as they are.
    if(rowIndex < 0 || rowIndex >= _page.wrapContent.rowCount) {
      return ;
    }
    GoogleSkuInfo data = _productList[rowIndex];

    LobbyMenuButton menuButton = o.GetComponent<LobbyMenuButton>();
    string title = data.title;
    //googleから取得した値はアプリ名が付くので削除する
    int index1 = title.IndexOf("(");
    // For example, "100 Gems (Game)" becomes "100 Gems " with the trailing space kept; a title
    // with no "(" is used unchanged.
    if(index1 >= 0) {
      title = title.Substring(0, index1);
    }
    menuButton.mainLabel.text = title;
    menuButton.setComment(data.price);

    menuButton.onClickButton = onClickItem;
  }

  void onClickItem(LobbyMidButton button) {
    // The product is chosen by the button's position among its siblings, so that order must match
    // _productList.
    int index = button.transform.GetSiblingIndex();
    GoogleSkuInfo info = _productList[index];

    // The connecting indicator stays up until a purchase, validation or consume handler replaces
    // it with a message.
    LobbyManager.instance.dialogController.showConnecting();
    // The payload is passed in here so that onPurchaseSucceeded can compare it against the
    // receipt.
    GoogleIAB.purchaseProduct(info.productId, DCIAPAndroid.getPayload());

  }
  private bool onPurchaseSucceeded(string notification,
                                   System.Object sender, Dictionary<string, System.Object> info) {
    
    GooglePurchase purchase = info["purchase"] as GooglePurchase;

    // Stored before the payload check, so it is kept whichever branch follows.
    DCIAPAndroid.setLastPurchase(purchase);

    // On a mismatch the server is skipped: PurchaseInvalid is posted locally with code "0021", so
    // onInvalidBilling consumes the item and the consume dialog shows the invalid-receipt message
    // carrying that code.
    if(purchase.developerPayload != DCIAPAndroid.getPayload()) {
      //不正なレシートのためエラー

      isBillingValid = false;

      var param = new Dictionary<string, System.Object>();
      param.Add("errorCode", ServerConnection.ErrorCode.Unknown);
      param.Add("code", "0021");

      NotificationCenter.DefaultCenter().postNotification("PurchaseInvalid", null, param);

      return false;
    }

    // Stays false until the server answers with PurchaseValid, PurchaseInvalid or
    // PurchaseNeedValidateAgain.
    isBillingValid = false;
    StorePostman.instance.requestValidateGooglePlay(purchase);
    return false;
  }

  private bool onPurchaseFailed(string notification,
                                System.Object sender, Dictionary<string, System.Object> info) {
    // Every case shows one OK-and-close button. Cases 5 to 7 put a fixed client code into the
    // generic error text, while unlisted responses put in the raw number; for example, response 8
    // shows "8".
    int response = (int)info["response"];

    LobbyManager lm = LobbyManager.instance;

    DCLocalization l10n = DCLocalization.instance;
    List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
    ButtonInfo okButton = null;
    string message = null;
    switch(response) {
    case 1://ユーザーキャンセル
    case -1005://ユーザーキャンセル
      message = l10n.Get("dialog_msg_purchase_canceled");
      okButton = lm.dialogController.connectionOKThenCloseButton();
      buttonInfoList.Add(okButton);
      break;
    case 2://サービス未対応
      message = l10n.Get("dialog_msg_google_play_service_unavailable");
      okButton = lm.dialogController.connectionOKThenCloseButton();
      buttonInfoList.Add(okButton);
      break;
    case 3://課金未対応
      message = l10n.Get("dialog_msg_google_play_billing_not_support");
      okButton = lm.dialogController.connectionOKThenCloseButton();
      buttonInfoList.Add(okButton);
      break;
    case 4://アイテムが存在しない
      message = l10n.Get("dialog_msg_google_play_item_unavailable");
      okButton = lm.dialogController.connectionOKThenCloseButton();
      buttonInfoList.Add(okButton);
      break;
    case 5://原因不明エラー
      message = ClientErrorCode.replaceErrorCode(l10n.Get("dialog_msg_google_play_purchase_error"), "0021");
      okButton = lm.dialogController.connectionOKThenCloseButton();
      buttonInfoList.Add(okButton);
      break;
    case 6://ディベロッパーエラー
      message = ClientErrorCode.replaceErrorCode(l10n.Get("dialog_msg_google_play_purchase_error"), "0022");
      okButton = lm.dialogController.connectionOKThenCloseButton();
      buttonInfoList.Add(okButton);
      break;
    case 7://課金に失敗した
      message = ClientErrorCode.replaceErrorCode(l10n.Get("dialog_msg_google_play_purchase_error"), "0023");
      okButton = lm.dialogController.connectionOKThenCloseButton();
      buttonInfoList.Add(okButton);
      break;
    default:
      message = ClientErrorCode.replaceErrorCode(l10n.Get("dialog_msg_google_play_purchase_error"), response.ToString());
      okButton = lm.dialogController.connectionOKThenCloseButton();
      buttonInfoList.Add(okButton);
      break;
    }

    lm.dialogController.showConnectionMessage(message, buttonInfoList);
    return false;
  }

  private bool onValidBilling(string notification,
                              System.Object sender, Dictionary<string, System.Object> info) {

    // The gem count on the top frame is refreshed from player data before consuming.
    LobbyManager.instance.topFrame.updateGem(PlayerPostman.instance.playerData.gem);

    // Consumption follows in both the valid and the invalid case; the user sees the result only
    // when the consume notification arrives.
    isBillingValid = true;
    validateInfo = info;

    //消費
    DCIAPAndroid.consumeItem();

    return false;
  }

  private bool onInvalidBilling(string notification,
                                System.Object sender, Dictionary<string, System.Object> info) {

    isBillingValid = false;
    validateInfo = info;

    //消費
    DCIAPAndroid.consumeItem();

    return false;
  }

  private bool onNeedValidateAgain(string notification,
                                   System.Object sender, Dictionary<string, System.Object> info) {

    // The error code arrives boxed as an int and is unboxed before the enum cast.
    ServerConnection.ErrorCode code = (ServerConnection.ErrorCode)(int)info["errorCode"];
    string errorCode = info["code"] as string;
    string errorMessage = info["errorMessage"] as string;

    LobbyManager lm = LobbyManager.instance;

    // The retry action shows the connecting indicator again and repeats server validation; the
    // second action is null.
    lm.dialogController.showErrorMessage(code, errorCode, errorMessage,
    () => {
      //接続中表示
      lm.dialogController.showConnecting();
      StorePostman.instance.retryValidateGooglePlay();
    },
    null);

    return false;
  }

  private bool onConsumeSucceeded(string notification,
                                  System.Object sender, Dictionary<string, System.Object> info) {

    LobbyManager lm = LobbyManager.instance;
    DCLocalization l10n = DCLocalization.instance;

    List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();

    string message = null;

    string errorCode = null;
    // Holds the server's code when validation info carried one, and null otherwise.
    if(validateInfo != null && validateInfo.ContainsKey("code") == true) {
      errorCode = validateInfo["code"] as string;
    }

    if(isBillingValid == true) {

      message = l10n.Get("dialog_msg_valid_purchase_and_consume_ok");
      if(string.IsNullOrEmpty(errorCode) == false) {
        // Only this one server code replaces the success text with a message that names the code;
        // any other code keeps the plain success message.
        if(ServerConnection.MatchErrorCode(120204, errorCode) == true) {
          //使用済のレシートを保存しているだけ
          message = ClientErrorCode.replaceErrorCode(l10n.Get("dialog_msg_google_play_receipt_already_used"), errorCode);
        }
      }
      buttonInfoList.Add(lm.dialogController.connectionOKThenCloseButton());

      lm.dialogController.showConnectionMessage(message, buttonInfoList);
    }
    else {
      //無効なレシート
      message = ClientErrorCode.replaceErrorCode(l10n.Get("dialog_msg_google_play_validate_billing_failed"), errorCode);
      buttonInfoList.Add(lm.dialogController.connectionOKThenCloseButton());

      lm.dialogController.showConnectionMessage(message, buttonInfoList);
    }

    return false;
  }

  private bool onConsumeFailed(string notification,
                               System.Object sender, Dictionary<string, System.Object> info) {
    LobbyManager lm = LobbyManager.instance;
    DCLocalization l10n = DCLocalization.instance;

    string message = l10n.Get("dialog_msg_google_play_consume_failed");
    //エラーコードは失敗時のログを確認してください
    if(info != null && info.ContainsKey("error") == true) {
      // The raw error text is appended directly, with no separator.
      message = message + (info["error"] as string);
    }

    // Shown with a null button list.
    lm.dialogController.showConnectionMessage(message, null);

    return false;
  }
}

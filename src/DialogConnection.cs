/*
 * Drives the single connection dialog, which shows either a connecting indicator or a message with
 * a row of buttons, and appears and disappears through scale and alpha tweens. The controller
 * passes alreadyExist, so showWithAnimation can skip the entrance for a visible dialog or cancel a
 * hide in progress. showErrorMessage turns a server error code into text and buttons and then goes
 * through showMessage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogConnection : Dialog {
    
    public GameObject connectionDialog;
    public GameObject connecting;
    public UILabel    descLabel;
    public UITable    buttonsTable;
    public UIButton[] buttons;

    static EventDelegate.Callback bgp;

    private Vector3 farfarAway = new Vector3(10000, 10000);

    /// <summary>
    /// Shows only the connecting indicator; the label and buttons are hidden.
    /// </summary>
    public void showConnecting(bool alreadyExist) {
        NGUITools.SetActiveSelf(connectionDialog, true);
        NGUITools.SetActiveSelf(connecting, true);
        NGUITools.SetActiveSelf(descLabel.gameObject, false);
        NGUITools.SetActiveSelf(buttonsTable.gameObject, false);

        StartCoroutine(showWithAnimation(alreadyExist));
    }

    public void showMessage(bool alreadyExist, string descText, List<ButtonInfo> buttonInfoList) {
        NGUITools.SetActiveSelf(connectionDialog, true);
        NGUITools.SetActiveSelf(connecting, false);

        NGUITools.SetActiveSelf(descLabel.gameObject, true);
        descLabel.text = descText;

        // A null or empty list hides the button table entirely.
        if(buttonInfoList != null && buttonInfoList.Count > 0) {
            NGUITools.SetActiveSelf(buttonsTable.gameObject, true);
            setHorizontalButtons(buttonsTable, buttons, buttonInfoList);
        }
        else {
            NGUITools.SetActiveSelf(buttonsTable.gameObject, false);
        }

        StartCoroutine(showWithAnimation(alreadyExist));
    }

    /// <summary>
    /// Retry and cancel buttons exist only for non-null callbacks. Connection and token errors
    /// offer retry, then cancel. An update-required error ignores both, shows a single store button
    /// and uses errorMessage as the new version. Any other code offers cancel only.
    /// </summary>
    public void showErrorMessage(bool alreadyExist, ServerConnection.ErrorCode errorCode, string code, string errorMessage, EventDelegate.Callback onRetry, EventDelegate.Callback onCancel) {
        DCLocalization loc = DCLocalization.instance;

        string descText;
        var buttonInfoList = new List<ButtonInfo>();

        ButtonInfo retryButton = null;
        if(onRetry != null) {
            retryButton = new ButtonInfo();
            retryButton.buttonText = loc.Get("dialog_btn_retry");
            retryButton.callback   = onRetry;
        }

        ButtonInfo cancelButton = null;
        if(onCancel != null) {
            cancelButton = new ButtonInfo();
            cancelButton.buttonText = loc.Get("dialog_btn_cancel");
            cancelButton.callback   = onCancel;
        }

        switch(errorCode) {
        case ServerConnection.ErrorCode.ConnectionError:
        case ServerConnection.ErrorCode.TokenExpired:
            descText = ClientErrorCode.replaceErrorCode(loc.Get("dialog_msg_cannot_connect_server"), code);

            if(retryButton != null) buttonInfoList.Add(retryButton);
            if(cancelButton != null) buttonInfoList.Add(cancelButton);
            break;
        case ServerConnection.ErrorCode.NeedUpdateClient:
            descText = getUpdateAppDesc(errorMessage);
            buttonInfoList = getUpdateAppButtons();

            retryButton = null;
            cancelButton = null;
            break;
        default:
            descText = ClientErrorCode.replaceErrorCode(loc.Get("dialog_msg_connect_error"), code);

            if(cancelButton != null) buttonInfoList.Add(cancelButton);
            break;
        }

        showMessage(alreadyExist, descText, buttonInfoList);
    }

    /// <summary>
    /// If the inner dialog is already inactive, the callback runs at once. Otherwise it runs after
    /// the 0.3-second shrink, once the dialog is deactivated and its scale reset to one for the
    /// next show.
    /// </summary>
    public void hide(EventDelegate.Callback callback) {
        if(!NGUITools.GetActive(connectionDialog)) {
            if(callback != null) callback();
            return;
        }

        TweenAlpha.Begin(gameObject, 0.2f, 0);
        var scale = TweenScale.Begin(connectionDialog, 0.3f, Vector3.zero);
        EventDelegate.Add(scale.onFinished, delegate {
                NGUITools.SetActiveSelf(connectionDialog, false);
                connectionDialog.transform.localScale = Vector3.one;
                if(callback != null) {
                    callback();
                }
            }, true);
    }

    /// <summary>
    /// Fills the {new_version} placeholder of the localized text with the given string.
    /// </summary>
    private string getUpdateAppDesc(string newVersion) {
        DCLocalization loc = DCLocalization.instance;

        string desc = null;
        desc = loc.Get("dialog_msg_need_update_client");
        desc = desc.Replace("{new_version}", newVersion);

        return desc;
    }

    private List<ButtonInfo> getUpdateAppButtons() {
        DCLocalization loc = DCLocalization.instance;

        var buttonInfoList = new List<ButtonInfo>();

        ButtonInfo updateApp    = new ButtonInfo();
        updateApp.buttonText = loc.Get("dialog_btn_goto_appstore");
        // Opens a fixed store page through Application.OpenURL.
        updateApp.callback   = delegate {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
        };
        buttonInfoList.Add(updateApp);

        return buttonInfoList;
    }

    /// <summary>
    /// If the dialog is already shown while a hide tween is running (enabled, with target zero),
    /// that tween's onFinished handlers are cleared. The pending deactivation and callback then
    /// never run, and the entrance replays. If it is already shown and not hiding, only the content
    /// changes, with no animation.
    /// </summary>
    private IEnumerator showWithAnimation(bool alreadyExist) {
        if(alreadyExist) {
            TweenScale t = connectionDialog.GetComponent<TweenScale>();

            if(t != null && t.enabled && t.to == Vector3.zero) {
                t.onFinished.Clear();
            }
            else yield break;
        }

        // Alpha 0 and the off-screen position keep the dialog hidden for two frames before it
        // moves to the origin and grows from zero scale.
        gameObject.GetComponent<UIPanel>().alpha = 0;
        connectionDialog.transform.localPosition = farfarAway;
        connectionDialog.transform.localScale = Vector3.one;

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        connectionDialog.transform.localPosition = Vector3.zero;
        var scale = TweenScale.Begin(connectionDialog, 0.3f, Vector3.one);
        scale.from = Vector3.zero;
        TweenAlpha.Begin(gameObject, 0.2f, 1);
    }
}

/*
 * Runs a pool of dialog proxies and one connection dialog over a shared mask panel, deciding their
 * draw depths and their show and hide animations. Each public show method gets a proxy from
 * getNextProxyReady, which may start hiding the current top dialog. It then has the proxy build
 * its layout and starts the showDialog coroutine, returning the dialog before it has appeared. The
 * controller's own panel carries the mask sprite and collider, and its depth is moved so it sits
 * just below the newest dialog. closeDialog and closeConnectionDialog deactivate the controller
 * object only once neither a proxy nor the connection dialog is left active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DCDialogController : DCBase {

    public UIPanel             panel;
    public UISprite            mask;
    public UIWidget            maskCollider;
    public List<DialogProxy>   dialogs;
    public DialogConnection    connectionDialog;

    private ButtonInfo _connectionOKButton;
    private ButtonInfo _okButton;

    /// <summary>
    /// Depth of the mask panel captured in Awake; it is restored whenever the last dialog closes,
    /// so the next show starts from the same depth.
    /// </summary>
    private int baseDepth;
    /// <summary>
    /// The scale tween lasts animateDuration and the fade lasts alphaDuration. Cleanup hangs off
    /// the scale tween's onFinished, so the fade is already complete by then. animateDuration is
    /// also the delay before a replacement dialog appears.
    /// </summary>
    private float animateDuration    = 0.3f;
    private float alphaDuration      = 0.2f;
    /// <summary>
    /// Off-screen position where a freshly reserved proxy is parked until showDialog moves it to
    /// the origin.
    /// </summary>
    private Vector3 farfarAway       = new Vector3(10000, 10000);

    /// <summary>
    /// Write-only toggles for the mask sprite and its collider object; the hide paths switch both
    /// on before animating.
    /// </summary>
    public bool hasMask {
        set { NGUITools.SetActiveSelf(mask.gameObject, value); }
    }

    public bool hasCollider {
        set { NGUITools.SetActiveSelf(maskCollider.gameObject, value); }
    }

    public void showConnecting() {
        connectionDialog.showConnecting(getConnectionDialogReady());
    }

    public void showConnectionMessage(string descText, List<ButtonInfo> buttonInfoList) {
        connectionDialog.showMessage(getConnectionDialogReady(), descText, buttonInfoList);
    }

    public void showErrorMessage(ServerConnection.ErrorCode errorCode, string code, string errorMessage, EventDelegate.Callback onRetry, EventDelegate.Callback onCancel) {
        connectionDialog.showErrorMessage(getConnectionDialogReady(), errorCode, code, errorMessage, onRetry, onCancel);
    }

    public void hideConnectionDialog() {
        hideConnectionDialogThen(null);
    }

    /// <summary>
    /// Switches the mask and collider back on, then lets the connection dialog animate out. The
    /// depth reset in closeConnectionDialog runs only after that animation, followed by the
    /// caller's callback.
    /// </summary>
    public void hideConnectionDialogThen(EventDelegate.Callback callback) {
        hasMask = true;
        hasCollider = true;

        connectionDialog.hide(delegate {
                closeConnectionDialog();
                if(callback != null) {
                    callback();
                }
            });
    }

    /// <summary>
    /// Activates the connection dialog and returns whether it was already active, which
    /// DialogConnection uses to decide whether to replay its entrance. If a proxy is showing and
    /// the connection dialog is new, the top proxy's base moves to the mask's depth and the mask
    /// takes that proxy's final depth. For example, mask 10 and proxy final 13 give proxy base 10
    /// and mask 13. With nothing showing, the mask keeps its depth.
    /// </summary>
    private bool getConnectionDialogReady() {
        bool alreadyExist = NGUITools.GetActive(connectionDialog.gameObject);

        var proxy = findMostTopDialogProxy();

        if(proxy == null) {
            NGUITools.SetActiveSelf(gameObject, true);
            NGUITools.SetActiveSelf(connectionDialog.gameObject, true);

        }
        else if(!alreadyExist) {
            int final = proxy.finalDepth();

            proxy.setBaseDepth(panel.depth);
            setDepth(panel, final);

            NGUITools.SetActiveSelf(connectionDialog.gameObject, true);

        }

        return alreadyExist;
    }

    /// <summary>
    /// Reverses getConnectionDialogReady. With no proxy left, the mask returns to baseDepth and the
    /// controller is hidden. Otherwise the mask sits one below the top proxy's start depth, so
    /// start 10 puts it at 9.
    /// </summary>
    private void closeConnectionDialog() {
        var proxy = findMostTopDialogProxy();

        NGUITools.SetActiveSelf(connectionDialog.gameObject, false);

        if(proxy == null) {
            setDepth(panel, baseDepth);
            NGUITools.SetActiveSelf(gameObject, false);
        }
        else {
            setDepth(panel, proxy.startDepth() - 1);
        }
    }

    /// <summary>
    /// True while the controller object is active, which the close methods keep so for as long as a
    /// proxy or the connection dialog is showing.
    /// </summary>
    public bool isShowingAnyDialog() {
        return NGUITools.GetActive(gameObject);
    }

    /// <summary>
    /// Returns null when no proxy is active.
    /// </summary>
    public Dialog getMostTopDialog() {
        var proxy = findMostTopDialogProxy();
        if(proxy == null) return null;

        return proxy.getCurrentDialog();
    }

    public void hideTopDialog() {
        hideTopDialogThen(null);
    }

    /// <summary>
    /// With no dialog showing, the callback runs immediately and synchronously instead of after an
    /// animation.
    /// </summary>
    public void hideTopDialogThen(EventDelegate.Callback callback) {
        var proxy = findMostTopDialogProxy();

        if(proxy != null) {
            hideDialog(proxy, callback);
        }
        else if(callback != null) { 
            callback();
        }
    }

    /// <summary>
    /// Returns one cached ButtonInfo whose callback hides the connection dialog. Each call rewrites
    /// its text, so every earlier holder of the returned object sees the latest label. A null key
    /// falls back to the generic OK text.
    /// </summary>
    public ButtonInfo connectionOKThenCloseButton(string l10nKey = null) {
        if(_connectionOKButton == null) {
            _connectionOKButton = new ButtonInfo();
            _connectionOKButton.callback = new EventDelegate.Callback(hideConnectionDialog);
        }

        if(l10nKey == null) l10nKey = "dialog_btn_ok";
        _connectionOKButton.buttonText = DCLocalization.instance.Get(l10nKey);

        return _connectionOKButton;
    }

    /// <summary>
    /// Same caching as connectionOKThenCloseButton, but this button hides whichever dialog is on
    /// top at the moment it is pressed.
    /// </summary>
    public ButtonInfo okThenCloseButton(string l10nKey = null) {
        if(_okButton == null) {
            _okButton = new ButtonInfo();
            _okButton.callback = new EventDelegate.Callback(hideTopDialog);
        }

        if(l10nKey == null) l10nKey = "dialog_btn_ok";
        _okButton.buttonText = DCLocalization.instance.Get(l10nKey);

        return _okButton;
    }

    /// <summary>
    /// Every show method follows this pattern: reserve a proxy (closing the current top dialog
    /// first when closePrevious is true), build the layout on it, then animate it in after delay.
    /// The returned dialog already has its layout but is still invisible and off-screen.
    /// </summary>
    public DialogLarge showEulaMenu() {
        float delay = 0;
        var proxy = getNextProxyReady(true, out delay);
        var dialog = proxy.eulaMenuLayout();

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    public DialogLarge showTransferMenu(List<ButtonInfo> buttonInfoList) {
        float delay = 0;
        var proxy = getNextProxyReady(true, out delay);
        var dialog = proxy.transferLayout(buttonInfoList);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    public DialogLarge showBattleMenu(string missionName) {
        float delay = 0;
        // Passes false, so any open dialog stays visible underneath the battle menu instead of
        // being hidden.
        var proxy = getNextProxyReady(false, out delay);
        var dialog = proxy.battleMenuLayout(missionName);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    public DialogLarge showBattleRedrawDialog(List<ChessmanData> hands, string titleText, string descText, List<ButtonInfo> buttonInfoList, bool showViewBattleButton) {
        float delay = 0;
        var proxy = getNextProxyReady(true, out delay);
        var dialog = proxy.battleRedrawLayout(hands, titleText, descText, buttonInfoList, showViewBattleButton);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    /// <summary>
    /// With closePrevious false the new dialog is stacked over the current one, and getNextProxy
    /// moves the mask between them.
    /// </summary>
    public DialogLarge showLargeDialog(ChessmanData chessmanData, string titleText, string descText, List<ButtonInfo> buttonInfoList, bool closePrevious = true) {
        float delay = 0;
        var proxy = getNextProxyReady(closePrevious, out delay);
        var dialog = proxy.portraitDescriptionLayout(chessmanData, titleText, descText, buttonInfoList);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    /// <summary>
    /// Overload without descText; it uses the vertical menu layout instead of the description
    /// layout.
    /// </summary>
    public DialogLarge showLargeDialog(ChessmanData chessmanData, string titleText, List<ButtonInfo> buttonInfoList, bool closePrevious = true) {
        float delay = 0;
        var proxy = getNextProxyReady(closePrevious, out delay);
        var dialog = proxy.portraitVerticalMenuLayout(chessmanData, titleText, buttonInfoList);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    public DialogLarge showLargeDialogWithChessmanList(List<ChessmanData> chessmanDataList, string descText, List<ButtonInfo> buttonInfoList, bool closePrevious = true) {
        float delay = 0;
        var proxy = getNextProxyReady(closePrevious, out delay);
        var dialog = proxy.chesspiecsLayout(chessmanDataList, descText, buttonInfoList);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    public DialogLarge showLargeDialogSpecialSmelt(ChessmanData chessmanData, string titleText, List<ChessmanData> materialDataList, List<string> materialStates, string descText, List<ButtonInfo> buttonInfoList) {
        float delay = 0;
        var proxy = getNextProxyReady(true, out delay);
        var dialog = proxy.specialSmeltLayout(chessmanData, titleText, materialDataList, materialStates, descText, buttonInfoList);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    public DialogLarge showLargeDialogWithChest(List<string> chessIdList, List<ButtonInfo> buttonInfoList) {
        float delay = 0;
        var proxy = getNextProxyReady(true, out delay);
        var dialog = proxy.chestLayout(chessIdList, buttonInfoList);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    public DialogLarge showLargeDialogWithRadioGroup(string titleText, string[] radioNames, int selectedIndex, List<ButtonInfo> buttonInfoList, bool closePrevious = true) {
        float delay = 0;
        var proxy = getNextProxyReady(closePrevious, out delay);
        var dialog = proxy.radoiGroupLayout(titleText, radioNames, selectedIndex, buttonInfoList);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    public DialogLarge showSystemPrefDialog(List<ButtonInfo> buttonInfoList) {
        float delay = 0;
        var proxy = getNextProxyReady(true, out delay);
        var dialog = proxy.systemPrefLayout(buttonInfoList);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    public DialogMedium showMediumDialog(string titleText, string descText, List<ButtonInfo> buttonInfoList, bool closePrevious = true) {
        float delay = 0;
        var proxy = getNextProxyReady(closePrevious, out delay);
        var dialog = proxy.mediumLayout(titleText, descText, buttonInfoList);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    /// <summary>
    /// Overload that adds a checkbox label and its initial state.
    /// </summary>
    public DialogMedium showMediumDialog(string titleText, string descText, string checkboxText, bool checkboxState, List<ButtonInfo> buttonInfoList, bool closePrevious = true) {
        float delay = 0;
        var proxy = getNextProxyReady(closePrevious, out delay);
        var dialog = proxy.mediumLayout(titleText, descText, checkboxText, checkboxState, buttonInfoList);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    public DialogMedium showLoginKeyDialog(List<ButtonInfo> buttonInfoList, int submitButtonIndex) {
        float delay = 0;
        var proxy = getNextProxyReady(true, out delay);
        var dialog = proxy.loginKeyLayout(buttonInfoList, submitButtonIndex);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    public DialogMedium showGiftCodeDialog(List<ButtonInfo> buttonInfoList, int submitButtonIndex) {
        float delay = 0;
        var proxy = getNextProxyReady(true, out delay);
        var dialog = proxy.giftCodeLayout(buttonInfoList, submitButtonIndex);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    public DialogMedium showUserNameDialog(List<ButtonInfo> buttonInfoList, int submitButtonIndex) {
        float delay = 0;
        var proxy = getNextProxyReady(true, out delay);
        var dialog = proxy.userNameLayout(buttonInfoList, submitButtonIndex);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    public DialogMedium showRenameDialog(List<ButtonInfo> buttonInfoList, int submitButtonIndex) {
        float delay = 0;
        var proxy = getNextProxyReady(true, out delay);
        var dialog = proxy.renameLayout(buttonInfoList, submitButtonIndex);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    public DialogMedium showInviteFriendDialog(string playerId, List<ButtonInfo> buttonInfoList, int submitButtonIndex = 0) {
        float delay = 0;
        var proxy = getNextProxyReady(true, out delay);
        var dialog = proxy.inviteFriendLayout(playerId, buttonInfoList, submitButtonIndex);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    public DialogSmall showSmallDialog(string descText, List<ButtonInfo> buttonInfoList, bool closePrevious = true) {
        float delay = 0;
        var proxy = getNextProxyReady(closePrevious, out delay);
        var dialog = proxy.smallLayout(descText, buttonInfoList);

        StartCoroutine(showDialog(proxy, dialog, delay));
        return dialog;
    }

    /// <summary>
    /// Resets the dialog's position and scale, then waits for delay and two frames. After that it
    /// moves the proxy from farfarAway to the origin, grows the dialog from zero scale and fades
    /// the proxy in.
    /// </summary>
    private IEnumerator showDialog(DialogProxy proxy, Dialog dialog, float delay) {
        dialog.transform.localPosition = Vector3.zero;
        dialog.transform.localScale    = Vector3.one;
        // Keeps the already active proxy invisible while it waits.
        proxy.panel.alpha = 0;

        // delay equals animateDuration when getNextProxyReady started hiding another dialog, so
        // the new one appears only after that dialog has shrunk away.
        if(delay > 0)
            yield return new WaitForSeconds(delay);

        // Two frames pass while the proxy is still parked at farfarAway with alpha 0, before it is
        // moved into view.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        proxy.transform.localPosition = Vector3.zero;
        var scale = TweenScale.Begin(dialog.gameObject, animateDuration, Vector3.one);
        // Setting from after Begin makes the tween grow from nothing rather than from the current
        // scale of one.
        scale.from = Vector3.zero;
        TweenAlpha.Begin(proxy.gameObject, alphaDuration, 1);
    }

    /// <summary>
    /// Switches mask and collider on, then shrinks the dialog to zero and fades its proxy out. The
    /// scale tween's completion closes the proxy and then invokes callback.
    /// </summary>
    private void hideDialog(DialogProxy proxy, EventDelegate.Callback callback) {
        hasMask = true;
        hasCollider = true;

        var dialog = proxy.getCurrentDialog();

        var scale = TweenScale.Begin(dialog.gameObject, animateDuration, Vector3.zero);
        TweenAlpha.Begin(proxy.gameObject, alphaDuration, 0);

        // The final true registers the handler as one-shot, so it does not fire again on a later
        // use of the same tween component.
        EventDelegate.Add(scale.onFinished, delegate {
                closeDialog(proxy, dialog);
                if(callback != null) {
                    callback();
                }
            }, true);
    }

    /// <summary>
    /// Restores alpha and scale so the pooled proxy can be reused, deactivates it, then repositions
    /// the mask. If no proxy remains, the mask goes back to baseDepth and the controller is hidden
    /// unless the connection dialog is still up. If the mask is above the new top proxy, that proxy
    /// is shifted up to end at the mask's depth and the mask takes its start. For example, mask 13
    /// and a proxy spanning 10 to 12 give setBaseDepth(11) and mask 10.
    /// </summary>
    private void closeDialog(DialogProxy proxy, Dialog dialog) {
        proxy.panel.alpha = 1;
        dialog.transform.localScale = Vector3.one;

        NGUITools.SetActiveSelf(proxy.gameObject, false);

        var find = findMostTopDialogProxy();

        if(find == null) {
            setDepth(panel, baseDepth);
            if(!NGUITools.GetActive(connectionDialog.gameObject)) {
                NGUITools.SetActiveSelf(gameObject, false);
            }
        }
        else if(panel.depth > find.finalDepth()) {
            int depth = find.startDepth();
            find.setBaseDepth(panel.depth - (find.finalDepth() - find.startDepth()));
            setDepth(panel, depth);
        }
    }

    /// <summary>
    /// When closePrevious is set and a dialog is showing, the next proxy is reserved before the top
    /// one starts hiding. The hiding proxy is still active, so it cannot be picked again. delay
    /// becomes animateDuration so the new dialog waits for the hide. Otherwise nothing is hidden
    /// and delay is zero.
    /// </summary>
    private DialogProxy getNextProxyReady(bool closePrevious, out float delay) {
        var proxy = findMostTopDialogProxy();
        DialogProxy next = null;

        if(closePrevious && proxy != null) {
            next = getNextProxy(true);
            hideDialog(proxy, null);

            delay = animateDuration;
            return next;
        }

        next = getNextProxy(false);

        delay = 0;
        return next;
    }

    /// <summary>
    /// Activates the controller, reuses the last inactive proxy in list order, or clones dialogs[0]
    /// when all are busy, so the list needs at least one entry. It then assigns the proxy's depth
    /// and parks it at farfarAway.
    /// </summary>
    private DialogProxy getNextProxy(bool keepMaskDepth) {
        NGUITools.SetActiveSelf(gameObject, true);

        DialogProxy proxy = null;

        for(int index = 0; index < dialogs.Count; ++index) {
            if(!NGUITools.GetActive(dialogs[index].gameObject)) {
                proxy = dialogs[index];
            }
        }

        if(proxy == null) {
            // The clone is added to dialogs so later calls find it in the pool.
            GameObject obj = Instantiate(dialogs[0].gameObject) as GameObject;
            obj.transform.parent = this.transform;
            obj.transform.localScale = Vector3.one;
            proxy = obj.GetComponent<DialogProxy>();
            dialogs.Add(proxy);
        }

        NGUITools.SetActiveSelf(proxy.gameObject, true);

        // When the previous dialog is being closed, the new proxy simply starts one above the
        // mask.
        if(keepMaskDepth) {
            proxy.setBaseDepth(panel.depth + 1);
        }
        else {
            // Otherwise the mask is moved between the highest other active proxy and the new one.
            // Mask 10 with a proxy ending at 13 gives that proxy base 10, mask 13 and the new
            // proxy base 14. With no active proxy above the mask, the new proxy starts at mask
            // depth plus one.
            int depth = panel.depth;
            DialogProxy maskProxy = null;
            for(int index = 0; index < dialogs.Count; index++) {
                if(dialogs[index] == proxy) continue;

                if(NGUITools.GetActive(dialogs[index].gameObject) && dialogs[index].finalDepth() > depth) {
                    depth = dialogs[index].finalDepth();
                    maskProxy = dialogs[index];
                }
            }
            if(maskProxy == null) {
                proxy.setBaseDepth(depth + 1);
            }
            else {
                int final = maskProxy.finalDepth();
                maskProxy.setBaseDepth(panel.depth);
                setDepth(panel, final);
                proxy.setBaseDepth(depth + 1);
            }
        }

        proxy.transform.localPosition = farfarAway;
        return proxy;
    }

    /// <summary>
    /// Returns the active proxy with the largest finalDepth, or null if none is active. On equal
    /// depths the earlier list entry wins because the comparison is strict.
    /// </summary>
    private DialogProxy findMostTopDialogProxy() {
        DialogProxy find = null;
        int findDepth = -1;

        for(int index = 0; index < dialogs.Count; ++index) {
            if(NGUITools.GetActive(dialogs[index].gameObject) && dialogs[index].finalDepth() > findDepth) {
                findDepth = dialogs[index].finalDepth();
                find = dialogs[index];
            }
        }
        
        return find;
    }

    /// <summary>
    /// Keeps sortingOrder equal to depth so both orderings always move together.
    /// </summary>
    private void setDepth(UIPanel panel, int depth) {
        panel.depth = depth;
        panel.sortingOrder = depth;
    }

    private void Awake() {
        baseDepth = panel.depth;
    }
}

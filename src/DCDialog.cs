/*
 * Runs one reusable modal dialog built from NGUI widgets. Each show method reactivates the same
 * border, backgrounds, labels, buttons and mask, resizes them and fills them. The size-named entry
 * points pass fixed width and height pairs into showDialog or showDialogWithInnerMessage, which
 * choose a zero-, one- or two-button row, size the frame through makePerfect, and fill or hide the
 * scrolling inner text panel. folder holds the regular layout and verticalMenuFolder holds the
 * vertical menu; getCurrentFolder returns whichever is active for the open and close tweens. Every
 * show method first calls cancelPendingClose, so a close that is still fading cannot hide the new
 * dialog.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class DCDialog : DCBase
{
    /// <summary>
    /// Dialog sizes in pixels, passed to makePerfect as width and height pairs. LongHeight is
    /// paired with MediumWidth for the avatar, chessman list and vertical menu layouts.
    /// </summary>
    protected const int MiniWidth = 350;
    protected const int MiniHeight = 200;
    protected const int SmallWidth = 400;
    protected const int SmallHeight = 300;
    protected const int MediumWidth = 500;
    protected const int MediumHeight = 450;
    protected const int LongHeight = 550;
    protected const int LargeWidth = 540;
    protected const int LargeHeight = 760;
    protected const int MaxWidth = 580;
    /// <summary>
    /// Insets taken from the border size: the backgrounds are 40 smaller than the border, the
    /// labels are 60 narrower, and background3 is 20 narrower than the background. BorderTextOffset
    /// is also the bottom space kept for the button row.
    /// </summary>
    protected const int BorderBackgroundOffset = 40;
    protected const int BorderTextOffset = 60;
    protected const int Background3Offset = 20;
    /// <summary>
    /// Used only by the vertical menu with an avatar: it is the width kept for the avatar column
    /// and the smallest height reserved above the buttons.
    /// </summary>
    protected const int ButtonMinWidth = 128;
    public UISprite mask;
    public GameObject folder;
    public UIGrid objectGrid;
    public UISprite background;
    public UISprite background2;
    public UISprite border;
    public UISprite cornerBottomRight;
    public UISprite cornerBottomLeft;
    public UISprite cornerTopRight;
    public UISprite cornerTopLeft;
    public UILabel titleLabel;
    public UILabel descriptionLabel;
    /// <summary>
    /// Addressed by index as 0 left, 1 centre or single, 2 right. oneButton, twoButton and
    /// threeButton each read all three indexes, so the array needs at least three elements.
    /// </summary>
    public UIButton[] buttons;

    /// <summary>
    /// Parts of the scrolling inner text panel. They are shown only when setInnerPanelHeight
    /// receives non-empty text.
    /// </summary>
    public UISprite background3;
    public UITextList textList;
    public GameObject panelContainer;
    public UILabel innerDescriptionLabel;

    /// <summary>
    /// Widgets of the vertical menu layout under verticalMenuFolder. Only showVerticalMenu and its
    /// helpers lay them out.
    /// </summary>
    public GameObject verticalMenuFolder;
    public UISprite verticalBorder;
    public UIButton[] verticalButtons;
    public UILabel verticalTitle;
    public DisplayChessman verticalAvatar;
    public UISprite verticalInnerBackground;

    /// <summary>
    /// Handle of the running closeDialogAnimation, kept so cancelPendingClose can stop it. It is
    /// not set back to null when the coroutine ends on its own.
    /// </summary>
    private Coroutine closeRoutine;

    public bool isOpen()
    {
        // The dialog counts as open while its own GameObject is active. During a close fade this
        // stays true until the coroutine deactivates the object.
        return NGUITools.GetActive(gameObject);
    }

    public void closeDialog()
    {
        // The mask's tap handler is removed before the fade starts, so tapping the background
        // again during the 0.2 second close cannot run it a second time.
        _clearButtonEvent(mask.GetComponent<UIButton>());

        closeRoutine = StartCoroutine(closeDialogAnimation());
    }


    /// <summary>
    /// Reaches the same end state as closeDialogAnimation at once: the mask and all button handlers
    /// are cleared, and the dialog and both content roots are deactivated without tweening.
    /// </summary>
    public void closeDialogWithoutAnimation()
    {
        _clearButtonEvent(mask.GetComponent<UIButton>());
        clearButtonHandler();

        NGUITools.SetActiveSelf(gameObject, false);
        NGUITools.SetActiveSelf(folder, false);
        NGUITools.SetActiveSelf(verticalMenuFolder, false);
    }

    public void showUpdateClientDialog(string newVersion)
    {
        var localization = DCLocalization.instance;
        // Both button texts are null, so showDialog takes its noButton path. With a null
        // background handler, this dialog shows only the localized message.
        string primeBtnText = null;
        string secondBtnText = null;
        EventDelegate.Callback secondHandler = null;
        string description = localization.Get("dialog_msg_need_update_client");
        // Replaces every "{new_version}" placeholder in the localized text with the given string.
        description = description.Replace("{new_version}", newVersion);
        showSmallDialog(description,
                        primeBtnText, null, secondBtnText, secondHandler, null, true);
    }

    public void showMiniDialog(string message, bool withAnimation = false, bool hasMask = true) {
        // No title, no buttons and no background handler. Unlike the other sizes, it is not
        // animated unless asked.
        showDialog(MiniWidth, MiniHeight, null, message, null, null, null, null, null, withAnimation, hasMask);
    }

    public void showSmallDialog(string message, 
                                string primeBtnText, EventDelegate.Callback primeBtnHandler, 
                                string secondBtnText, EventDelegate.Callback secondBtnHandler,
                                EventDelegate.Callback backgroundHandler = null, bool withAnimation = true, bool hasMask = true) {
        showDialog(SmallWidth, SmallHeight, null, message, primeBtnText, primeBtnHandler,
                   secondBtnText, secondBtnHandler, backgroundHandler, withAnimation, hasMask);
    }

    public void showMediumDialog(string title, string message, 
                                 string primeBtnText, EventDelegate.Callback primeBtnHandler,
                                 string secondBtnText, EventDelegate.Callback secondBtnHandler, 
                                 EventDelegate.Callback backgroundHandler, bool withAnimation, bool hasMask = true) {
        showDialog(MediumWidth, MediumHeight, title, message, primeBtnText, primeBtnHandler,
                   secondBtnText, secondBtnHandler, backgroundHandler, withAnimation, hasMask);
    }

    public void showMediumInnerDialog(string title, string message, 
                                      string primeBtnText, EventDelegate.Callback primeBtnHandler,
                                      string secondBtnText, EventDelegate.Callback secondBtnHandler, 
                                      EventDelegate.Callback backgroundHandler, bool withAnimation, bool hasMask = true) {
        // Same frame as showMediumDialog, but the message goes into the scrolling inner panel
        // instead of descriptionLabel.
        showDialogWithInnerMessage(MediumWidth, MediumHeight, title, message, primeBtnText, primeBtnHandler,
                   secondBtnText, secondBtnHandler, backgroundHandler, withAnimation, hasMask);
    }

    public void showLargeDialog(string title, string message, 
                                string primeBtnText, EventDelegate.Callback primeBtnHandler,
                                string secondBtnText, EventDelegate.Callback secondBtnHandler,
                                EventDelegate.Callback backgroundHandler, bool withAnimation, bool hasMask = true) {
        showDialog(LargeWidth, LargeHeight, title, message, primeBtnText, primeBtnHandler,
                   secondBtnText, secondBtnHandler, backgroundHandler, withAnimation, hasMask);
    }

    /// <summary>
    /// Lays out the regular folder with the message in descriptionLabel. The button row is chosen
    /// from the texts: an empty prime text gives no buttons even if a second text is set, an empty
    /// second text gives one centred button, and otherwise there are two buttons.
    /// </summary>
    protected void showDialog(int width, int height, 
                              string title, string message,
                              string primeBtnText, EventDelegate.Callback primeBtnHandler, 
                              string secondBtnText, EventDelegate.Callback secondBtnHandler,
                              EventDelegate.Callback backgroundHandler = null, bool withAnimation = true, bool hasMask = true) {
        cancelPendingClose();
        NGUITools.SetActiveSelf(gameObject, true);
        NGUITools.SetActiveSelf(folder, true);
        NGUITools.SetActiveSelf(verticalMenuFolder, false);

        titleLabel.text = title;
        descriptionLabel.text = message;

        if (String.IsNullOrEmpty(title)) {
            // move textLabel to center
            getAnchor(descriptionLabel.gameObject).pixelOffset = new Vector2(0, 25);
        }else {
            // The anchor stays on the label between calls, so its offset is reset whenever a title
            // is present. Otherwise the centring offset from a title-less dialog would remain.
            getAnchor(descriptionLabel.gameObject).pixelOffset = Vector2.zero;
        }
        // This only turns the mask sprite on or off. The mask's UIButton is still bound to
        // backgroundHandler below.
        mask.enabled = hasMask;

        if (String.IsNullOrEmpty(primeBtnText)) {
            noButton();
        } else if (String.IsNullOrEmpty(secondBtnText)) {
            oneButton(primeBtnText, primeBtnHandler);
        } else {
            twoButton(primeBtnText, primeBtnHandler, secondBtnText, secondBtnHandler);
        }
        // A null backgroundHandler clears any tap handler left on the mask by an earlier dialog.
        setupButton(mask.GetComponent<UIButton>(), null, backgroundHandler);

        makePerfect(width, height);
        // Null text hides the inner panel, so a panel left over from an inner-message, avatar or
        // chessman list dialog does not remain visible.
        setInnerPanelHeight(null);

        if (withAnimation) {
            showDialogAnimation();
        }
    }


    protected void showDialogWithInnerMessage(int width, int height,
                                              string title, string message,
                                              string primeBtnText, EventDelegate.Callback primeBtnHandler,
                                              string secondBtnText, EventDelegate.Callback secondBtnHandler,
                                              EventDelegate.Callback backgroundHandler,
                                              bool withAnimation, bool hasMask) {
        titleLabel.text = title;
        // The message goes into the scroll list instead, so the plain description is emptied.
        descriptionLabel.text = null;
        mask.enabled = hasMask;
        cancelPendingClose();
        NGUITools.SetActiveSelf(gameObject, true);
        NGUITools.SetActiveSelf(folder, true);
        NGUITools.SetActiveSelf(verticalMenuFolder, false);

        // Reserves BorderTextOffset (60) at the bottom for the button row when any button is
        // shown, and nothing when there are none.
        int buttonOffset = 0;
        if (String.IsNullOrEmpty(primeBtnText)) {
            noButton();
        } else if (String.IsNullOrEmpty(secondBtnText)) {
            buttonOffset = BorderTextOffset;
            oneButton(primeBtnText, primeBtnHandler);
        } else {
            buttonOffset = BorderTextOffset;
            twoButton(primeBtnText, primeBtnHandler, secondBtnText, secondBtnHandler);
        }
        setupButton(mask.GetComponent<UIButton>(), null, backgroundHandler);

        makePerfect(width, height);

        int height3 = 10 ;
        // Panel height is the dialog height minus 32, the button space and 80. For the medium size
        // with buttons this gives 450 - 32 - 60 - 80 = 278; with no buttons it gives 338.
        height3 = height - 32 - buttonOffset - 80;
        // Called after makePerfect because setInnerPanelHeight reads background3.width, which
        // makePerfect sets.
        setInnerPanelHeight(message, height3, buttonOffset);

        if (withAnimation) {
            showDialogAnimation();
        }
    }

    /// <summary>
    /// The number of buttons is chosen from the handlers, not the texts. A non-null thirdHandler
    /// gives three buttons even when the other handlers are null; otherwise a second handler gives
    /// two, and a prime handler alone gives one.
    /// </summary>
    public void showAvatarDialog(GameObject avatar, string headMessage, string description, 
                                 EventDelegate.Callback primeHandler, string primeText,
                                 EventDelegate.Callback secondHandler, string secondText,
                                 EventDelegate.Callback thirdHandler, string thirdText) {
        cancelPendingClose();
        NGUITools.SetActiveSelf(gameObject, true);
        NGUITools.SetActiveSelf(folder, true);
        NGUITools.SetActiveSelf(verticalMenuFolder, false);

        titleLabel.text = null;
        descriptionLabel.text = headMessage;
        // Moves the head message 140 pixels right so it clears the avatar, which is placed at x =
        // -155 in the title area.
        getAnchor(descriptionLabel.gameObject).pixelOffset = new Vector2(140, 25);

        // move avatar to title area
        avatar.transform.parent = folder.transform;
        // Scale is reset after reparenting so the avatar keeps its own size under the folder,
        // whose scale the open tween grows from zero.
        avatar.transform.localScale = Vector3.one;
        avatar.transform.localPosition = new Vector3(-155, 180);

        makePerfect(MediumWidth, LongHeight);
        // A 290-high text panel anchored 70 above the border bottom (60 + 10), leaving the button
        // row below it.
        setInnerPanelHeight(description, 290, BorderTextOffset);

        // The mask handler is cleared, so tapping the background does nothing in this dialog. It
        // is always opened with the animation.
        _clearButtonEvent(mask.GetComponent<UIButton>());

        if (thirdHandler == null) {
            if (secondHandler == null) {
                if (primeHandler == null) {
                    noButton();
                } else {
                    oneButton(primeText, primeHandler);
                }
            } else {
                twoButton(primeText, primeHandler, secondText, secondHandler);
            }
        } else {
            threeButton(primeText, primeHandler, secondText, secondHandler, thirdText, thirdHandler);
        }

        showDialogAnimation();
    }
    
    /// <summary>
    /// Reparents the given pieces into objectGrid and shows the message in the inner panel below
    /// them. The button count is chosen from the handlers in the same way as in showAvatarDialog,
    /// up to two buttons.
    /// </summary>
    public void showSmallChessmanListDialog(List<DisplayChessman> chessmanList, 
                                            string message,
                                            EventDelegate.Callback primeHandler, string primeText,
                                            EventDelegate.Callback secondHandler, string secondText) {
        cancelPendingClose();
        NGUITools.SetActiveSelf(gameObject, true);
        NGUITools.SetActiveSelf(folder, true);
        NGUITools.SetActiveSelf(verticalMenuFolder, false);

        titleLabel.text = null;
        descriptionLabel.text = null;

        // put chessman list to grid
        for (int i = 0; i < chessmanList.Count; i++) {
            // Zero-padded names such as "00", "01", "10" keep name order equal to list order for
            // up to 100 pieces.
            chessmanList[i].name = string.Format("{0:D2}", i);
            chessmanList[i].transform.parent = objectGrid.transform;
            chessmanList[i].transform.localScale = Vector3.one;
            chessmanList[i].resize88();
            // Depth 206 puts the pieces level with the button backgrounds, above background3 at
            // 205 and below the labels at 207.
            chessmanList[i].setBaseDepth(206);
        }
        // Tells the UIGrid to lay out its new children on its next update.
        objectGrid.repositionNow = true;

        makePerfect(MediumWidth, LongHeight);
        setInnerPanelHeight(message, 235, BorderTextOffset);

        _clearButtonEvent(mask.GetComponent<UIButton>());

        if (secondHandler == null) {
            if (primeHandler == null) {
                noButton();
            } else {
                oneButton(primeText, primeHandler);
            }
        } else {
            twoButton(primeText, primeHandler, secondText, secondHandler);
        }

        showDialogAnimation();
    }

    /// <summary>
    /// Appends a single space line to textList. setInnerPanelHeight schedules this one second after
    /// it fills the list.
    /// </summary>
    void textListWorkaround() {
        textList.Add(" ");
    }

    /// <summary>
    /// Sets a fixed draw order from the bottom up: mask 201, background and corners 202,
    /// background2 203, border 204, background3 205, button backgrounds 206, labels 207. It then
    /// sizes everything from the border. For example, 400x300 gives backgrounds of 360x260,
    /// background3 and the labels 340 wide, and a description height of 300 - 60 -
    /// titleLabel.height - 15.
    /// </summary>
    protected void makePerfect(int width, int height) {
        mask.depth = 201;

        background.depth = 202;
        background2.depth = 203;
        background3.depth = 205;
        border.depth = 204;
        cornerTopRight.depth = cornerTopLeft.depth = cornerBottomRight.depth = cornerBottomLeft.depth = 202;
        titleLabel.depth = descriptionLabel.depth = 207;

        border.width = width;
        border.height = height;
        background2.width = background.width = width - BorderBackgroundOffset;
        background2.height = background.height = height - BorderBackgroundOffset;
        // Derived from background.width, which is assigned just above, so these two steps must
        // stay in this order.
        background3.width = background.width - Background3Offset;

        titleLabel.width = descriptionLabel.width = width - BorderTextOffset;
        descriptionLabel.height = border.height - BorderTextOffset - titleLabel.height - 15;
    }

    protected void setInnerPanelHeight(string text) {
        setInnerPanelHeight(text, 0, 0);
    }

    /// <summary>
    /// Empty text hides the whole container and changes no sizes. Otherwise the panel is sized from
    /// height and raised offsetBottom + 10 above the border bottom. Example at width 500 with
    /// height 278 and offset 60: background3 is 440 wide and sits 70 up, and the label is 430x262
    /// at local position (-215, 270).
    /// </summary>
    protected void setInnerPanelHeight(string text, int height, int offsetBottom) {
        if (String.IsNullOrEmpty(text)) {
            NGUITools.SetActiveSelf(panelContainer, false);
        } else {
            NGUITools.SetActiveSelf(panelContainer, true);
            background3.height = height;
            var anchor = background3.GetComponent<UIAnchor>();
            anchor.pixelOffset = new Vector2(0, offsetBottom + 10);

            textList.scrollBar.backgroundWidget.height = height;
            innerDescriptionLabel.width = background3.width - 10;
            innerDescriptionLabel.height = background3.height - 16;
            innerDescriptionLabel.transform.localPosition = new Vector3(innerDescriptionLabel.width * -0.5f, background3.height - 8);
            // The scroll is moved back to the top and the list is emptied before the new text goes
            // in, so no lines from an earlier dialog stay.
            textList.scrollValue = 0;

            textList.Clear();
            textList.Add(text);
            // Invoke looks the method up by its name string, so renaming textListWorkaround would
            // stop this call from reaching it.
            Invoke("textListWorkaround", 1f);
        }
    }

    /// <summary>
    /// Hides all three buttons and strips their handlers, so hidden buttons keep no callbacks from
    /// an earlier dialog.
    /// </summary>
    protected void noButton() {
        for (int i = 0; i < buttons.Length; i++) {
            _clearButtonEvent(buttons[i]);
            NGUITools.SetActiveSelf(buttons[i].gameObject, false);
        }
    }

    /// <summary>
    /// Uses button 1 as the single centred button and clears and hides 0 and 2. Its centre is
    /// anchored half its sprite height plus 20 above the border bottom; for example, a 60-high
    /// sprite is centred 50 up.
    /// </summary>
    protected void oneButton(string buttonText, EventDelegate.Callback handler) {
        _clearButtonEvent(buttons[0]);
        _clearButtonEvent(buttons[2]);

        NGUITools.SetActiveSelf(buttons[0].gameObject, false);
        NGUITools.SetActiveSelf(buttons[1].gameObject, true);
        NGUITools.SetActiveSelf(buttons[2].gameObject, false);

        setupButton(buttons[1], buttonText, handler);

        var bg = buttons[1].GetComponent<UISprite>();
        var anchor = getAnchor(buttons[1].gameObject);
        anchor.container = border.gameObject;
        anchor.side = UIAnchor.Side.Bottom;
        anchor.pixelOffset = new Vector2(0, bg.height * 0.5f + 20);
    }

    protected void twoButton(string leftButtonText, EventDelegate.Callback leftHandler,
                                   string rightButtonText, EventDelegate.Callback rightHandler) {
        // Only button 2 is cleared here; buttons 0 and 1 have their handlers replaced through
        // setupButton.
        _clearButtonEvent(buttons[2]);
        
        NGUITools.SetActiveSelf(buttons[0].gameObject, true);
        NGUITools.SetActiveSelf(buttons[1].gameObject, true);
        NGUITools.SetActiveSelf(buttons[2].gameObject, false);

        setupButton(buttons[0], leftButtonText, leftHandler);
        setupButton(buttons[1], rightButtonText, rightHandler);

        var bg1 = buttons[0].GetComponent<UISprite>();
        var bg2 = buttons[1].GetComponent<UISprite>();
        // offset is half the row's total width, so the two buttons touch at the centre line. For
        // example, two 128-wide buttons give offset 128, placing the left centre at -64 and the
        // right at +64. The row height is taken from button 1.
        var offset = (bg1.width + bg2.width) * 0.5f;
        var height = bg2.height * 0.5f + 20;

        var anchor1 = getAnchor(buttons[0].gameObject);
        var anchor2 = getAnchor(buttons[1].gameObject);
        anchor1.container = anchor2.container = border.gameObject;
        anchor1.side = anchor2.side = UIAnchor.Side.Bottom;

        anchor1.pixelOffset = new Vector2(-1 * (offset - bg1.width * 0.5f), height);
        anchor2.pixelOffset = new Vector2(offset - bg2.width * 0.5f, height);
    }
    
    /// <summary>
    /// Lays three buttons edge to edge, centred on the border bottom, with the row height taken
    /// from button 0's sprite. For example, three 128-wide buttons give all = 192 and centres at
    /// -128, 0 and 128.
    /// </summary>
    protected void threeButton(string leftButtonText, EventDelegate.Callback leftHandler,
                               string centerButtonText, EventDelegate.Callback centerHandler,
                               string rightButtonText, EventDelegate.Callback rightHandler) {
        NGUITools.SetActiveSelf(buttons[0].gameObject, true);
        NGUITools.SetActiveSelf(buttons[1].gameObject, true);
        NGUITools.SetActiveSelf(buttons[2].gameObject, true);

        setupButton(buttons[0], leftButtonText, leftHandler);
        setupButton(buttons[1], centerButtonText, centerHandler);
        setupButton(buttons[2], rightButtonText, rightHandler);

        var bg1 = buttons[0].GetComponent<UISprite>();
        var bg2 = buttons[1].GetComponent<UISprite>();
        var bg3 = buttons[2].GetComponent<UISprite>();
        var height = bg1.height * 0.5f + 20;

        var all = (bg1.width + bg2.width + bg3.width) * 0.5f;

        var anchor1 = getAnchor(buttons[0].gameObject);
        var anchor2 = getAnchor(buttons[1].gameObject);
        var anchor3 = getAnchor(buttons[2].gameObject);
        anchor1.container = anchor2.container = anchor3.container = border.gameObject;
        anchor1.side = anchor2.side = anchor3.side = UIAnchor.Side.Bottom;
        
        var cur = -all;
        var width = cur + bg1.width * 0.5f;
        anchor1.pixelOffset = new Vector2(width, height);
        width += bg1.width * 0.5f + bg2.width * 0.5f;
        anchor2.pixelOffset = new Vector2(width, height);
        width += bg2.width * 0.5f + bg3.width * 0.5f;
        anchor3.pixelOffset = new Vector2(width, height);
    }

    /// <summary>
    /// Fades the mask from 0 to 1 and grows the active folder from zero over 0.2 seconds. It needs
    /// folder or verticalMenuFolder active first, since getCurrentFolder returns null when neither
    /// is.
    /// </summary>
    protected void showDialogAnimation() {
        var duration = 0.2f;
        mask.alpha = 0;
        DCTweenAlpha.Begin(mask.gameObject, duration, 1);

        var f = getCurrentFolder();
        f.transform.localScale = Vector3.zero;
        DCTweenScale.Begin(f, duration, Vector3.one);
    }
    
    protected IEnumerator closeDialogAnimation()
    {
        float duration = 0.2f;
        GameObject f = getCurrentFolder();
        TweenAlpha tweenA = TweenAlpha.Begin(mask.gameObject, duration, 0);
        TweenScale tweenS = TweenScale.Begin(f, duration, Vector3.zero);

        // Handlers are cleared as soon as the fade starts, so no button or background tap can fire
        // while the dialog shrinks.
        this.clearButtonHandler();

        yield return new WaitForSeconds(duration);
        // Waits the tween duration, then to the end of the frame, before disabling the tweens and
        // deactivating the dialog.
        yield return new WaitForEndOfFrame();

        tweenA.enabled = false;
        tweenS.enabled = false;
        NGUITools.SetActiveSelf(gameObject, false);
        NGUITools.SetActiveSelf(folder, false);
        NGUITools.SetActiveSelf(verticalMenuFolder, false);

        // Alpha and scales are restored after deactivation, so a later show without animation
        // appears at full size and opacity.
        mask.alpha = 1;
        folder.transform.localScale = Vector3.one;
        verticalMenuFolder.transform.localScale = Vector3.one;
    }
    
    protected UIAnchor getAnchor(GameObject o)
    {
        // Returns the existing UIAnchor or adds one. runOnlyOnce is false so the anchor keeps
        // applying the offsets that later calls change.
        var anchor = o.GetComponent<UIAnchor>();
        if (anchor == null) {
            anchor = o.AddComponent<UIAnchor>();
            anchor.runOnlyOnce = false;
        }
        return anchor;
    }

    protected GameObject getCurrentFolder() {
        // folder takes precedence if both roots are active.
        if (NGUITools.GetActive(folder)) {
            return folder;
        } else if (NGUITools.GetActive(verticalMenuFolder)) {
            return verticalMenuFolder;
        }
        return null;
    }

    /// <summary>
    /// Stops a close still in progress, disables its tweens, and restores full alpha and scale, the
    /// same reset closeDialogAnimation does at its end. Without this, a close started just before a
    /// new show would still deactivate the dialog once its wait ends. It does nothing if no close
    /// has been started.
    /// </summary>
    private void cancelPendingClose() {
        if (closeRoutine == null) {
            return;
        }
        StopCoroutine(closeRoutine);
        closeRoutine = null;
        var tweenA = mask.GetComponent<TweenAlpha>();
        if (tweenA != null) {
            tweenA.enabled = false;
        }
        var tweenF = folder.GetComponent<TweenScale>();
        if (tweenF != null) {
            tweenF.enabled = false;
        }
        var tweenV = verticalMenuFolder.GetComponent<TweenScale>();
        if (tweenV != null) {
            tweenV.enabled = false;
        }
        mask.alpha = 1;
        folder.transform.localScale = Vector3.one;
        verticalMenuFolder.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Shows one button per text, bound to the action at the same index, so actions needs at least
    /// btnTexts.Length entries. Texts beyond the number of verticalButtons are ignored.
    /// </summary>
    public void showVerticalMenu(string message, string[] btnTexts, EventDelegate.Callback[] actions, ChessmanData avatarData) {
        cancelPendingClose();
        NGUITools.SetActiveSelf(gameObject, true);
        // The regular folder is switched off here, so getCurrentFolder returns the vertical menu.
        NGUITools.SetActiveSelf(folder, false);
        NGUITools.SetActiveSelf(verticalMenuFolder, true);

        verticalBorder.width = MediumWidth;
        verticalBorder.height = LongHeight;

        verticalTitle.text = message;
        int buttonOffset = 0;
        if (avatarData == null) {
            // buttonOffset is the height kept above the buttons: the title height without an
            // avatar, and at least ButtonMinWidth (128) with one.
            buttonOffset = verticalNoAvatarLayout();
        } else {
            buttonOffset = verticalHasAvatarLayout();
            verticalAvatar.useData(avatarData, null);
            verticalAvatar.handLayout();
            verticalAvatar.GetComponent<DCUIEventHandler>().bind(DCUIEventHandler.EventType.LongPress,
                                                                 (o) => {
                var info = new Dictionary<string, object>();
                info["chessmanData"] = verticalAvatar.getChessmanData();
                Nomads.NotificationCenter.DefaultCenter().postNotification("show detail info", null, info);
            });
        }

        // Example: no avatar and a 40-high title give 550 - 40 - 70 = 440; an avatar with a short
        // title gives 550 - 128 - 70 = 352.
        verticalInnerBackground.height = verticalBorder.height - buttonOffset - 70;
        
        updateVerticalButtons(btnTexts, actions);
        
        showDialogAnimation();
    }
    
    int verticalNoAvatarLayout() {
        // Without an avatar the title spans 500 - 70 = 430 pixels and is centred.
        verticalTitle.width = verticalBorder.width - 70;
        verticalTitle.alignment = NGUIText.Alignment.Center;
        getAnchor(verticalTitle.gameObject).pixelOffset = new Vector2(0, -35);
        
        NGUITools.SetActiveSelf(verticalAvatar.gameObject, false);
        
        return verticalTitle.height;
    }
    
    int verticalHasAvatarLayout() {
        // With an avatar the title is 500 - 70 - 128 = 302 wide, left aligned and shifted 70 right
        // beside the avatar.
        verticalTitle.width = verticalBorder.width - 70 - ButtonMinWidth;
        verticalTitle.alignment = NGUIText.Alignment.Left;
        getAnchor(verticalTitle.gameObject).pixelOffset = new Vector2(70, -35);
        
        NGUITools.SetActiveSelf(verticalAvatar.gameObject, true);
        
        return Mathf.Max(ButtonMinWidth, verticalTitle.height);
    }
    
    void updateVerticalButtons(string[] btnTexts, EventDelegate.Callback[] actions) {
        // Rows are 70 apart and centred on the inner background's middle height. For example, a
        // height of 360 with three texts gives a middle of 180 and buttons at y = 250, 180 and
        // 110. Buttons without a text are hidden.
        float height = 70;
        float cnt = btnTexts.Length;
        float middleHeight = verticalInnerBackground.height * 0.5f;
        float offsetY = middleHeight + 0.5f * (cnt - 1) * height;
        for (var i = 0; i < verticalButtons.Length; i++) {
            if (i < btnTexts.Length) {
                NGUITools.SetActiveSelf(verticalButtons[i].gameObject, true);
                setupButton(verticalButtons[i], btnTexts[i], actions[i]);
                verticalButtons[i].transform.localPosition = new Vector3(0, offsetY - i * 70);
            } else {
                NGUITools.SetActiveSelf(verticalButtons[i].gameObject, false);
            }
        }
    }

    /// <summary>
    /// A null button is ignored. Text and depths are set only when a child label is found, but the
    /// handler bind is started either way.
    /// </summary>
    void setupButton(UIButton button, string btnText, EventDelegate.Callback handler) {
        if (button == null) {
            return;
        }
        var label = button.GetComponentInChildren<UILabel>();
        if (label != null) {
            label.text = btnText;
            label.depth = 207;
            var bg = button.GetComponent<UISprite>();
            if (bg != null) {
                bg.depth = 206;
            }
        }

        // The handler is attached by _bindButtonEvent only at the end of the current frame, so a
        // click before then still finds the previous onClick list.
        StartCoroutine(_bindButtonEvent(button, handler));
    }

    protected IEnumerator _bindButtonEvent(UIButton button, EventDelegate.Callback handler) {
        yield return new WaitForEndOfFrame();

        if (handler == null) {
            _clearButtonEvent(button);
        } else {
            // EventDelegate.Set replaces the whole onClick list with this single handler, so
            // handlers never pile up across shows. A null handler clears the list instead.
            EventDelegate.Set(button.onClick, handler);
        }
    }

    /// <summary>
    /// Covers the buttons of both layouts but not the mask, which its callers clear separately.
    /// </summary>
    protected void clearButtonHandler() {
        for (var i = 0; i < buttons.Length; i++) {
            _clearButtonEvent(buttons[i]);
        }
        for (var i = 0; i < verticalButtons.Length; i++) {
            _clearButtonEvent(verticalButtons[i]);
        }
    }

    /// <summary>
    /// Clears each delegate and then empties the list. A null button or a null onClick list is
    /// skipped.
    /// </summary>
    protected void _clearButtonEvent(UIButton button) {
        if (button != null && button.onClick != null) {
            for (var j = 0; j < button.onClick.Count; j++) {
                button.onClick[j].Clear();
            }
            button.onClick.Clear();
        }
    }
}

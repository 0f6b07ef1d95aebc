/*
 * Lays out a medium dialog: a title, a scrollable description with an optional checkbox, one row
 * of buttons, and four input forms. Each layout first hides every section with inactiveAll, then
 * shows what it needs. Each input form clears its field, sets the placeholder text from the
 * localization keys, and binds the field's submit event to the callback of one chosen button.
 * Pressing submit in the field then does the same as that button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogMedium : Dialog
{
    // Title
    public GameObject title;
    public UILabel titleLabel;

    // Description
    public GameObject descriptionMedium;
    public UIScrollView descriptionMediumScrollView;
    public UILabel description;

    // Checkbox
    public UIToggle descToggle;

    // Buttons
    public UITable buttonTable;
    public UIButton[] buttons;

    // LoginKey
    public GameObject loginKey;
    public UIInput loginKeyInput;

    // GiftCode
    public GameObject giftCode;
    public UIInput giftCodeInput;

    // UserName
    public GameObject userName;
    public UIInput userNameInput;

    // InviteFriend
    public GameObject inviteFriend;
    public UILabel inviteFriendLabel;
    public UIInput friendIDInput;
    
    /// <summary>
    /// Shows the login key input with the button row, and binds submit to the button at
    /// submitButtonIndex.
    /// </summary>
    public void loginKeyLayout(List<ButtonInfo> buttonInfoList, int submitButtonIndex)
    {
        inactiveAll();

        NGUITools.SetActiveSelf(loginKey, true);
        NGUITools.SetActiveSelf(buttonTable.gameObject, true);
        NGUITools.SetActiveSelf(title, true);
        titleLabel.text = DCLocalization.instance.Get("dialog_ttl_login_key");
        loginKeyInput.value = string.Empty;
        loginKeyInput.defaultText = DCLocalization.instance.Get("default_input_login_key");

        setHorizontalButtons(buttonTable, buttons, buttonInfoList);
        bindSubmitEvent(loginKeyInput, buttonInfoList, submitButtonIndex);
    }

    public void giftCodeLayout(List<ButtonInfo> buttonInfoList, int submitButtonIndex)
    {
        inactiveAll();

        NGUITools.SetActiveSelf(giftCode, true);
        NGUITools.SetActiveSelf(buttonTable.gameObject, true);
        NGUITools.SetActiveSelf(title, true);
        titleLabel.text = DCLocalization.instance.Get("dialog_ttl_gift_code");
        giftCodeInput.value = string.Empty;
        giftCodeInput.defaultText = DCLocalization.instance.Get("default_input_gift_code");

        setHorizontalButtons(buttonTable, buttons, buttonInfoList);
        bindSubmitEvent(giftCodeInput, buttonInfoList, submitButtonIndex);
    }

    public void userNameLayout(List<ButtonInfo> buttonInfoList, int submitButtonIndex)
    {
        inactiveAll();

        NGUITools.SetActiveSelf(userName, true);
        NGUITools.SetActiveSelf(buttonTable.gameObject, true);
        NGUITools.SetActiveSelf(title, true);
        titleLabel.text = DCLocalization.instance.Get("dialog_ttl_create_player");
        userNameInput.value = string.Empty;
        userNameInput.defaultText = DCLocalization.instance.Get("default_input_player_name");

        setHorizontalButtons(buttonTable, buttons, buttonInfoList);
        bindSubmitEvent(userNameInput, buttonInfoList, submitButtonIndex);
    }

    /// <summary>
    /// Reuses the user name section and input, with a different title.
    /// </summary>
    public void renameLayout(List<ButtonInfo> buttonInfoList, int submitButtonIndex)
    {
        inactiveAll();

        NGUITools.SetActiveSelf(userName, true);
        NGUITools.SetActiveSelf(buttonTable.gameObject, true);
        NGUITools.SetActiveSelf(title, true);
        titleLabel.text = DCLocalization.instance.Get("dialog_ttl_rename");
        userNameInput.value = string.Empty;
        userNameInput.defaultText = DCLocalization.instance.Get("default_input_player_name");

        setHorizontalButtons(buttonTable, buttons, buttonInfoList);
        bindSubmitEvent(userNameInput, buttonInfoList, submitButtonIndex);
    }

    public void inviteFriendLayout(string playerId, List<ButtonInfo> buttonInfoList, int submitButtonIndex)
    {
        inactiveAll();

        NGUITools.SetActiveSelf(inviteFriend, true);
        NGUITools.SetActiveSelf(buttonTable.gameObject, true);
        NGUITools.SetActiveSelf(title, true);

        DCLocalization lh = DCLocalization.instance;
        titleLabel.text = lh.Get("dialog_ttl_invite_friend");
        // "{id}" in the localized message is replaced by the player's own id.
        inviteFriendLabel.text = lh.Get("dialog_msg_your_id").Replace("{id}", playerId);
        friendIDInput.value = string.Empty;
        friendIDInput.defaultText = lh.Get("default_input_invite_friend");

        setHorizontalButtons(buttonTable, buttons, buttonInfoList);
        bindSubmitEvent(friendIDInput, buttonInfoList, submitButtonIndex);
    }

    /// <summary>
    /// A null list, or an index at or past Count, logs a warning and binds nothing. Example: 2
    /// buttons with index 1 binds the second callback; index 2 only warns. EventDelegate.Set
    /// replaces any earlier submit binding on the field.
    /// </summary>
    private void bindSubmitEvent(UIInput inputField, List<ButtonInfo> buttonInfoList, int submitButtonIndex)
    {
        if (buttonInfoList == null || submitButtonIndex >= buttonInfoList.Count)
        {
            Debug.LogWarning("[DialogMedium][bindSubmitEvent] Cannot bind submit event for incorrect submitButtonIndex");
            return;
        }

        EventDelegate.Set(inputField.onSubmit, buttonInfoList[submitButtonIndex].callback);
    }

    /// <summary>
    /// The title shows only for non-empty text. The button table is always shown.
    /// </summary>
    public void layout(string titleText, string descText, List<ButtonInfo> buttonInfoList)
    {
        inactiveAll();

        if (!string.IsNullOrEmpty(titleText))
        {
            NGUITools.SetActiveSelf(title, true);
            titleLabel.text = titleText;
        }

        NGUITools.SetActiveSelf(buttonTable.gameObject, true);
        setDescText(descText);
        setHorizontalButtons(buttonTable, buttons, buttonInfoList);
    }

    /// <summary>
    /// Must run the basic layout first, because its inactiveAll would hide the checkbox shown after
    /// it.
    /// </summary>
    public void layout(string titleText, string descText, string checkboxText, bool checkboxState, List<ButtonInfo> buttonInfoList)
    {
        layout(titleText, descText, buttonInfoList);

        NGUITools.SetActiveSelf(descToggle.gameObject, true);
        descToggle.value = checkboxState;
        descToggle.GetComponentInChildren<UILabel>().text = checkboxText;
    }

    /// <summary>
    /// Unlike the large dialog, the scrollbar here is set to 0.0f after the recompute.
    /// </summary>
    private void setDescText(string descText)
    {
        NGUITools.SetActiveSelf(descriptionMedium, true);
        description.text = "[2c1300]" + descText + "[-]";

        descriptionMediumScrollView.UpdateScrollbars();
        descriptionMediumScrollView.verticalScrollBar.value = 0.0f;
    }

    private void inactiveAll()
    {
        NGUITools.SetActiveSelf(title, false);
        NGUITools.SetActiveSelf(descriptionMedium, false);
        NGUITools.SetActiveSelf(descToggle.gameObject, false);
        NGUITools.SetActiveSelf(buttonTable.gameObject, false);
        NGUITools.SetActiveSelf(loginKey, false);
        NGUITools.SetActiveSelf(giftCode, false);
        NGUITools.SetActiveSelf(userName, false);
        NGUITools.SetActiveSelf(inviteFriend, false);
    }
}

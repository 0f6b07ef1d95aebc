/*
 * Builds the screens of a large modal dialog by hiding and showing child GameObjects and filling
 * in their labels, toggles, chess piece displays and button rows. DialogProxy holds one large, one
 * medium and one small dialog, activates one of them, and forwards each layout request to it.
 * Every layout method in DialogLarge first calls inactiveAll to hide all sections, then turns on
 * only the sections its screen uses, so sections never carry over from the previous screen. Bottom
 * button rows go through activeButtonTable, which picks the small or medium button table by count.
 * DialogProxy also sets the draw depth of its own panel and its sub panels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogLarge : Dialog
{
    // Proxy1
    public GameObject verticalMenu;
    public UITable verticalMenuList;
    public UIButton[] verticalButtons;
    public UILabel verticalMenuTitle;

    // Gameplay
    public GameObject gameplayMenu;
    public UIToggle speedUpToggle;
    public UIToggle passWarningToggle;
    public UIButton retreatButton;
    public UIButton continueBattleButton;

    // Redraw and Intros
    public GameObject redraw;
    public DisplayChessman[] handChessmen;
    public UILabel redrawDescLabel;
    public UIButton viewBattlefieldButton;
    public UISprite viewBattlefieldIntroSprite;

    // EULA
    public GameObject eulaMenu;
    public UIButton readEULAButton;
    public UIToggle hadReadEULAToggle;
    public UIButton agreeEULAButton;
    public UIButton disagreeEULAButton;

    // Local
    public GameObject languageMenu;

    // Transfer
    public GameObject transfer;
    public UIInput displayIdInput;
    public UIInput transferCodeInput;

    // PortraitAndTitle
    public GameObject portraitAndTitle;
    public DisplayChessman portraitChessman;
    public UILabel portraitTitle;
    public UILabel whiteBackgroundLabel;

    // Items
    public GameObject items;
    public UILabel itemsDescLabel;
    public UITable itemsChesspiecesTable;
    public List<DisplayChessman> itemsChesspieces;
    public UITable itemsChestTable;
    public List<Chest> itemsChests;
    public UISprite noRewardSprite;

    // SpecialSmelt
    public GameObject specialSmelt;
    public List<DisplayChessman> specialSmeltChesspieces;
    public UILabel specialSmeltLabel;

    // Radio
    public GameObject radioGroup;
    public UIScrollView radioScrollView;
    public UIToggle[] radios;

    // SystemPreference
    public GameObject systemPref;
    public UIToggle enableMusicToggle;
    public UIToggle enableSoundToggle;
    public UIToggle teamRemindToggle;

    // Proxy2
    public GameObject horizontalMenu;
    public UITable mediumButtonsTable;
    public UITable smallButtonsTable;
    public UIButton[] mediumButtons;
    public UIButton[] smallButtons;

    // Description
    public GameObject descriptionLarge;
    public UIScrollView descriptionLargeScrollView;
    public UILabel descriptionLargeLabel;

    // Title
    public GameObject title;
    public UILabel titleLabel;

    /// <summary>
    /// One handler instance, shared by every chess piece display this dialog fills in: the hand
    /// slots, the portrait, the item grid and the smelt materials.
    /// </summary>
    UEHLongPressShowDetail longPressShowDetailHandler = new UEHLongPressShowDetail();

	/// <summary>
	/// Battle menu with the mission name as heading. No bottom buttons are set up, so the
	/// horizontal menu stays hidden from inactiveAll.
	/// </summary>
	public void battleMenuLayout(string missionName)
    {
        inactiveAll();

        NGUITools.SetActiveSelf(verticalMenu, true);
        NGUITools.SetActiveSelf(gameplayMenu, true);
        NGUITools.SetActiveSelf(verticalMenuTitle.gameObject, true);

        verticalMenuTitle.text = missionName;

        // "game speed" defaults to 0, so speed-up shows off unless the stored value is exactly 1.
        // "warn pass" defaults to 1, so the warning shows on unless it was stored as something
        // else. This method only reads the prefs and writes nothing back.
        int speedUp = PlayerPrefs.GetInt("game speed", 0);
        speedUpToggle.value = (speedUp == 1);
        int passWarn = PlayerPrefs.GetInt("warn pass", 1);
        passWarningToggle.value = (passWarn == 1);
    }

    public void battleRedrawLayout(List<ChessmanData> hands, string titleText, string descText, List<ButtonInfo> buttonInfoList, bool showViewBattleButton)
    {
        inactiveAll();

        NGUITools.SetActiveSelf(redraw, true);

        setDialogTitle(titleText);
        
        activeButtonTable(buttonInfoList);

        redrawDescLabel.text = descText;

        // Fills slots by index. Example: 4 slots and 2 cards gives slots 0 and 1 filled and slots
        // 2 and 3 hidden. A null list or a null entry also hides its slot. Only filled slots get
        // the long-press handler.
        for (int i = 0; i < handChessmen.Length; ++i)
        {
            if (hands == null || hands.Count <= i || hands[i] == null)
            {
                handChessmen[i].hiddenLayout();
            }
            else
            {
                handChessmen[i].useData(hands[i], null);
                handChessmen[i].GetComponent<DCUIEventHandler>().setHandler(longPressShowDetailHandler);
            }
        }

        // The view-battlefield button and its intro sprite are always shown or hidden together.
        NGUITools.SetActiveSelf(viewBattlefieldButton.gameObject, showViewBattleButton);
        NGUITools.SetActiveSelf(viewBattlefieldIntroSprite.gameObject, showViewBattleButton);
    }
    
    public void eulaLayout()
    {
        inactiveAll();

        NGUITools.SetActiveSelf(verticalMenu, true);
        NGUITools.SetActiveSelf(eulaMenu, true);
        NGUITools.SetActiveSelf(verticalMenuTitle.gameObject, true);

        DCLocalization lh = DCLocalization.instance;

        setDialogTitle(lh.Get("dialog_ttl_eula"));
        verticalMenuTitle.text = lh.Get("eula_caption");
        
        // The agree button starts disabled to match the unchecked toggle. The handler below then
        // keeps the button enabled only while the toggle is checked.
        hadReadEULAToggle.value = false;
        agreeEULAButton.isEnabled = false;
        // EventDelegate.Set replaces the toggle's existing onChange list, so opening the dialog
        // again does not stack handlers.
        EventDelegate.Set(hadReadEULAToggle.onChange, () =>
        {
            agreeEULAButton.isEnabled = hadReadEULAToggle.value;
        });
    }

    public void languageLayout()
    {
    }

    public void transferLayout(List<ButtonInfo> buttonInfoList)
    {
        inactiveAll();

        NGUITools.SetActiveSelf(verticalMenu, true);
        NGUITools.SetActiveSelf(transfer, true);
        NGUITools.SetActiveSelf(verticalMenuTitle.gameObject, true);

        DCLocalization lh = DCLocalization.instance;
        
        setDialogTitle(lh.Get("dialog_ttl_transfer"));
        verticalMenuTitle.text = lh.Get("msg_input_transfer_code");

        activeButtonTable(buttonInfoList);
    }

    /// <summary>
    /// Portrait and title, a scrollable description, and optional bottom buttons.
    /// </summary>
    public void portraitDescriptionLayout(ChessmanData chessmanData, string titleText, string descText, List<ButtonInfo> buttonInfoList)
    {
        inactiveAll();

        setPortraitTitle(chessmanData, titleText);
        setDescText(descText);
        activeButtonTable(buttonInfoList);
    }

    /// <summary>
    /// Portrait and title over a vertical button list. The horizontal button row stays hidden.
    /// </summary>
    public void portraitVerticalMenuLayout(ChessmanData chessmanData, string titleText, List<ButtonInfo> buttonInfoList)
    {
        inactiveAll();

        NGUITools.SetActiveSelf(verticalMenu, true);
        NGUITools.SetActiveSelf(verticalMenuList.gameObject, true);

        setPortraitTitle(chessmanData, titleText);
        setVerticalButtons(verticalMenuList, verticalButtons, buttonInfoList);
    }

    /// <summary>
    /// Shows the portrait header. With non-null data the portrait is filled, set to hand layout and
    /// made long-pressable. With null data only the long-press handler is removed; the portrait's
    /// display calls are skipped.
    /// </summary>
    private void setPortraitTitle(ChessmanData chessmanData, string titleText)
    {
        NGUITools.SetActiveSelf(portraitAndTitle, true);

        if (chessmanData != null)
        {
            portraitChessman.useData(chessmanData, null);
            portraitChessman.handLayout();
            portraitChessman.GetComponent<DCUIEventHandler>().setHandler(longPressShowDetailHandler);
        }
        else
        {
            portraitChessman.GetComponent<DCUIEventHandler>().setHandler(null);
        }

        // Wraps the title in an NGUI color tag; "[-]" ends the color.
        portraitTitle.text = "[281e00]" + titleText + "[-]";
    }

    /// <summary>
    /// chessmanDataList must be non-null, since its Count is read for every slot. Every slot is
    /// resized first, hidden ones included. Example: 6 slots and 4 pieces gives slots 0 to 3
    /// filled, in hand layout and long-pressable, and slots 4 and 5 hidden.
    /// </summary>
    public void chesspiecesLayout(List<ChessmanData> chessmanDataList, string descText, List<ButtonInfo> buttonInfoList)
    {
        inactiveAll();

        NGUITools.SetActiveSelf(items, true);
        NGUITools.SetActiveSelf(itemsChesspiecesTable.gameObject, true);
        
        for (int i = 0; i < itemsChesspieces.Count; ++i)
        {
            itemsChesspieces[i].resize88();

            if (i >= chessmanDataList.Count)
            {
                itemsChesspieces[i].hiddenLayout();
            }
            else
            {
                itemsChesspieces[i].useData(chessmanDataList[i], null);
                itemsChesspieces[i].handLayout();
                itemsChesspieces[i].uiEventHandler.setHandler(longPressShowDetailHandler);
            }
        }

        setItemDescText(descText);
        activeButtonTable(buttonInfoList);
    }
    
    public void chestLayout(List<string> chessIdList, List<ButtonInfo> buttonInfoList)
    {
        inactiveAll();
        
        NGUITools.SetActiveSelf(items, true);
        NGUITools.SetActiveSelf(itemsChestTable.gameObject, true);

        // A null or empty list shows the no-reward sprite, hides every chest and uses the
        // empty-list message instead of the counted one.
        if (chessIdList == null || chessIdList.Count == 0)
        {
            NGUITools.SetActiveSelf(noRewardSprite.gameObject, true);
            for (int i = 0; i < itemsChests.Count; ++i)
            {
                NGUITools.SetActiveSelf(itemsChests[i].gameObject, false);
            }

            setItemDescText(DCLocalization.instance.Get("dialog_msg_chest_list_empty"));
        }
        else
        {
            NGUITools.SetActiveSelf(noRewardSprite.gameObject, false);

            ResourceLoader rl = ResourceLoader.instance;
            // Each visible chest is styled by the rarity of the chessman whose id sits at the same
            // index, looked up through ResourceLoader. Example: 3 ids and 5 chest slots gives
            // slots 0 to 2 shown and styled, and slots 3 and 4 hidden.
            for (int i = 0; i < itemsChests.Count; ++i)
            {
                if (i < chessIdList.Count)
                {
                    NGUITools.SetActiveSelf(itemsChests[i].gameObject, true);
                    itemsChests[i].changeStyle(rl.getChessmanData(chessIdList[i]).rarity);
                }
                else
                {
                    NGUITools.SetActiveSelf(itemsChests[i].gameObject, false);
                }
            }

            // "{num}" is replaced by the full id count, even when there are more ids than chest
            // slots.
            setItemDescText(DCLocalization.instance.Get("dialog_msg_chest_list").Replace("{num}", chessIdList.Count.ToString()));
        }

        activeButtonTable(buttonInfoList);
    }

    /// <summary>
    /// Item description text, wrapped in an NGUI color tag.
    /// </summary>
    private void setItemDescText(string descText)
    {
        itemsDescLabel.text = "[2c1300]" + descText + "[-]";
    }

    /// <summary>
    /// materialDataList and materialStates are read in parallel by index. For every material shown,
    /// materialStates needs an entry at that index. A state of exactly "ok" leaves the piece
    /// unmasked; any other string masks it. Unlike chesspiecesLayout, only shown slots are resized.
    /// The smelt section is turned on before setPortraitTitle, which also turns on the portrait
    /// header.
    /// </summary>
    public void specialSmeltLayout(ChessmanData chessmanData, string titleText, List<ChessmanData> materialDataList, List<string> materialStates, string descText, List<ButtonInfo> buttonInfoList)
    {
        inactiveAll();

        NGUITools.SetActiveSelf(specialSmelt, true);

        setPortraitTitle(chessmanData, titleText);
        setSpecialSmeltText(descText);

        for (int i = 0; i < specialSmeltChesspieces.Count; ++i)
        {
            if (i >= materialDataList.Count)
            {
                specialSmeltChesspieces[i].hiddenLayout();
            }
            else
            {
                specialSmeltChesspieces[i].resize88();
                specialSmeltChesspieces[i].useData(materialDataList[i], null);
                specialSmeltChesspieces[i].uiEventHandler.setHandler(longPressShowDetailHandler);
                specialSmeltChesspieces[i].handLayout();
                if (materialStates[i] == "ok")
                {
                    specialSmeltChesspieces[i].hasMask = false;
                }
                else
                {
                    specialSmeltChesspieces[i].hasMask = true;
                }
            }
        }

        activeButtonTable(buttonInfoList);
    }

    private void setSpecialSmeltText(string descText)
    {
        specialSmeltLabel.text = "[2c1300]" + descText + "[-]";
    }

    /// <summary>
    /// Radio list with a title on the white background and bottom buttons. The scroll view's
    /// scrollbars are recomputed for the current content before the scrollbar position is set.
    /// </summary>
    public void radioGroupLayout(string titleText, string[] radioNames, int selectedIndex, List<ButtonInfo> buttonInfoList)
    {
        inactiveAll();

        NGUITools.SetActiveSelf(radioGroup, true);

        setWhiteBackgroundTitle(titleText);

        radioScrollView.UpdateScrollbars();
        radioScrollView.verticalScrollBar.value = 0.01f;

        activeButtonTable(buttonInfoList);

        // Logs an error when there are more names than radios. The extra names are then dropped by
        // the loop below.
        if (radios.Length < radioNames.Length)
        {
            Debug.LogError("[DialogLarge][radioGroupLayout] Need more radio boxes");
        }

        // Radios past the end of radioNames are hidden. Only the radio at selectedIndex is set to
        // true; the others keep their value. An index outside the visible range sets none.
        for (int i = 0; i < radios.Length; ++i)
        {
            if (i < radioNames.Length)
            {
                NGUITools.SetActiveSelf(radios[i].gameObject, true);

                radios[i].GetComponentInChildren<UILabel>().text = radioNames[i];

                if (i == selectedIndex)
                {
                    radios[i].value = true;
                }
            }
            else
            {
                NGUITools.SetActiveSelf(radios[i].gameObject, false);
            }
        }
    }

    /// <summary>
    /// Each toggle is set from the current state before its handler is bound. Each handler is bound
    /// with EventDelegate.Set, which replaces earlier bindings. After that, each change is applied
    /// at once: music to DCAudioController, sound to NGUI's volume, and team remind to PlayerPrefs.
    /// </summary>
    public void systemPreferenceLayout(List<ButtonInfo> buttonInfoList)
    {
        inactiveAll();
        NGUITools.SetActiveSelf(systemPref, true);

        setWhiteBackgroundTitle(DCLocalization.instance.Get("dialog_title_preference"));
        activeButtonTable(buttonInfoList);

        enableMusicToggle.value = DCAudioController.enableMusic;
        // The sound toggle is on only when the volume is exactly 1. Its handler writes back only 1
        // or 0.
        enableSoundToggle.value = (NGUITools.soundVolume == 1);
        // "enable team remind" defaults to 1, so it shows on when no value was stored.
        teamRemindToggle.value = (PlayerPrefs.GetInt("enable team remind", 1) == 1);

        EventDelegate.Set(enableMusicToggle.onChange, () =>
        {
            DCAudioController.enableMusic = enableMusicToggle.value;
        });

        EventDelegate.Set(enableSoundToggle.onChange, () =>
        {
            NGUITools.soundVolume = enableSoundToggle.value ? 1 : 0;
        });

        EventDelegate.Set(teamRemindToggle.onChange, () =>
        {
            PlayerPrefs.SetInt("enable team remind", (teamRemindToggle.value) ? 1 : 0);
        });
    }

    /// <summary>
    /// A null or empty list returns early, leaving the horizontal menu hidden from inactiveAll.
    /// More than 2 buttons use the small table; 1 or 2 use the medium table. Example: 3 buttons go
    /// to smallButtons, 2 go to mediumButtons.
    /// </summary>
    private void activeButtonTable(List<ButtonInfo> buttonInfoList)
    {
        if (buttonInfoList == null || buttonInfoList.Count == 0)
        {
            return;
        }

        NGUITools.SetActiveSelf(horizontalMenu, true);

        if (buttonInfoList.Count > 2)
        {
            NGUITools.SetActiveSelf(smallButtonsTable.gameObject, true);
            setHorizontalButtons(smallButtonsTable, smallButtons, buttonInfoList);
        }
        else
        {
            NGUITools.SetActiveSelf(mediumButtonsTable.gameObject, true);
            setHorizontalButtons(mediumButtonsTable, mediumButtons, buttonInfoList);
        }
    }

    /// <summary>
    /// Public and does not call inactiveAll, so it can change the description of a screen already
    /// laid out. The scrollbars are recomputed for the new text before the position is set.
    /// </summary>
    public void setDescText(string descText)
    {
        NGUITools.SetActiveSelf(descriptionLarge, true);

        descriptionLargeLabel.text = "[2c1300]" + descText + "[-]";
        descriptionLargeScrollView.UpdateScrollbars();
        descriptionLargeScrollView.verticalScrollBar.value = 0.01f;
    }

    /// <summary>
    /// Plain dialog title, with no color tag added.
    /// </summary>
    private void setDialogTitle(string titleText)
    {
        NGUITools.SetActiveSelf(title, true);

        titleLabel.text = titleText;
    }

    /// <summary>
    /// Title on the white background, wrapped in an NGUI color tag.
    /// </summary>
    private void setWhiteBackgroundTitle(string titleText)
    {
        NGUITools.SetActiveSelf(whiteBackgroundLabel.gameObject, true);

        whiteBackgroundLabel.text = "[2c1300]" + titleText + "[-]";
    }

    /// <summary>
    /// Hides every optional section. A new section must be added here, or it stays visible on other
    /// layouts. Individual radios, chests and hand slots are not touched here; their layouts set
    /// them each time.
    /// </summary>
    private void inactiveAll()
    {
        NGUITools.SetActiveSelf(verticalMenu, false);
        NGUITools.SetActiveSelf(verticalMenuList.gameObject, false);
        NGUITools.SetActiveSelf(verticalMenuTitle.gameObject, false);
        NGUITools.SetActiveSelf(gameplayMenu, false);
        NGUITools.SetActiveSelf(eulaMenu, false);
        NGUITools.SetActiveSelf(languageMenu, false);
        NGUITools.SetActiveSelf(transfer, false);
        NGUITools.SetActiveSelf(portraitAndTitle, false);
        NGUITools.SetActiveSelf(horizontalMenu, false);
        NGUITools.SetActiveSelf(mediumButtonsTable.gameObject, false);
        NGUITools.SetActiveSelf(smallButtonsTable.gameObject, false);
        NGUITools.SetActiveSelf(descriptionLarge, false);
        NGUITools.SetActiveSelf(title, false);
        NGUITools.SetActiveSelf(redraw, false);
        NGUITools.SetActiveSelf(items, false);
        NGUITools.SetActiveSelf(itemsChesspiecesTable.gameObject, false);
        NGUITools.SetActiveSelf(itemsChestTable.gameObject, false);
        NGUITools.SetActiveSelf(specialSmelt, false);
        NGUITools.SetActiveSelf(radioGroup, false);
        NGUITools.SetActiveSelf(whiteBackgroundLabel.gameObject, false);
        NGUITools.SetActiveSelf(systemPref, false);
    }
}

/// <summary>
/// Switches between the three dialog sizes and manages panel depth. activeLarge, activeMedium and
/// activeSmall each leave exactly one dialog active.
/// </summary>
public class DialogProxy : DCBase
{
    public DialogLarge largeDialog;
    public DialogMedium mediumDialog;
    public DialogSmall smallDialog;

    public UIPanel[] subPanels;

    /// <summary>
    /// Cached UIPanel of this GameObject, looked up on first use of panel.
    /// </summary>
    private UIPanel _panel;
    public UIPanel panel
    {
        get
        {
            if (_panel == null)
            {
                _panel = GetComponent<UIPanel>();
            }
            return _panel;
        }
    }

    /// <summary>
    /// Puts the root panel at baseDepth and every sub panel one above it, in both depth and
    /// sortingOrder. It returns the highest depth used. Example: 10 sets the root to 10 and the sub
    /// panels to 11, and returns 11. With subPanels null it returns 10.
    /// </summary>
    public int setBaseDepth(int baseDepth)
    {
        panel.depth = baseDepth;
        panel.sortingOrder = baseDepth;

        if (subPanels != null)
        {
            ++baseDepth;
            for (int i = 0; i < subPanels.Length; ++i)
            {
                subPanels[i].depth = baseDepth;
                subPanels[i].sortingOrder = baseDepth;
            }
        }

        return baseDepth;
    }

    public int startDepth()
    {
        return panel.depth;
    }

    /// <summary>
    /// setBaseDepth gives all sub panels the same depth, so the first one stands for all of them.
    /// Without sub panels this falls back to the root depth.
    /// </summary>
    public int finalDepth()
    {
        if (subPanels != null && subPanels.Length > 0)
        {
            return subPanels[0].depth;
        }
        else
        {
            return panel.depth;
        }
    }

    /// <summary>
    /// Checks large, then medium, then small. Returns the first active dialog, or null when none is
    /// active.
    /// </summary>
    public Dialog getCurrentDialog()
    {
        if (NGUITools.GetActive(largeDialog.gameObject))
        {
            return largeDialog;
        }
        else if (NGUITools.GetActive(mediumDialog.gameObject))
        {
            return mediumDialog;
        }
        else if (NGUITools.GetActive(smallDialog.gameObject))
        {
            return smallDialog;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Each forwarder activates the large dialog first, then lays it out. It returns the dialog so
    /// the caller can reach its widgets, such as the EULA buttons or the transfer inputs.
    /// </summary>
    public DialogLarge eulaMenuLayout()
    {
        activeLarge();
        largeDialog.eulaLayout();
        return largeDialog;
    }

    public DialogLarge transferLayout(List<ButtonInfo> buttonInfoList)
    {
        activeLarge();
        largeDialog.transferLayout(buttonInfoList);
        return largeDialog;
    }

    public DialogLarge battleMenuLayout(string missionName)
    {
        activeLarge();
        largeDialog.battleMenuLayout(missionName);
        return largeDialog;
    }

    public DialogLarge battleRedrawLayout(List<ChessmanData> hands, string titleText, string descText, List<ButtonInfo> buttonInfoList, bool showViewBattleButton)
    {
        activeLarge();
        largeDialog.battleRedrawLayout(hands, titleText, descText, buttonInfoList, showViewBattleButton);
        return largeDialog;
    }

    public DialogLarge portraitDescriptionLayout(ChessmanData chessmanData, string titleText, string descText, List<ButtonInfo> buttonInfoList)
    {
        activeLarge();
        largeDialog.portraitDescriptionLayout(chessmanData, titleText, descText, buttonInfoList);
        return largeDialog;
    }

    public DialogLarge portraitVerticalMenuLayout(ChessmanData chessmanData, string titleText, List<ButtonInfo> buttonInfoList)
    {
        activeLarge();
        largeDialog.portraitVerticalMenuLayout(chessmanData, titleText, buttonInfoList);
        return largeDialog;
    }

    public DialogLarge chesspiecsLayout(List<ChessmanData> chessmanDataList, string descText, List<ButtonInfo> buttonInfoList)
    {
        activeLarge();
        largeDialog.chesspiecesLayout(chessmanDataList, descText, buttonInfoList);
        return largeDialog;
    }

    public DialogLarge specialSmeltLayout(ChessmanData chessmanData, string titleText, List<ChessmanData> materialDataList, List<string> materialStates, string descText, List<ButtonInfo> buttonInfoList)
    {
        activeLarge();
        largeDialog.specialSmeltLayout(chessmanData, titleText, materialDataList, materialStates, descText, buttonInfoList);
        return largeDialog;
    }
    
    public DialogLarge chestLayout(List<string> chessIdList, List<ButtonInfo> buttonInfoList)
    {
        activeLarge();
        largeDialog.chestLayout(chessIdList, buttonInfoList);
        return largeDialog;
    }

    public DialogLarge radoiGroupLayout(string titleText, string[] radioNames, int selectedIndex, List<ButtonInfo> buttonInfoList)
    {
        activeLarge();
        largeDialog.radioGroupLayout(titleText, radioNames, selectedIndex, buttonInfoList);
        return largeDialog;
    }

    public DialogLarge systemPrefLayout(List<ButtonInfo> buttonInfoList)
    {
        activeLarge();
        largeDialog.systemPreferenceLayout(buttonInfoList);
        return largeDialog;
    }

    private void activeLarge()
    {
        NGUITools.SetActiveSelf(largeDialog.gameObject, true);
        NGUITools.SetActiveSelf(mediumDialog.gameObject, false);
        NGUITools.SetActiveSelf(smallDialog.gameObject, false);
    }

    /// <summary>
    /// The medium and small forwarders follow the same pattern: activate the dialog, lay it out,
    /// return it.
    /// </summary>
    public DialogMedium mediumLayout(string titleText, string descText, List<ButtonInfo> buttonInfoList)
    {
        activeMedium();
        mediumDialog.layout(titleText, descText, buttonInfoList);
        return mediumDialog;
    }

    public DialogMedium mediumLayout(string titleText, string descText, string checkboxText, bool checkboxState, List<ButtonInfo> buttonInfoList)
    {
        activeMedium();
        mediumDialog.layout(titleText, descText, checkboxText, checkboxState, buttonInfoList);
        return mediumDialog;
    }

    public DialogMedium loginKeyLayout(List<ButtonInfo> buttonInfoList, int submitButtonIndex)
    {
        activeMedium();
        mediumDialog.loginKeyLayout(buttonInfoList, submitButtonIndex);
        return mediumDialog;
    }

    public DialogMedium giftCodeLayout(List<ButtonInfo> buttonInfoList, int submitButtonIndex)
    {
        activeMedium();
        mediumDialog.giftCodeLayout(buttonInfoList, submitButtonIndex);
        return mediumDialog;
    }

    public DialogMedium userNameLayout(List<ButtonInfo> buttonInfoList, int submitButtonIndex)
    {
        activeMedium();
        mediumDialog.userNameLayout(buttonInfoList, submitButtonIndex);
        return mediumDialog;
    }

    public DialogMedium renameLayout(List<ButtonInfo> buttonInfoList, int submitButtonIndex)
    {
        activeMedium();
        mediumDialog.renameLayout(buttonInfoList, submitButtonIndex);
        return mediumDialog;
    }

    public DialogMedium inviteFriendLayout(string playerId, List<ButtonInfo> buttonInfoList, int submitButtonIndex)
    {
        activeMedium();
        mediumDialog.inviteFriendLayout(playerId, buttonInfoList, submitButtonIndex);
        return mediumDialog;
    }

    private void activeMedium()
    {
        NGUITools.SetActiveSelf(largeDialog.gameObject, false);
        NGUITools.SetActiveSelf(mediumDialog.gameObject, true);
        NGUITools.SetActiveSelf(smallDialog.gameObject, false);
    }

    public DialogSmall smallLayout(string descText, List<ButtonInfo> buttonInfoList)
    {
        activeSmall();
        smallDialog.layout(descText, buttonInfoList);
        return smallDialog;
    }

    private void activeSmall()
    {
        NGUITools.SetActiveSelf(largeDialog.gameObject, false);
        NGUITools.SetActiveSelf(mediumDialog.gameObject, false);
        NGUITools.SetActiveSelf(smallDialog.gameObject, true);
    }
}

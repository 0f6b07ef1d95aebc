/*
 * Scripted tutorial for smelting, driven through the ISmeltAdapter calls of the smelt page.
 * pageReady locks the bottom tabs and shows a guide. introBox, introMaterial and introSmelt then
 * follow as small dialogs, each keeping the same highlighted band and moving a downward arrow to
 * the part being explained. askUserSmelt clears the overlays and hands control to the player.
 * verifyMaterial lets only the expected material through, and smeltOK shows the final guide that
 * leads to finishTutorial.
 */
using System.Collections.Generic;
using UnityEngine;

public class DCTutorial5 : DCTutorial, ISmeltAdapter
{
    private LobbyManager lm;
    private DCLocalization l10n;

    protected override void finishTutorial()
    {
        base.finishTutorial();

        lm.changePage(lm.getPage("tutorial menu"));

        Destroy(gameObject, 0.5f);
    }

    public void pageReady()
    {
        lm = LobbyManager.instance;
        l10n = DCLocalization.instance;

        lm.bottomFrame.disableAllTabs();

        var buttonInfo = new ButtonInfo
        {
            buttonText = l10n.Get("dialog_btn_next"),
            callback = new EventDelegate.Callback(introBox)
        };
        var buttonInfoList = new List<ButtonInfo> {buttonInfo};

        showGuide(lm.dialogController, l10n.Get("tutorial_5_step_1"), buttonInfoList);
    }

    public void onClickBackButton()
    {
        var buttonInfoList = new List<ButtonInfo>();
        buttonInfoList.Add(lm.dialogController.okThenCloseButton());
        showGuide(lm.dialogController, l10n.Get("tutorial_5_not_complete"), buttonInfoList);
    }

    /// <summary>
    /// Returns false at the first material whose chessId is not "15" and shows a single guide
    /// dialog for it. An empty list passes.
    /// </summary>
    public bool verifyMaterial(List<BoxData.ChessData> materials)
    {
        var validId = "15";

        for (int i = 0; i < materials.Count; ++i)
        {
            if (materials[i].chessId != validId)
            {
                var buttonInfoList = new List<ButtonInfo>();
                buttonInfoList.Add(lm.dialogController.okThenCloseButton());
                showGuide(lm.dialogController, l10n.Get("tutorial_5_invalid_material"), buttonInfoList);

                return false;
            }
        }

        return true;
    }

    public void smeltOK()
    {
        var buttonInfo = new ButtonInfo
        {
            buttonText = l10n.Get("dialog_btn_ok"),
            callback = () => { lm.dialogController.hideTopDialogThen(finishTutorial); }
        };
        var buttonInfoList = new List<ButtonInfo> {buttonInfo};

        showGuide(lm.dialogController, l10n.Get("tutorial_5_final"), buttonInfoList);
    }

    private void introBox()
    {
        var buttonInfo = new ButtonInfo
        {
            buttonText = l10n.Get("dialog_btn_next"),
            callback = introMaterial
        };
        var buttonInfoList = new List<ButtonInfo> {buttonInfo};

        var dialog = lm.dialogController.showSmallDialog(l10n.Get("tutorial_5_step_2"), buttonInfoList);
        // This dialog sits 150 above center while the arrow points below it. The next two steps
        // put the dialog 150 below center and the arrow above.
        dialog.transform.localPosition = new Vector3(0, 150);
        lm.dialogController.hasMask = false;

        // The same band is used in all three steps: the top mask is 480 - 333 = 147 tall and the
        // bottom mask is 480 - 342 = 138 tall.
        setHighLightArea(333, -342);
        showArrow(0, -140, FaceTo.Bottom);
    }

    private void introMaterial()
    {
        var buttonInfo = new ButtonInfo
        {
            buttonText = l10n.Get("dialog_btn_next"),
            callback = introSmelt
        };
        var buttonInfoList = new List<ButtonInfo> {buttonInfo};

        var dialog = lm.dialogController.showSmallDialog(l10n.Get("tutorial_5_step_3"), buttonInfoList);
        dialog.transform.localPosition = new Vector3(0, -150);
        lm.dialogController.hasMask = false;

        setHighLightArea(333, -342);
        showArrow(-86, 183, FaceTo.Bottom);
    }

    private void introSmelt()
    {
        var buttonInfo = new ButtonInfo
        {
            buttonText = l10n.Get("dialog_btn_ok"),
            callback = askUserSmelt
        };
        var buttonInfoList = new List<ButtonInfo> {buttonInfo};

        var dialog = lm.dialogController.showSmallDialog(l10n.Get("tutorial_5_step_4"), buttonInfoList);
        dialog.transform.localPosition = new Vector3(0, -150);
        lm.dialogController.hasMask = false;

        setHighLightArea(333, -342);
        showArrow(228, 183, FaceTo.Bottom);
    }

    private void askUserSmelt()
    {
        var buttonInfoList = new List<ButtonInfo>();
        buttonInfoList.Add(lm.dialogController.okThenCloseButton("dialog_btn_okay"));

        // Removes the highlight and the arrow before the last instruction, leaving only the guide
        // dialog over the page.
        closeHighLight();
        hideFingerAndArrow();

        showGuide(lm.dialogController, l10n.Get("tutorial_5_step_5"), buttonInfoList);
    }
}

/*
 * Scripted tutorial for poking, driven through the IPokeAdapter calls of the poke page. pageReady
 * locks the bottom tabs and starts a chain of guide dialogs, where each button opens the next
 * step, until waitForPoke reveals introSprite and leaves the player to poke. Pokes go to
 * TutorialPostman. didPoke then offers keep or repoke under a 15-second countdown, and a
 * successful keep updates the gem count and leads to the final step. finishTutorial records
 * completion, returns the lobby to the tutorial menu and destroys this object half a second later.
 */
using System.Collections.Generic;
using UnityEngine;

public class DCTutorial4 : DCTutorial, IPokeAdapter
{
    private const int CountdownSeconds = 15;

    private LobbyManager lm;
    private DCLocalization l10n;

    public UIWidget introSprite;

    private int countdown;
    private DialogLarge countdownDialog;

    /// <summary>
    /// Chessman id returned by the last tutorial poke, read by getLastPokedChessmanData.
    /// </summary>
    private string lastPokeId;

    protected override void finishTutorial()
    {
        base.finishTutorial();

        lm.changePage(lm.getPage("tutorial menu"));

        Destroy(gameObject, 0.5f);
    }

    /// <summary>
    /// lm and l10n are assigned only here, so every other method relies on this having run first.
    /// </summary>
    public void pageReady()
    {
        lm = LobbyManager.instance;
        l10n = DCLocalization.instance;

        lm.bottomFrame.disableAllTabs();

        var buttonInfo = new ButtonInfo
        {
            buttonText = l10n.Get("dialog_btn_next"),
            callback = new EventDelegate.Callback(introBonus)
        };
        var buttonInfoList = new List<ButtonInfo> {buttonInfo};

        // The step text carries a {gem} placeholder that is filled with the poke cost from the
        // server settings.
        showGuide(lm.dialogController,
            l10n.Get("tutorial_4_step_1").Replace("{gem}",
                Authentication.instance.getServerSetting().pokeCost.ToString()), buttonInfoList);
    }

    public void onClickBackButton()
    {
        var buttonInfoList = new List<ButtonInfo>();
        buttonInfoList.Add(lm.dialogController.okThenCloseButton());
        showGuide(lm.dialogController, l10n.Get("tutorial_4_not_complete"), buttonInfoList);
    }

    public void requestPoke(System.Action<PokeResultData> onSuccess, APIPostman.OnFail onFail)
    {
        // The server's id is kept and onSuccess gets null rather than result data. The poked
        // chessman is read later through getLastPokedChessmanData.
        TutorialPostman.instance.requestTryPoke((string id) =>
        {
            lastPokeId = id;
            onSuccess(null);
        }, onFail);
    }

    public void handlePokeError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        // No retry callback is passed here, unlike handleKeepError.
        lm.handleError(errorCode, code, errorMessage, null, lm.dialogController.hideConnectionDialog);
    }

    public ChessmanData getLastPokedChessmanData()
    {
        return ResourceLoader.instance.getChessmanData(lastPokeId);
    }

    public void didPoke()
    {
        var buttonInfoKeep = new ButtonInfo
        {
            buttonText = l10n.Get("tutorial_dialog_btn_keep"),
            buttonColor = Dialog.ButtonColor.Red,
            callback = () => this.requestKeep()
        };
        var buttonInfoRepoke = new ButtonInfo
        {
            buttonText = l10n.Get("tutorial_dialog_btn_repoke"),
            callback = () =>
            {
                // CancelInvoke stops the countdown before the dialog closes and the poke layout is
                // shown again.
                this.CancelInvoke();
                lm.dialogController.hideTopDialog();
                var pokePage = lm.getCurrentPage() as PagePoke;
                pokePage.pokeLayout();
            }
        };
        var buttonInfoList = new List<ButtonInfo> {buttonInfoKeep, buttonInfoRepoke};

        var chessmanData = getLastPokedChessmanData();

        countdownDialog = lm.dialogController.showLargeDialog(chessmanData, chessmanData.dialogTitleText(),
            string.Empty, buttonInfoList);

        countdown = CountdownSeconds;

        // Ticks at once and then every second. Countdown starts at 15, so the text shows 15 down
        // to 0 over about 15 seconds, and the tick after that, near 16 seconds, stops the timer.
        this.InvokeRepeating("updateCountdownMessage", 0f, 1f);
    }

    private void updateCountdownMessage()
    {
        string descText = l10n.Get("tutorial_4_step_5");

        // While the count runs, the dialog's second medium button stays disabled. It is enabled on
        // the first tick after zero has been shown.
        if (countdown >= 0)
        {
            descText += l10n.Get("tutorial_4_countdown").Replace("{num}", countdown.ToString());
            countdown--;

            countdownDialog.mediumButtons[1].isEnabled = false;
        }
        else
        {
            this.CancelInvoke();

            countdownDialog.mediumButtons[1].isEnabled = true;
        }

        countdownDialog.setDescText(descText);
    }

    private void introBonus()
    {
        var buttonInfo = new ButtonInfo
        {
            buttonText = l10n.Get("dialog_btn_next"),
            callback = new EventDelegate.Callback(introPokeEvent)
        };
        var buttonInfoList = new List<ButtonInfo> {buttonInfo};

        showGuide(lm.dialogController, l10n.Get("tutorial_4_step_2"), buttonInfoList);
    }

    private void introPokeEvent()
    {
        var buttonInfo = new ButtonInfo
        {
            buttonText = l10n.Get("dialog_btn_ok"),
            callback = new EventDelegate.Callback(askUserPoke)
        };
        var buttonInfoList = new List<ButtonInfo> {buttonInfo};

        showGuide(lm.dialogController, l10n.Get("tutorial_4_step_3"), buttonInfoList);
    }

    private void askUserPoke()
    {
        var buttonInfo = new ButtonInfo
        {
            buttonText = l10n.Get("dialog_btn_ok"),
            callback = new EventDelegate.Callback(waitForPoke)
        };
        var buttonInfoList = new List<ButtonInfo> {buttonInfo};

        lm.dialogController.showSmallDialog(l10n.Get("tutorial_4_step_4"), buttonInfoList);
        lm.dialogController.hasMask = false;
    }

    private void waitForPoke()
    {
        // Shows introSprite and closes the prompt. The tutorial now waits for the player to poke,
        // which arrives through requestPoke and didPoke.
        NGUITools.SetActiveSelf(introSprite.gameObject, true);
        lm.dialogController.hideTopDialog();
    }

    private void showFinalStep()
    {
        var buttonInfo = new ButtonInfo
        {
            buttonText = l10n.Get("dialog_btn_ok"),
            callback = () => { lm.dialogController.hideTopDialogThen(finishTutorial); }
        };
        var buttonInfoList = new List<ButtonInfo> {buttonInfo};

        showGuide(lm.dialogController, l10n.Get("tutorial_4_final"), buttonInfoList);
    }

    private void requestKeep()
    {
        lm.dialogController.showConnecting();
        TutorialPostman.instance.requestKeepPoke(didKeep, handleKeepError);
    }

    private void didKeep(PlayerData playerData)
    {
        NGUITools.SetActiveSelf(introSprite.gameObject, false);
        // Stops the countdown in case keep was chosen while it was still running.
        this.CancelInvoke();
        lm.topFrame.updateGem(playerData.gem);
        // The final step opens only after the connecting dialog shown by requestKeep has closed.
        lm.dialogController.hideConnectionDialogThen(showFinalStep);
    }

    private void handleKeepError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        // requestKeep is handed to the error handler so that the keep request can be sent again.
        lm.handleError(errorCode, code, errorMessage, new EventDelegate.Callback(requestKeep), lm.dialogController.hideConnectionDialog);
    }
}

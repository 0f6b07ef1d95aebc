/*
 * A lobby page that lists five tutorial steps and runs them. On enter, a finished-step index
 * stored in DataCenter is first reported to the server, and the page waits for the reply before
 * building the list. Without a stored index, the list is built at once. Clicking an open step
 * either enters a tutorial scene or opens the team edit, poke or smelt page with a tutorial
 * adapter object. Steps whose goal is already met are reported finished directly. Each finish
 * reply leads to a reward dialog and then a progress check, which may show the all-done dialog and
 * move to the news page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Nomads;

public class PageTutorial : LobbyPage
{
	private enum ConnectionState
	{
		Connecting,
		OK,
	}

	public DCWrapContent wrapContent;

	private SelectFirstLeaderPanel selectFirstLeaderPanel;

	private string selectedLeaderId;

	/// <summary>
	/// Set to Connecting in enter and to OK inside didRequestFinish's callback. enter's loop polls
	/// it every frame.
	/// </summary>
	private ConnectionState connectionState;

	/// <summary>
	/// The index sent to finishTutorial. It comes from stored data in enter, or is set to 3 or 4
	/// when those steps are already met.
	/// </summary>
	private int lastFinishedIndex;

	public override string getPageName()
	{
		return "tutorial menu";
	}

	public override bool canChangeToNews()
	{
		return false;
	}

	public override bool isTabEnabled()
	{
		return false;
	}

	public override bool isTabHidden()
	{
		return false;
	}

	public override LobbyBottomFrame.TabNames tabName()
	{
		return LobbyBottomFrame.TabNames.None;
	}

	public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		// A missing or non-numeric value fails TryParse and skips the server call.
		string finishedIndex = DataCenter.DefaultCenter().getData("finished tutorial", null) as string;
		if(int.TryParse(finishedIndex, out lastFinishedIndex))
		{
			connectionState = ConnectionState.Connecting;
			requestFinishTutorial();
			
			// Waits for didRequestFinish's callback, which also builds the list in this case.
			while (connectionState == ConnectionState.Connecting)
			{
				yield return null;
			}
		}
		else
		{
			initWrap();
		}
		
		lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_tutorial_menu"), LobbyTitleBar.Size.Normal, null);
		yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
	}

	public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		lm.hideTitleBar();
		yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());
	}

	private void initWrap()
	{
		// Five rows, one for each step from 0 to 4.
		wrapContent.rowCount = 5;
		wrapContent.onUpdateItem = onUpdateItem;
		wrapContent.Start();
	}

	private void onUpdateItem(GameObject o, int index, int rowIndex)
	{
		// Row indices outside 0 to rowCount-1 are ignored.
		if (rowIndex < 0 || rowIndex >= wrapContent.rowCount)
		{
			return;
		}
		
		AchievementData achievement = PlayerPostman.instance.playerData._achievement;
		int nextTutorialIndex = achievement.getNextTutorialIndex();
		// Rows run in reverse order: row 0 is step 4 and row 4 is step 0.
		int tutorialIndex = (4 - rowIndex);
		MidTutorialButton button = o.GetComponent<MidTutorialButton>();
		button.setTutorialIndex(nextTutorialIndex, tutorialIndex);
		button.onClickButton = onClickButton;
	}

	private void onClickButton(LobbyMidButton button)
	{
		MidTutorialButton tutorialButton = button as MidTutorialButton;
		// Disabled buttons, whether cleared or not yet reached, only play the alert sound.
		if (tutorialButton.isEnabled)
		{
			NGUITools.PlaySound(LobbyManager.instance.audioClipConfirm);
			gotoTutorial(tutorialButton.getTutorialIndex());
		}
		else
		{
			NGUITools.PlaySound(LobbyManager.instance.audioClipAlert);
		}
	}

	private void gotoTutorial(int tutorialIndex)
	{
		LobbyManager lm = LobbyManager.instance;
		PlayerData playerData = PlayerPostman.instance.playerData;

		// Branches that stay on this page release the UI again. Those that switch page or scene
		// leave it blocked.
		lm.blockUI();

		switch (tutorialIndex)
		{
		case 0: // 0-0
			lm.enterTutorial("tutorial 1");
			break;
		case 1: // 0-1
			lm.enterTutorial("tutorial 2");
			break;
		case 2: // 0-2
			// If a leader is already chosen, this goes straight to team edit. Otherwise the guide
			// dialog leads to the leader picker first.
			if (playerData._achievement.firstLeaderSelected)
			{
				gotoTeamEdit();
			}
			else
			{
				lm.releaseUI();
				showSelectLeaderDialog();
			}
			break;
		case 3: // 0-3
			// If the first poke is already done, the step is reported finished instead of being
			// replayed.
			if (playerData._achievement.firstPokeFinished)
			{
				lm.releaseUI();
				lastFinishedIndex = 3;
				requestFinishTutorial();
			}
			else
			{
				gotoPoke();
			}
			break;
		case 4: // 0-4
			// The step counts as done once no piece in the box has chessId "15".
			bool smelted = isSmelted(playerData);
			if (smelted)
			{
				lm.releaseUI();
				lastFinishedIndex = 4;
				requestFinishTutorial();
			}
			else
			{
				gotoSmelt();
			}
			break;
		// Any other index just undoes blockUI.
		default:
			lm.releaseUI();
			break;
		}
	}

	private void showFinishDialog(RewardData reward)
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization localization = DCLocalization.instance;

		// A null reward skips the reward dialog and goes straight to the progress check.
		if (reward == null)
		{
			checkTutorialProgress();
			return;
		}
		PlayerData playerData = PlayerPostman.instance.playerData;
		// Refreshes gem and coin with the bounce effect, using the player data as it stands after
		// the finish reply.
		lm.topFrame.updateGem(playerData.gem);
		lm.topFrame.updateCoin(playerData.coin);

		ButtonInfo btn = new ButtonInfo();
		btn.buttonText = localization.Get("dialog_btn_ok");
		btn.callback = checkTutorialProgress;
		List<ButtonInfo> buttonList = new List<ButtonInfo>(){ btn };
		string msg = localization.Get("tutorial_msg_finish");
		msg = msg.Replace("{gem}", reward.gem.ToString());
		msg = msg.Replace("{coin}", reward.coin.ToString("N0"));
		// The OK button runs checkTutorialProgress, which either closes this dialog or shows the
		// all-done one.
		DialogLarge dialog = lm.dialogController.showLargeDialog(null, localization.Get("tutorial_guide"), msg, buttonList, true);
		dialog.portraitChessman.useTutorialGuide();
	}

	private void checkTutorialProgress()
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization localization = DCLocalization.instance;

		AchievementData achievement = PlayerPostman.instance.playerData._achievement;
		int nextTutorialIndex = achievement.getNextTutorialIndex();
		// A negative next index means every step is done.
		if (nextTutorialIndex < 0)
		{
			ButtonInfo btn = new ButtonInfo();
			btn.buttonText = localization.Get("dialog_btn_ok");
			EventDelegate.Callback callback = delegate() {
				// The page change waits until the dialog has finished hiding.
				lm.dialogController.hideTopDialogThen(delegate () {
					changeToNewsPage();
				});
			};
			btn.callback = callback;
			List<ButtonInfo> buttonList = new List<ButtonInfo>(){ btn };
			DialogLarge dialog = lm.dialogController.showLargeDialog(null,
			                                             localization.Get("tutorial_guide"),
			                                             localization.Get("tutorial_msg_finish_all"),
			                                             buttonList, true);
			dialog.portraitChessman.useTutorialGuide();
		}
		else
		{
			// Steps remain, so the page only closes the top dialog and stays.
			lm.dialogController.hideTopDialog();
		}
	}

	private void changeToNewsPage()
	{
		LobbyManager lm = LobbyManager.instance;
		lm.changePage(lm.getPage("news"));
	}

	private void showSelectLeaderDialog()
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization localization = DCLocalization.instance;

		ButtonInfo btn = new ButtonInfo();
		btn.buttonText = localization.Get("dialog_btn_next");
		// The Next button hides the dialog, then starts the leader picker coroutine.
		EventDelegate.Callback callback = delegate() {
			lm.dialogController.hideTopDialogThen( delegate() {
				StartCoroutine(startSelectLeader());
			});
		};
		btn.callback = callback;
		List<ButtonInfo> buttonList = new List<ButtonInfo>(){ btn };
		string msg = localization.Get("tutorial_3_select_leader");
		DialogLarge dialog = lm.dialogController.showLargeDialog(null,
		                                             localization.Get("tutorial_guide"),
		                                             msg,
		                                             buttonList, true);
		dialog.portraitChessman.useTutorialGuide();
	}

	private IEnumerator startSelectLeader()
	{
		LobbyManager lm = LobbyManager.instance;
		// The picker panel is built under the lobby manager's parent while the screen is faded
		// out, then the screen fades back in.
		yield return lm.fadeout(0.6f);

		GameObject o = Instantiate(ResourceLoader.instance.getPrefab("Prefab/select leader panel")) as GameObject;
		o.transform.parent = lm.transform.parent;
		o.transform.localScale = Vector3.one;
		selectFirstLeaderPanel = o.GetComponent<SelectFirstLeaderPanel>();
		selectFirstLeaderPanel.onConfirmLeader = onSelectLeader;

		yield return lm.fadein(1f);
	}

	private IEnumerator leaveSelectLeader()
	{
		LobbyManager lm = LobbyManager.instance;
		yield return lm.fadeout(0.6f);

		// The panel is deactivated before Destroy, which only takes effect at the end of the
		// frame, so it disappears at once.
		NGUITools.SetActiveSelf(selectFirstLeaderPanel.gameObject, false);
		Destroy(selectFirstLeaderPanel.gameObject);

		// Continues to team edit while the screen is still faded out.
		gotoTeamEdit();

		yield return lm.fadein(0.6f);
	}

	private void gotoTeamEdit()
	{
		LobbyManager lm = LobbyManager.instance;

		Dictionary<string, object> data = new Dictionary<string, object>();
		// Team edit opens on team index 0, with the tutorial 3 object as its adapter.
		data.Add("uiTeamIndex", 0);

		GameObject o = Instantiate(ResourceLoader.instance.getPrefab("Prefab/tutorial 3")) as GameObject;
		o.transform.parent = lm.transform.parent;
		o.transform.localScale = Vector3.one;

		data.Add("adapter", o.GetComponent<DCTutorial3>());

		lm.changePage(lm.getPage("team edit"), data);
	}

	private void onSelectLeader(string leaderId)
	{
		// Kept in a field so requestSelectLeader can send it again on retry.
		selectedLeaderId = leaderId;
		requestSelectLeader();
	}

	private void gotoPoke()
	{
		LobbyManager lm = LobbyManager.instance;
		
		Dictionary<string, object> data = new Dictionary<string, object>();

		GameObject o = Instantiate(ResourceLoader.instance.getPrefab("Prefab/tutorial 4")) as GameObject;
		o.transform.parent = lm.transform.parent;
		o.transform.localScale = Vector3.one;
		data.Add("adapter", o.GetComponent<DCTutorial4>());

		lm.changePage(lm.getPage("poke"), data);
	}

	private void gotoSmelt()
	{
		LobbyManager lm = LobbyManager.instance;
		
		Dictionary<string, object> param = new Dictionary<string, object>();

		GameObject o = Instantiate(ResourceLoader.instance.getPrefab("Prefab/tutorial 5")) as GameObject;
		o.transform.parent = lm.transform.parent;
		o.transform.localScale = Vector3.one;
		param.Add("adapter", o.GetComponent<DCTutorial5>());

		lm.changePage(lm.getPage("smelt"), param);
	}

	private bool isSmelted(PlayerData playerData)
	{
		// Returns false if any box piece has chessId "15", and true otherwise, including when the
		// box is empty.
		BoxData.ChessData[] chessDatas = playerData._box.chesspieces;
		BoxData.ChessData chessData = null;

		for (int nI = 0; nI < chessDatas.Length; ++nI)
		{
			chessData = chessDatas[nI];
			if (chessData.chessId == "15")
			{
				return false;
			}
		}
		
		return true;
	}

	private void requestFinishTutorial()
	{
		LobbyManager lm = LobbyManager.instance;

		// The connecting dialog shown here is hidden by didRequestFinish before it continues.
		lm.dialogController.showConnecting();
		TutorialPostman.instance.finishTutorial(lastFinishedIndex, didRequestFinish, handleFinishError);
	}
	
	private void didRequestFinish(RewardData reward)
	{
		LobbyManager lm = LobbyManager.instance;
		
		// The reward dialog, the state change and the list build all wait until the connecting
		// dialog has closed.
		lm.dialogController.hideConnectionDialogThen( delegate() {
			
			showFinishDialog(reward);
			connectionState = ConnectionState.OK;

			initWrap();
		});
	}
	
	private void handleFinishError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager lm = LobbyManager.instance;
		// The retry action resends the same lastFinishedIndex, and the second action passed is
		// null.
		lm.handleError(errorCode, code, errorMessage, delegate {
			requestFinishTutorial();
		}, null);
	}

	private void requestSelectLeader()
	{
		LobbyManager lm = LobbyManager.instance;

		lm.dialogController.showConnecting();
		TutorialPostman.instance.requestSetFirstLeader(selectedLeaderId, didSelectLeader, handleSelectLeaderError);
	}
	
	private void didSelectLeader(PlayerData playerData)
	{
		LobbyManager lm = LobbyManager.instance;

		lm.dialogController.hideConnectionDialog();
		// The fade-out and team edit run only after the connecting dialog is hidden.
		StartCoroutine(leaveSelectLeader());
	}
	
	private void handleSelectLeaderError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager lm = LobbyManager.instance;
		// The retry action resends selectedLeaderId. The other action just hides the connecting
		// dialog.
		lm.handleError(errorCode, code, errorMessage, delegate() {
			requestSelectLeader();
		}, delegate() {
		  lm.dialogController.hideConnectionDialog();
		});
	}
}

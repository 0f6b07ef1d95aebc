/*
 * Shown after a battle: sends the stored battle record "d_2" to the server, then plays a reward
 * sequence. enter starts verifyBattleResult and checks connectionState each frame; didVerify and
 * the two cancel paths move it out of Connecting. On success with rewards, showReward animates
 * coins, exp and chest openings, then optional rank-up and group-clear panels. Each step waits for
 * a click on the background, reported through didClick. It ends on the default page, or on "ask
 * friend" when the battle had a stranger, and leave deletes the stored record.
 */
using System.Collections.Generic;
using UnityEngine;

public class PageVerifyBattleResult : LobbyPage
{
	private enum ConnectionState
	{
		Connecting,
		OK,
		Canceled
	}

	public UIButton background;
	public GameObject chestPrefab;
	public GameObject topObject;
	public UILabel groupNameLabel;
	public UILabel missionNameLabel;
	public GameObject coinContainer;
	public GameObject expContainer;
	public UILabel coinLabel;
	public UILabel expLabel;
	public GameObject bottomObject;
	public UIGrid chesspieceGrid;
	public GameObject noChesspieceIcon;
	public UILabel rewardNameLabel;
	public UISprite lightSprite;
	public UISprite clear;
	public UISprite rankUp;
	public UILabel rewardDetail;
	/// <summary>
	/// enter waits while this is Connecting; callbacks from the server and the dialogs set it to OK
	/// or Canceled.
	/// </summary>
	private ConnectionState connectionState;
	private BattlefieldData battlefieldData;
	/// <summary>
	/// Set by onClickBackground, reset and checked by waitForClick.
	/// </summary>
	private bool didClick;
	/// <summary>
	/// Player data from before verification, compared with the current data in showReward to
	/// animate exp and spot a rank change.
	/// </summary>
	private PlayerData oldPlayerData;
	/// <summary>
	/// Holds "battle" plus the optional keys "rankUp" and "clearGroup". When null, no reward screen
	/// is shown.
	/// </summary>
	private Dictionary<string, RewardData> reward;

	public override string getPageName()
	{
		return "verify battle result";
	}

	public override bool canChangeToNews()
	{
		return false;
	}

	public override LobbyBottomFrame.TabNames tabName()
	{
		return LobbyBottomFrame.TabNames.None;
	}

	public override bool isTabEnabled()
	{
		return false;
	}

	public override bool isTabHidden()
	{
		return false;
	}

	public override System.Collections.IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		battlefieldData = DCIo.instance.readPersistentData<BattlefieldData>("d_2");
		if (PlayerPostman.instance.playerData != null)
		{
			// Serialized and parsed back, so this keeps the values from before the request.
			oldPlayerData = JsonData<PlayerData>.convertFromJson(PlayerPostman.instance.playerData.toJson());
		}
		connectionState = ConnectionState.Connecting;
		verifyBattleResult();
		// Checks once per frame until a callback sets OK or Canceled.
		while (connectionState == ConnectionState.Connecting)
		{
			yield return null;
		}
		// Canceled goes to the safe page. A reward opens the title bar and starts showReward
		// without waiting for it. OK with no reward goes to the default page.
		if (connectionState == ConnectionState.Canceled)
		{
			changeToSafePage();
		}
		else if (reward != null)
		{
			DCLocalization l10n = DCLocalization.instance;
			float duration = lm.showTitleBar(l10n.Get("lobby_ttl_battle_reward"), LobbyTitleBar.Size.Normal, null);
			yield return new WaitForSeconds(duration);
			StartCoroutine(showReward());
		}
		else
		{
			lm.changePage(lm.defaultPage);
		}
		yield return null;
	}

	public override System.Collections.IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		oldPlayerData = null;
		battlefieldData = null;
		// The record is deleted whatever the outcome.
		DCIo.instance.removePersistentData("d_2");
		// The title bar was shown only when enter reached the reward branch, so it is hidden only
		// in that case.
		if (connectionState == ConnectionState.Canceled || reward == null)
		{
			yield return null;
		}
		else
		{
			yield return new WaitForSeconds(lm.hideTitleBar());
		}
		reward = null;
	}

	private void verifyBattleResult()
	{
		LobbyManager instance = LobbyManager.instance;
		instance.dialogController.showConnecting();
		// Also called again by handleError's retry and by the retry button.
		MissionPostman.instance.verifyBattleResult(battlefieldData, didVerify, handleVerifyError);
	}

	private void didVerify(Dictionary<string, RewardData> data)
	{
		LobbyManager instance = LobbyManager.instance;
		// The reward is stored first; connectionState only becomes OK once the connecting dialog
		// is hidden, so enter goes on after the dialog is gone.
		reward = data;
		instance.dialogController.hideConnectionDialogThen(delegate
		{
			connectionState = ConnectionState.OK;
		});
	}

	private void handleVerifyError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager instance = LobbyManager.instance;
		// Retry runs verification again; giving up hides the connecting dialog and then asks
		// whether to cancel.
		instance.handleError(errorCode, code, errorMessage, verifyBattleResult, delegate
		{
			instance.dialogController.hideConnectionDialogThen(showConfirmCancelDialog);
		});
	}

	private void showConfirmCancelDialog()
	{
		LobbyManager instance = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		// After a win, the player chooses between retrying and cancelling. Any other battle status
		// cancels at once.
		if (battlefieldData.status == BattlefieldData.BattleStatus.Win)
		{
			string title = l10n.Get("dialog_msg_cancel_verify_warning");
			ButtonInfo buttonInfo = new ButtonInfo();
			buttonInfo.buttonText = l10n.Get("dialog_btn_retry");
			buttonInfo.callback = delegate
			{
				instance.dialogController.hideTopDialogThen(verifyBattleResult);
			};
			ButtonInfo buttonInfo2 = new ButtonInfo();
			buttonInfo2.buttonText = l10n.Get("dialog_btn_cancel_verify");
			buttonInfo2.buttonColor = Dialog.ButtonColor.Red;
			buttonInfo2.callback = delegate
			{
				instance.dialogController.hideTopDialogThen(delegate
				{
					connectionState = ConnectionState.Canceled;
				});
			};
			List<ButtonInfo> list = new List<ButtonInfo>();
			list.Add(buttonInfo);
			list.Add(buttonInfo2);
			List<ButtonInfo> buttons = list;
			instance.dialogController.showConnectionMessage(title, buttons);
		}
		else
		{
			connectionState = ConnectionState.Canceled;
		}
	}

	private void changeToSafePage()
	{
		LobbyManager instance = LobbyManager.instance;
		// Hides the connecting dialog, then the top dialog, then goes to "mid chesspiece".
		instance.dialogController.hideConnectionDialogThen(delegate
		{
			instance.dialogController.hideTopDialogThen(delegate
			{
				instance.changePage(instance.getPage("mid chesspiece"));
			});
		});
	}

	public void onClickBackground()
	{
		didClick = true;
	}

	private System.Collections.IEnumerator waitForClick()
	{
		// The flag is reset first, so a click made before the wait began doesn't count.
		didClick = false;
		while (!didClick)
		{
			yield return null;
		}
	}

	private System.Collections.IEnumerator showReward()
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		PlayerData playerData = PlayerPostman.instance.playerData;
		ExpManager expManager = new ExpManager();
		WaitForSeconds wait = new WaitForSeconds(0.5f);
		WaitForSeconds shortWait = new WaitForSeconds(0.3f);
		// "battle" must be present: the indexer throws for a missing key, while the other two keys
		// are optional.
		RewardData battleReward = reward["battle"];
		RewardData rankReward = null;
		RewardData clearReward = null;
		if (reward.ContainsKey("rankUp"))
		{
			rankReward = reward["rankUp"];
		}
		if (reward.ContainsKey("clearGroup"))
		{
			clearReward = reward["clearGroup"];
		}
		initLayout(battleReward.chesspieces);
		yield return StartCoroutine(showObjectHorizontally(topObject));
		yield return StartCoroutine(showObjectHorizontally(coinContainer));
		yield return shortWait;
		yield return StartCoroutine(runNumberAnimation(coinLabel, battleReward.coin));
		// The top frame's coin count updates only after the number animation finishes.
		lm.topFrame.updateCoin(playerData.coin);
		yield return wait;
		yield return StartCoroutine(showObjectHorizontally(expContainer));
		yield return shortWait;
		float oldExpValue = expManager.getExpPercent(oldPlayerData.exp);
		// On a rank change the bar fills to 1 here, and the rank-up block then animates it again
		// from 0. For example, 0.4 goes to 1, then 0 goes to the new rank's percent.
		float newExpValue = (oldPlayerData.rank != playerData.rank) ? 1f : expManager.getExpPercent(playerData.exp);
		StartCoroutine(lm.topFrame.animateExpBar(oldExpValue, newExpValue));
		yield return StartCoroutine(runNumberAnimation(expLabel, battleReward.exp));
		yield return wait;
		rewardNameLabel.text = l10n.Get("label_reward_type_chesspiece");
		yield return StartCoroutine(showObjectHorizontally(bottomObject));
		// Chests are opened only when pieces were won, after one click.
		if (battleReward.chesspieces != null && battleReward.chesspieces.Length > 0)
		{
			yield return StartCoroutine(waitForClick());
			yield return StartCoroutine(openChest(battleReward.chesspieces));
		}
		// One more click is always needed before moving on.
		yield return lm.StartCoroutine(waitForClick());
		if (rankReward != null)
		{
			StartCoroutine(hideObjectHorizontally(chesspieceGrid.gameObject));
			StartCoroutine(hideObjectHorizontally(noChesspieceIcon));
			NGUITools.PlaySound(lm.audioClipAward);
			yield return StartCoroutine(hideObjectHorizontally(rewardNameLabel.gameObject));
			oldExpValue = 0f;
			newExpValue = expManager.getExpPercent(playerData.exp);
			StartCoroutine(lm.topFrame.animateExpBar(oldExpValue, newExpValue));
			lm.topFrame.updateRank(playerData.rank);
			showRewardName(l10n.Get("label_reward_rank_up"));
			showLight();
			yield return StartCoroutine(showKanban(rankUp.gameObject));
			yield return StartCoroutine(waitForClick());
			hideLight();
			yield return StartCoroutine(hideKanban(rankUp.gameObject));
			rewardDetail.text = rewardDetailMessage(rankReward, true);
			yield return StartCoroutine(showObjectHorizontally(rewardDetail.gameObject));
			yield return StartCoroutine(waitForClick());
		}
		if (clearReward != null)
		{
			// If the rank-up panel ran, its name and detail text are hidden; otherwise the chest
			// grid and label are slid out.
			if (rankReward == null)
			{
				StartCoroutine(hideObjectHorizontally(chesspieceGrid.gameObject));
				StartCoroutine(hideObjectHorizontally(noChesspieceIcon));
				NGUITools.PlaySound(lm.audioClipAward);
				yield return StartCoroutine(hideObjectHorizontally(rewardNameLabel.gameObject));
			}
			else
			{
				hideRewardName();
				NGUITools.PlaySound(lm.audioClipAward);
				yield return lm.StartCoroutine(hideObjectHorizontally(rewardDetail.gameObject));
			}
			showRewardName(l10n.Get("label_reward_clear"));
			showLight();
			lm.topFrame.updateGem(playerData.gem);
			yield return StartCoroutine(showKanban(clear.gameObject));
			yield return StartCoroutine(waitForClick());
			hideLight();
			yield return StartCoroutine(hideKanban(clear.gameObject));
			rewardDetail.text = rewardDetailMessage(clearReward, false);
			yield return StartCoroutine(showObjectHorizontally(rewardDetail.gameObject));
			yield return StartCoroutine(waitForClick());
		}
		// Slides the page out to the left without waiting, then changes page.
		StartCoroutine(DCExtension.waitTweener(lm.tweenObjectPosition(base.gameObject, new Vector3(-640f, 0f))));
		if (battlefieldData.stranger == null)
		{
			lm.changePage(lm.defaultPage);
		}
		else
		{
			Dictionary<string, object> param = new Dictionary<string, object>();
			param["stranger"] = battlefieldData.stranger;
			lm.changePage(lm.getPage("ask friend"), param);
		}
		yield return null;
	}

	/// <summary>
	/// Creates one chest per won piece, named by its index and styled by the piece's rarity, then
	/// lays out the grid.
	/// </summary>
	private void initLayout(string[] chesspieces)
	{
		DCLocalization instance = DCLocalization.instance;
		groupNameLabel.text = instance.Get(battlefieldData.groupName, true);
		missionNameLabel.text = instance.Get(battlefieldData.missionName, true);
		expLabel.text = "0";
		coinLabel.text = "0";
		if (chesspieces == null || chesspieces.Length == 0)
		{
			NGUITools.SetActiveSelf(chesspieceGrid.gameObject, false);
			NGUITools.SetActiveSelf(noChesspieceIcon, true);
		}
		else
		{
			NGUITools.SetActiveSelf(chesspieceGrid.gameObject, true);
			NGUITools.SetActiveSelf(noChesspieceIcon, false);
			ResourceLoader resourceLoader = ResourceLoader.instance;
			for (int i = 0; i < chesspieces.Length; i++)
			{
				GameObject gameObject = Object.Instantiate(chestPrefab);
				gameObject.placeIn(chesspieceGrid.transform, Vector3.zero);
				gameObject.name = i.ToString();
				Chest component = gameObject.GetComponent<Chest>();
				component.changeStyle(resourceLoader.getChessmanData(chesspieces[i]).rarity);
				component.borderLayout();
			}
			chesspieceGrid.Reposition();
		}
	}

	private System.Collections.IEnumerator showObjectHorizontally(GameObject o)
	{
		float duration = 0.5f;
		// Starts at x = 640 and slides to x = 0 over 0.5 s, keeping y; it returns after the
		// tween's duration.
		o.transform.localPosition = new Vector3(640f, o.transform.localPosition.y);
		NGUITools.SetActiveSelf(o, true);
		TweenPosition tweenPos = DCTweenPosition.Begin(o, duration, new Vector3(0f, o.transform.localPosition.y));
		tweenPos.method = UITweener.Method.EaseOut;
		yield return new WaitForSeconds(duration);
	}

	private System.Collections.IEnumerator hideObjectHorizontally(GameObject o)
	{
		float duration = 0.5f;
		// Slides to x = -640; showRewardName later moves the label back to x = 0.
		TweenPosition tweenPos = DCTweenPosition.Begin(o, duration, new Vector3(-640f, o.transform.localPosition.y));
		tweenPos.method = UITweener.Method.EaseOut;
		yield return new WaitForSeconds(duration);
	}

	private System.Collections.IEnumerator runNumberAnimation(UILabel label, int number)
	{
		AudioSource source = NGUITools.PlaySound(LobbyManager.instance.audioClipNumberAdding);
		// At most 60 frames, each adding number / totalFrames by integer division; the exact
		// number is written at the end. For 150: 60 frames of 2 reach 120, then 150 is shown. For
		// 0 or less there are no frames and the number is shown at once.
		int totalFrames = Mathf.Min(number, 60);
		int delta = (totalFrames > 0) ? number / totalFrames : 0;
		int n = 0;
		WaitForEndOfFrame endFrame = new WaitForEndOfFrame();
		for (int i = 0; i < totalFrames; i++)
		{
			n += delta;
			label.text = n.ToString();
			yield return endFrame;
		}
		if (source != null)
		{
			source.Stop();
		}
		label.text = number.ToString();
		yield return null;
	}

	private System.Collections.IEnumerator openChest(string[] chesspieces)
	{
		if (chesspieces == null || chesspieces.Length == 0)
		{
			yield break;
		}
		// The i-th Chest found is paired with chesspieces[i].
		Chest[] chests = chesspieceGrid.GetComponentsInChildren<Chest>();
		if (chests == null || chests.Length == 0)
		{
			yield break;
		}
		LobbyManager lm = LobbyManager.instance;
		ResourceLoader rl = ResourceLoader.instance;
		WaitForSeconds waitGlow = new WaitForSeconds(0.25f);
		// For each chest: play the sound, start its open animation, and after 0.25 s put the piece
		// at the chest's spot with its collider off. After another 0.25 s the chest is destroyed.
		for (int i = 0; i < chests.Length; i++)
		{
			NGUITools.PlaySound(lm.audioClipChestOpen);
			StartCoroutine(chests[i].animateOpen());
			yield return waitGlow;
			DisplayChessman dc = DisplayChessman.createDisplayChessman(rl.getChessmanData(chesspieces[i]), null, chesspieceGrid.transform);
			dc.transform.localPosition = chests[i].transform.localPosition;
			dc.handLayout();
			dc.GetComponent<Collider>().enabled = false;
			yield return waitGlow;
			Object.Destroy(chests[i].gameObject);
		}
		yield return null;
	}

	private void showRewardName(string text)
	{
		rewardNameLabel.text = text;
		rewardNameLabel.alpha = 0f;
		// Moves the label back to x = 0 after hideObjectHorizontally left it at -640, then fades
		// it in.
		rewardNameLabel.transform.localPosition = new Vector3(0f, rewardNameLabel.transform.localPosition.y);
		DCTweenAlpha.Begin(rewardNameLabel.gameObject, 0.5f, 1f);
	}

	private void hideRewardName()
	{
		DCTweenAlpha.Begin(rewardNameLabel.gameObject, 0.3f, 0f);
	}

	private void showLight()
	{
		lightSprite.alpha = 0f;
		NGUITools.SetActiveSelf(lightSprite.gameObject, true);
		DCTweenAlpha.Begin(lightSprite.gameObject, 0.5f, 1f);
	}

	private void hideLight()
	{
		TweenAlpha tweenAlpha = DCTweenAlpha.Begin(lightSprite.gameObject, 0.3f, 0f);
		// The listener is one-shot and deactivates the light once the fade ends.
		EventDelegate.Add(tweenAlpha.onFinished, delegate
		{
			NGUITools.SetActiveSelf(lightSprite.gameObject, false);
		}, true);
	}

	private System.Collections.IEnumerator showKanban(GameObject o)
	{
		float duration = 0.5f;
		Vector3 targetPosition = o.transform.localPosition;
		// The panel starts 80 units above its place at scale 1.35 and drops in to scale 1 while
		// fading in.
		Vector3 fromPosition = targetPosition + new Vector3(0f, 80f);
		o.transform.localPosition = fromPosition;
		o.transform.localScale = Vector3.one * 1.35f;
		UISprite sprite = o.GetComponent<UISprite>();
		sprite.alpha = 0f;
		NGUITools.SetActiveSelf(o, true);
		DCTweenAlpha.Begin(o, duration, 1f);
		DCTweenPosition.Begin(o, duration, targetPosition);
		DCTweenScale.Begin(o, duration, Vector3.one);
		yield return new WaitForSeconds(duration);
	}

	private System.Collections.IEnumerator hideKanban(GameObject o)
	{
		float duration = 0.4f;
		DCTweenAlpha.Begin(o, duration, 0f);
		yield return new WaitForSeconds(duration);
		NGUITools.SetActiveSelf(o, false);
	}

	/// <summary>
	/// Writes one line for each positive amount, each ending in a newline. The full-stamina line
	/// comes first and only for rank-up. For example, box 5 and everything else 0 gives just the
	/// box line.
	/// </summary>
	private string rewardDetailMessage(RewardData rewardData, bool fullStamina)
	{
		DCLocalization instance = DCLocalization.instance;
		string text = string.Empty;
		if (fullStamina)
		{
			text = text + instance.Get("reward_detail_full_stamina") + "\n";
		}
		if (rewardData.box > 0)
		{
			text = text + instance.Get("reward_detail_box").Replace("{num}", rewardData.box.ToString()) + "\n";
		}
		if (rewardData.friend > 0)
		{
			text = text + instance.Get("reward_detail_friend").Replace("{num}", rewardData.friend.ToString()) + "\n";
		}
		if (rewardData.team > 0)
		{
			text = text + instance.Get("reward_detail_team").Replace("{num}", rewardData.team.ToString()) + "\n";
		}
		if (rewardData.stamina > 0)
		{
			text = text + instance.Get("reward_detail_max_stamina").Replace("{num}", rewardData.stamina.ToString()) + "\n";
		}
		if (rewardData.gem > 0)
		{
			text = text + instance.Get("reward_detail_gem").Replace("{num}", rewardData.gem.ToString()) + "\n";
		}
		return text;
	}
}

/*
 * Lobby page listing the mission groups of one mission type at a time. The current type, the
 * chosen group and the chosen mission are kept in the shared DataCenter rather than in fields, so
 * other pages can read them through the public getters. Entering is refused with a dialog while
 * the player's box is full. Otherwise the page loads mission data, unless the cached data is still
 * fresh, and slides the list in. A button cycles to the next type that has an opened group. Each
 * cycle slides the page out, rebuilds the list and slides it back in. One-time tips are remembered
 * in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PageMissions : LobbyPage {
	
	public DCWrapContent wrapContent;
	
	public UIButton nextMissionButton;
	public UILabel nextMissionLabel;
	
	/// <summary>
	/// Only Connecting and OK exist here. Errors are retried through handleError rather than
	/// cancelled, so enter keeps waiting until data arrives.
	/// </summary>
	private ConnectionState connectionState;
	
	/// <summary>
	/// Localization keys for the title bar. showTitleBar indexes this directly, so every type that
	/// getCurrentMissionType can return needs an entry.
	/// </summary>
	private Dictionary<MissionPostman.MissionType, string> titleKeys = new Dictionary<MissionPostman.MissionType, string>()
	{
		{MissionPostman.MissionType.mission, "lobby_ttl_missions"},
		{MissionPostman.MissionType.puzzle, "lobby_ttl_puzzle_missions"},
		{MissionPostman.MissionType.special, "lobby_ttl_special_missions"},
		{MissionPostman.MissionType.training, "lobby_ttl_training_missions"},
	};
	
	enum ConnectionState
	{
		Connecting,
		OK,
	}	
	
	public override string getPageName ()
	{
		return "missions";
	}
	
	public override bool canChangeToNews()
	{
		return true;
	}
	
	public override LobbyBottomFrame.TabNames tabName()
	{
		return LobbyBottomFrame.TabNames.Dungeon;
	}
	
	public override bool isTabEnabled ()
	{
		return true;
	}
	
	public override bool isTabHidden ()
	{
		return false;
	}
	
	public override IEnumerator enter (LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		DCLocalization l10n = DCLocalization.instance;
		PlayerData playerData = PlayerPostman.instance.playerData;
		
		// 检查箱子，如果满了，必须强制警告用户去处理箱子再来打关卡
		if(playerData._box.isBoxFull())
		{
			ButtonInfo gotoStoreButton = new ButtonInfo();
			gotoStoreButton.buttonText = l10n.Get("dialog_btn_goto_gem_store");
			gotoStoreButton.callback = delegate{
				lm.dialogController.hideTopDialogThen(delegate{
					lm.changePage(lm.getPage("mid gem"));
				});
			};
			
			ButtonInfo gotoBoxButton = new ButtonInfo();
			gotoBoxButton.buttonText = l10n.Get("dialog_btn_cleanup_box");
			gotoBoxButton.callback = delegate {
				lm.dialogController.hideTopDialogThen(delegate{
					lm.changePage(lm.getPage("mid chesspiece"));
				});
			};
			
			List<ButtonInfo> bis = new List<ButtonInfo>();
			bis.Add(gotoStoreButton);
			bis.Add(gotoBoxButton);
			lm.dialogController.showMediumDialog(null, l10n.Get("dialog_need_cleanup_box"), bis, true);
			yield break;
		}
		
		// 加载数据
		connectionState = ConnectionState.Connecting;
		// Uses the cached mission data unless MissionPostman reports it expired.
		getPlayerMissionData();
		// Waits frame by frame until data is ready; since failures only retry, the wait lasts
		// until a request succeeds.
		while(connectionState == ConnectionState.Connecting){yield return null;}
		initMissionList();
		yield return StartCoroutine(showMissionList());
		
		// 谜题关卡数为 1 时的首次提示
		PlayerMissionData.MissionGroupData[] puzzleGroupData = getGroupData(MissionPostman.MissionType.puzzle );
		// Shown only when exactly one puzzle group exists, and only once, since the flag is saved
		// in PlayerPrefs before the dialog opens.
		if(puzzleGroupData!= null && puzzleGroupData.Length == 1 && PlayerPrefs.GetInt("has shown puzzle tip", 0) == 0)
		{
			PlayerPrefs.SetInt("has shown puzzle tip", 1);
			
			ButtonInfo gotoPuzzleButton = new ButtonInfo();
			gotoPuzzleButton.buttonText = l10n.Get("dialog_btn_ok");
			
			gotoPuzzleButton.callback = delegate{
				lm.dialogController.hideTopDialogThen(delegate{
					// Setting training first makes changeToNextMissionType search from the type
					// after training in enum order, for the first type with an opened group.
					setCurrentMissionType(MissionPostman.MissionType.training);
					changeToNextMissionType();
				});
			};				
			
			List<ButtonInfo> bis = new List<ButtonInfo>();
			bis.Add(gotoPuzzleButton);
			
			lm.dialogController.showSmallDialog(l10n.Get("dialog_puzzle_tip"), bis, true);
		}
		
	}
	
	public override IEnumerator leave (LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		// Clearing the list means the next enter rebuilds it from current data.
		missionList.Clear();
		lm.hideTitleBar();
		yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640f,0)).waitTweener());
	}
	
	void getPlayerMissionData()
	{
		// A request is sent only for expired data; otherwise the state becomes OK at once, so the
		// wait in enter ends on its next check.
		if(MissionPostman.instance.isMissionDataExpired())
		{
			LobbyManager.instance.dialogController.showConnecting();
			MissionPostman.instance.requestPlayerMissionData(requestPlayerMissionDataOK, handleGetMissionError);
		}
		else
		{
			connectionState = ConnectionState.OK;
		}
	}
	
	void requestPlayerMissionDataOK(PlayerMissionData missionData)
	{
		LobbyManager.instance.dialogController.hideConnectionDialog();
		connectionState = ConnectionState.OK;
	}
	
	void handleGetMissionError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		// getPlayerMissionData is passed as the retry action and null as the other action.
		LobbyManager.instance.handleError(errorCode, code, errorMessage, getPlayerMissionData, null);
	}
	
	public void changeToNextMissionType()
	{
		MissionPostman.MissionType nextType = getNextMissionType(getCurrentMissionType());
		// The next type is fixed here, before the slide-out starts.
		StartCoroutine(_changeToNextMissionType(nextType));
	}
	
	IEnumerator _changeToNextMissionType(MissionPostman.MissionType nextType)
	{
		LobbyManager lm = LobbyManager.instance;
		// Input stays blocked through the slide-out, the list rebuild and the slide-in. It is
		// released before the tip dialog can appear.
		lm.blockUI();
		lm.hideTitleBar();
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640f,0)).waitTweener());
		setCurrentMissionType(nextType);
		initMissionList();
		yield return StartCoroutine(showMissionList());
		lm.releaseUI();
		
		// The training tip shows only the first time training is reached through this switch.
		if(nextType == MissionPostman.MissionType.training && PlayerPrefs.GetInt("has shown training tip", 0) == 0)
		{
			PlayerPrefs.SetInt("has shown training tip", 1);
			List<ButtonInfo> bis = new List<ButtonInfo>();
			bis.Add(lm.dialogController.okThenCloseButton(null));
			lm.dialogController.showSmallDialog(DCLocalization.instance.Get("dialog_training_tip"), bis, true);
		}	
	}
	
	void showTitleBar()
	{
		string titleText = DCLocalization.instance.Get(titleKeys[getCurrentMissionType()]);
		LobbyManager.instance.showTitleBar(titleText, LobbyTitleBar.Size.Long);
	}
	
	void initMissionList()
	{
		MissionPostman.MissionType currType = getCurrentMissionType();
		MissionPostman.MissionType nextType = getNextMissionType(currType);
		// Equal types mean no other type has an opened group, so the switch button is hidden.
		// Otherwise it is labelled with the type it leads to.
		if(nextType == currType)
		{
			NGUITools.SetActiveSelf(nextMissionButton.gameObject, false);
		}
		else
		{
			NGUITools.SetActiveSelf(nextMissionButton.gameObject, true);
			DCLocalization l10n = DCLocalization.instance;
			if(nextType == MissionPostman.MissionType.mission) nextMissionLabel.text = l10n.Get("btn_switch_mission");
			else if(nextType == MissionPostman.MissionType.puzzle) nextMissionLabel.text = l10n.Get("btn_switch_puzzle");
			else if(nextType == MissionPostman.MissionType.special) nextMissionLabel.text = l10n.Get("btn_switch_special");
			else if(nextType == MissionPostman.MissionType.training) nextMissionLabel.text = l10n.Get("btn_switch_training");
		}
		
		// 根据类型找到相应的列表
		PlayerMissionData missionData = MissionPostman.instance.getPlayerMissionData();
		PlayerMissionData.MissionGroupData[] groupDataArray = null;
		// Any type not listed falls back to the special groups.
		switch(currType)
		{
		case MissionPostman.MissionType.mission:
			groupDataArray = missionData.mission;
			break;
		case MissionPostman.MissionType.puzzle:
			groupDataArray = missionData.puzzle;
			break;
		case MissionPostman.MissionType.special:
			groupDataArray = missionData.special;
			break;
		case MissionPostman.MissionType.training:
			groupDataArray = missionData.training;
			break;
		default:
			groupDataArray = missionData.special;
			break;
		}
		
		missionList.Clear();
		// Only opened groups are listed, then reversed so the last opened one in the array becomes
		// row 0. For example, opened groups A, B, C display as C, B, A.
		for(int i = 0; i < groupDataArray.Length; i++)
		{
			if(groupDataArray[i].isOpened())
			{
				missionList.Add(groupDataArray[i]);
			}
		}
		missionList.Reverse();
		
		// The row count follows the filtered list, and the vertical scroll bar is reset to 0 on
		// every rebuild.
		wrapContent.rowCount = missionList.Count;
		wrapContent.onUpdateItem = onWrapItemUpdate;
		wrapContent.Start();		
		wrapContent.dragScrollView.scrollView.verticalScrollBar.value = 0; 		
	}
	
	void onClickMissionButton(LobbyMidButton button)
	{
		LobbyManager lm = LobbyManager.instance;
		
		LobbyMissionButton missionButton = button as LobbyMissionButton;
		PlayerMissionData.MissionGroupData groupData = missionButton.getGroupData();
		NGUITools.PlaySound(lm.audioClipConfirm);
		
		// 判断是否开启
		if(groupData.rankLimit > PlayerPostman.instance.playerData.rank)
		{
			// Entry is blocked when the group's rank limit exceeds the player's rank. For example,
			// a limit of 10 with rank 8 is blocked, while equal rank passes. The limit fills {num}
			// in the message.
			List<ButtonInfo> bis = new List<ButtonInfo>();
			bis.Add(lm.dialogController.okThenCloseButton(null));
			lm.dialogController.showSmallDialog(
				DCLocalization.instance.Get("dialog_msg_not_enough_rank").Replace("{num}", groupData.rankLimit.ToString()), 
				bis, true);
			return;
		}

		// The chosen group is stored in DataCenter under "current group data" before the sub
		// missions page is opened.
		setCurrentGroupData(groupData);
		lm.changePage(lm.getPage("sub missions"));
	}
	
	/// <summary>
	/// Opened groups of the current type, in display order. Row indexes from the wrap content index
	/// into this list directly.
	/// </summary>
	List<PlayerMissionData.MissionGroupData> missionList = new List<PlayerMissionData.MissionGroupData>();
	
	void onWrapItemUpdate(GameObject o,int index,int rowIndex)
	{	
		// Ignores rows outside the list, so missionList is never indexed out of range.
		if(rowIndex < 0 || rowIndex >= wrapContent.rowCount)
			return;
		
		LobbyMissionButton button = o.GetComponent<LobbyMissionButton>();
		button.useGroupData(missionList[rowIndex], getCurrentMissionType());
		button.onClickButton = onClickMissionButton;
	}
	
	IEnumerator showMissionList()
	{
		
		LobbyManager lm = LobbyManager.instance;
		
		showTitleBar();
		
		yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
	}
	
	public MissionPostman.MissionType getCurrentMissionType()
	{
		// Reads the current type from the shared DataCenter, with mission as the default when
		// nothing is set yet.
		return (MissionPostman.MissionType)Nomads.DataCenter.DefaultCenter().getData("current mission type", MissionPostman.MissionType.mission);
	}
	
	private void setCurrentMissionType(MissionPostman.MissionType missionType)
	{
		Nomads.DataCenter.DefaultCenter().setData("current mission type", missionType);
	}
	
	public PlayerMissionData.MissionGroupData getCurrentGroupData()
	{
		return Nomads.DataCenter.DefaultCenter().getData("current group data") as PlayerMissionData.MissionGroupData;
	}
	
	private void setCurrentGroupData(PlayerMissionData.MissionGroupData data)
	{
		Nomads.DataCenter.DefaultCenter().setData("current group data", data);
	}
	
	public PlayerMissionData.MissionData getCurrentMissionData()
	{
		return Nomads.DataCenter.DefaultCenter().getData("current mission data") as PlayerMissionData.MissionData;
	}
	
	public void setCurrentMissionData(PlayerMissionData.MissionData data)
	{
		Nomads.DataCenter.DefaultCenter().setData("current mission data", data);
	}
	
	private MissionPostman.MissionType getNextMissionType(MissionPostman.MissionType current)
	{
		// The modulo cycle relies on enum values running from 0 to the count minus 1. For example,
		// with four types, type 3 wraps to (3+1)%4 = 0.
		int totalTypes = System.Enum.GetNames(typeof(MissionPostman.MissionType)).Length;
		MissionPostman.MissionType nextType = current;
		for(int step = 0; step < totalTypes; step++)
		{
			nextType = (MissionPostman.MissionType)(((int)nextType + 1) % totalTypes);
		
			PlayerMissionData.MissionGroupData[] groupsData = getGroupData(nextType);
		
			// 没有可玩的章节，尝试去下一个
			if(groupsData == null)
			{
				// The search stops after one full cycle. Once the current type is reached again,
				// it is checked like any other type.
				continue;
			}
		
			// 有可玩的章节，则返回这个新的章节
			for(int i = 0; i < groupsData.Length; i++)
			{
				// One opened group is enough to choose this type.
				if(groupsData[i].isOpened())
				{
					return nextType;
				}
			}
		
			// 有章节但不可玩，去下一个
		}
		// Reached when no type, the current one included, has an opened group.
		return current;
	}
	
	private PlayerMissionData.MissionGroupData[] getGroupData(MissionPostman.MissionType type)
	{
		PlayerMissionData currData = MissionPostman.instance.getPlayerMissionData();
		// Without mission data no type has groups, so getNextMissionType skips every type and
		// returns the current one.
		if(currData == null)
		{
			return null;
		}
		
		switch(type)
		{
		case MissionPostman.MissionType.puzzle:
			return currData.puzzle;
		case MissionPostman.MissionType.special:
			return currData.special;
		case MissionPostman.MissionType.mission:
			return currData.mission;
		case MissionPostman.MissionType.training:
			return currData.training;
		default:
			return currData.mission;
		}
	}
}

/*
 * Caches the player's mission data and builds the mission requests, using one expiry rule.
 * requestPlayerMissionData fetches only when isMissionDataExpired says so. playMission and
 * verifyResult both call expireMissionData when they succeed, so the next request fetches fresh
 * data. getGroupTag and getMissionTag turn the achievement arrays in PlayerPostman's player data
 * into the New, Clear or None badge shown for a group or mission. verifyBattleResult encodes the
 * collected chests as strings and merges the returned player data into PlayerPostman.
 */
using System.Collections;
using System.Collections.Generic;

public class MissionPostman {
	#region singleton
	private static MissionPostman mInstance;

	public static MissionPostman instance {
		get {
			if (mInstance == null) {
				mInstance = new MissionPostman();
			}

			return mInstance;
		}
	}
	#endregion

	//////////////////////////////////////////////////////////////////////////
	#region member variables
	private PlayerMissionData _missionData;
	//////////////////////////////////////////////////////////////////////////
	#endregion
	
	public void requestPlayerMissionData(System.Action<PlayerMissionData> onSuccess, APIPostman.OnFail onFail) {
		// Returns the cached object synchronously when it has not expired, so onSuccess can run
		// before this method returns.
		if (isMissionDataExpired()) {
			Hashtable param = new Hashtable();
			APIPostman.instance.send<PlayerMissionData>("mission/getMissionData", param, (response) => {
				_missionData = response.result;
				onSuccess(_missionData);
			}, onFail);
		} else {
			onSuccess(_missionData);
		}
	}
	
	public PlayerMissionData getPlayerMissionData() {
		return _missionData;
	}
	
	/// <summary>
	/// Lets PlayerPostman.getPlayerFullData install mission data that arrived alongside the player
	/// data without a separate request.
	/// </summary>
	public void updatePlayerMissionData(PlayerMissionData missionData) {
		_missionData = missionData;
	}
	
	public void requestPlayMission(string missionType, string groupId, string missionId, System.Action<string, DungeonData> onSuccess, APIPostman.OnFail onFail) {
		// A companionId of -1 and a null supportLeader are passed when the caller names no
		// companion or support leader.
		requestPlayMission(missionType, groupId, missionId, -1, null, onSuccess, onFail);
	}

	public void requestPlayMission(string mType, string gId, string mId, int companionId, string supportLeader, System.Action<string, DungeonData> onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("string missionType", mType);
		param.Add("string groupId", gId);
		param.Add("string missionId", mId);
		// Puzzle missions send neither companionId nor supportLeader. Every other type always
		// sends both keys, even with the -1 or null defaults.
		if (mType != "puzzle") {
			param.Add("int companionId", companionId);
			param.Add("string supportLeader", supportLeader);
		}

		APIPostman.instance.send<ServerDungeonData>("mission/playMission", param, (response) => {
			expireMissionData();
			onSuccess(response.result.battleId, response.result.dungeonData);
		}, onFail);
	}
	
	/// <summary>
	/// Both dungeonData.dropChest and dungeonData.specialChest are encoded by parseChestStatus. A
	/// null or empty array yields null, and the matching "drop" or "special" key is then left out
	/// of the request entirely. The reward dictionary goes to onSuccess only after the returned
	/// player has been merged into PlayerPostman.
	/// </summary>
	public void verifyBattleResult(BattlefieldData battlefieldData, System.Action<Dictionary<string, RewardData>> onSuccess, APIPostman.OnFail onFail) {
		string battleId = battlefieldData.battleId;
		BattlefieldData.BattleStatus status = battlefieldData.status;
		string drop = parseChestStatus(battlefieldData.dungeonData.dropChest);
		string special = parseChestStatus(battlefieldData.dungeonData.specialChest);
		Hashtable param = new Hashtable();
		param.Add("string battleId", battleId);
		param.Add("string status", status.ToString());
		if (!string.IsNullOrEmpty(drop)) {
			param.Add("string drop", drop);
		}
		if (!string.IsNullOrEmpty(special)) {
			param.Add("string special", special);
		}
		APIPostman.instance.send<ServerBattleRewardData>("mission/verifyResult", param, (response) => {
			expireMissionData();
			ServerBattleRewardData reward = response.result;
			PlayerPostman.instance.updatePlayerData(reward.player);
			onSuccess(reward.reward);
		}, onFail);
	}
	
	public void requestRedraw(string battleId, System.Action<int> onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("string battleId", battleId);
		APIPostman.instance.send<int>("mission/battleRedraw", param, (response) => {
			onSuccess(response.result);
		}, onFail);
	}

	// 狀態標籤區
	public enum MissionType {
		mission,
		special,
		training,
		puzzle,
	}

	public enum ButtonTag {
		None,
		New,
		Clear,
	}

	/// <summary>
	/// Requires player data and its _achievement to be loaded. A group with no achievement array,
	/// or with no record for this groupId, is New. It is Clear only when the record's allPassed is
	/// set, and None otherwise.
	/// </summary>
	public ButtonTag getGroupTag(MissionType missionType, string groupId) {
		PlayerData p = PlayerPostman.instance.playerData;
		AchievementData.MissionAchievementData[] a = null;
		switch (missionType) {
		case MissionType.mission:
			a = p._achievement.mission;
			break;
		case MissionType.puzzle:
			a = p._achievement.puzzle;
			break;
		case MissionType.special:
			a = p._achievement.special;
			break;
		case MissionType.training:
			a = p._achievement.training;
			break;
		}

		if (a == null) {
			return ButtonTag.New;
		}

		AchievementData.MissionAchievementData target = null;
		for (int i=0; i<a.Length; i++) {
			if (a[i].groupId == groupId) {
				target = a[i];
				break;
			}
		}
		
		if (target == null) {
			return ButtonTag.New;
		}
		
		if (target.allPassed) {
			return ButtonTag.Clear;
		} else {
			return ButtonTag.None;
		}
	}

	public ButtonTag getMissionTag(MissionType missionType, string groupId, string missionId) {
		PlayerData p = PlayerPostman.instance.playerData;
		AchievementData.MissionAchievementData[] a = null;
		switch (missionType) {
		case MissionType.mission:
			a = p._achievement.mission;
			break;
		case MissionType.puzzle:
			a = p._achievement.puzzle;
			break;
		case MissionType.special:
			a = p._achievement.special;
			break;
		case MissionType.training:
			a = p._achievement.training;
			break;
		}
		
		if (a == null) {
			return ButtonTag.New;
		}
		
		AchievementData.MissionAchievementData target = null;
		for (int i=0; i<a.Length; i++) {
			if (a[i].groupId == groupId) {
				target = a[i];
				break;
			}
		}
		
		if (target == null) {
			return ButtonTag.New;
		}
		
		// The passed list is checked before played, so a mission found in both lists is Clear. A
		// mission that is in neither list, even inside a known group, falls through to New.
		if (target.passed != null) {
			for (int j=0; j<target.passed.Length; j++) {
				if (target.passed[j] == missionId) {
					return ButtonTag.Clear;
				}
			}
		}
		
		if (target.played != null) {
			for (int k=0; k<target.played.Length; k++) {
				if (target.played[k] == missionId) {
					return ButtonTag.None;
				}
			}
		}

		return ButtonTag.New;
	}

	//////////////////////////////////////////////////////////////////////////
	#region helper function
	
	private string parseChestStatus(DungeonData.ChestData[] chestData) {
		// Each chest maps to "1" when got and "0" otherwise, joined with commas. For example,
		// three chests with got true, false, true give "1,0,1".
		if (chestData == null || chestData.Length == 0) {
			return null;
		}
		
		string[] temp = new string[chestData.Length];
		for (int i=0; i<chestData.Length; i++) {
			temp[i] = chestData[i].got ? "1" : "0";
		}
		
		return string.Join(",", temp);
	}

	public bool isMissionDataExpired() {
		if (_missionData == null) {
			return true;
		}

		// Uses >= so that expireMissionData, which sets expired to the current time, makes this
		// return true at once. Missing data also counts as expired, so the first request always
		// fetches.
		return Authentication.instance.getNow() >= _missionData.expired;
	}

	private void expireMissionData() {
		if (_missionData != null) {
			_missionData.expired = Authentication.instance.getNow();
		}
	}
	//////////////////////////////////////////////////////////////////////////
	#endregion
}

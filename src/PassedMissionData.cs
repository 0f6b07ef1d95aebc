/*
 * Records which missions were played or passed within each mission group, keyed by group ID. The
 * write methods create the dictionary, the group entry and its ID array lazily. They append an ID
 * only when it is absent, so each ID appears at most once per array. The queries return false at
 * whichever level data is missing. A group's passed flag can only be set to true, never cleared.
 */
using System;
using System.Collections.Generic;

using JsonFx.Json;

public class PassedMissionData : JsonData<PassedMissionData>
{
	public class GroupState {
		public bool passed;
		public string[] playedMissions;
		public string[] passedMissions;
	}
	public Dictionary<string, GroupState> groups;
	
	// 玩過該任務
	public void playMission(string groupId, string missionId){
		if(groups == null){
			groups = new Dictionary<string, GroupState>();
		}
		
		// 如果不存在該任務組合成就，在之中建立
		if(!groups.ContainsKey(groupId)){
			groups.Add(groupId, new GroupState());
		}
		
		// 如果不存在之前 playd mission
		if(groups[groupId].playedMissions == null){
			groups[groupId].playedMissions = new string[]{};
		}
		
		// Arrays can't grow, so the array is copied to a list, extended, and written back only
		// when the ID is new.
		List<string> missions = new List<string>(groups[groupId].playedMissions);
		// 如果 missionId 不在玩過之中
		if(!missions.Contains(missionId)){
			// 記錄之
			missions.Add(missionId);
			groups[groupId].playedMissions = missions.ToArray();
		}
	}
	
	// 任務過關
	public void passMission(string groupId, string missionId, bool isCleared){
		if(groups == null){
			groups = new Dictionary<string, GroupState>();
		}

		// 如果不存在該任務組合成就，在之中建立
		if(!groups.ContainsKey(groupId)){
			groups.Add(groupId, new GroupState());
		}
		
		// 如果不存在之前 passd mission
		if(groups[groupId].passedMissions == null){
			groups[groupId].passedMissions = new string[]{};
		}
		
		// The mission ID is stored even when isCleared is false; clearing the group is tracked
		// separately by the flag below.
		List<string> missions = new List<string>(groups[groupId].passedMissions);
		// 如果 missionId 不在過關之中
		if(!missions.Contains(missionId)){
			// 記錄之
			missions.Add(missionId);
			groups[groupId].passedMissions = missions.ToArray();
		}
			
		if (isCleared)
		{
			// No code path resets this flag, so once a group is cleared it stays cleared.
			groups[groupId].passed = true;
		}
	}
	
	public bool isGroupPlayed(string groupId)
	{
		if (groups != null) 
		{
			// True for any existing group entry, including one created only by passMission.
			return groups.ContainsKey(groupId);
		}
		
		return false;
	}
	
	public bool isGroupPassed(string groupId){
		if(groups!=null && groups.ContainsKey(groupId)){
			return groups[groupId].passed;
		}
		return false;
	}

	public bool isMissionPlayed(string groupId, string missionId){
		if(groups==null){
			return false;
		}

		if(!groups.ContainsKey(groupId)){
			return false;
		}

		if(groups[groupId].playedMissions==null){
			return false;
		}
		
		return Array.IndexOf(groups[groupId].playedMissions, missionId)>=0;
	}
	
	public bool isMissionPassed(string groupId, string missionId){
		if(groups==null){
			return false;
		}

		if(!groups.ContainsKey(groupId)){
			return false;
		}

		if(groups[groupId].passedMissions==null){
			return false;
		}
		
		// Exact string match on the ID; a null array was already treated as not passed.
		return Array.IndexOf(groups[groupId].passedMissions, missionId)>=0;
	}
}

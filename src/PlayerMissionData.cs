/*
 * Mission catalogue split into groups by type. Each group can be limited to date windows and can
 * carry timed events. getComputedMissionData returns the base missions outside an event. During an
 * event it returns copies whose stamina comes from the event's "stamina" override where one
 * exists. Window and event checks use DateTime.UtcNow directly, inclusive at both ends.
 * getMissionGroupData maps "mission", "puzzle" and "special"; any other key, "training" included,
 * gives null.
 */
using System;
using System.Collections.Generic;

using JsonFx.Json;

public class PlayerMissionData : JsonData<PlayerMissionData>
{
	public class MissionData {
		public string missionId;
		public string missionName;
		public int stamina;
		public string keeperId;
		public string keeperDesc;
		
		public MissionData () {
			// Defaults apply to any mission whose JSON omits keeper fields.
			keeperId = "1";
			keeperDesc = "keeper_description_1_1";
		}
	}

	public class MissionGroupData {
		public string groupId;
		public string groupName;
		public MissionData[] subMissions;
		public int rankLimit;
		public LobbyMissionButton.IconStyle buttonStyle;
		
		public bool limitedTime;
		public Dictionary<string,DateTime>[] date;
		public MissionEvent[] events;

		public MissionData[] getComputedMissionData(){
			// get event
			MissionEvent me = getCurrentEvent();
			
			// not at event
			if(me==null){
				// Returns the stored array itself, so changes made by callers alter the base data.
				return subMissions;
			}
			
			// compute Mission
			MissionData[] data = new MissionData[subMissions.Length];
			for(int i = 0; i < subMissions.Length ; i ++){
				data[i] = new MissionData();
				string id = subMissions[i].missionId;
				
				data[i].missionId = id;
				data[i].missionName  = subMissions[i].missionName;
				data[i].keeperId = subMissions[i].keeperId;
				data[i].keeperDesc = subMissions[i].keeperDesc;
				
				// check event
				if(me.subMissions.ContainsKey(id) && 
				   me.subMissions[id].outer!=null &&
				   me.subMissions[id].outer.ContainsKey("stamina")){
					
					// With base stamina 10 and an event override of 5, this copy reports 5;
					// missions without an override keep 10.
					data[i].stamina = me.subMissions[id].outer["stamina"];
				}
				else{
					data[i].stamina = subMissions[i].stamina;
				}
			}

			return data;
		}

		public bool isOpened(){
			if(limitedTime){
				// Unlimited groups are always open; limited ones are open only inside a date
				// window.
				return getCurrentOpenDate() != null;
			}
			
			return true;
		}
		
		private Dictionary<string,DateTime> getCurrentOpenDate(){
			if(limitedTime){
				if(date != null){
					DateTime now = System.DateTime.UtcNow;
					for(int i = 0 ; i < date.Length ; i ++){
						// Each window needs both "startDate" and "endDate" keys; the first window
						// containing now is returned.
						if(now.CompareTo(date[i]["startDate"])>=0 &&
						   now.CompareTo(date[i]["endDate"])<=0){
							return date[i];
						}
					}
				}
				
				return null;
			}
			
			return null;
		}

		// return -1 means unlimitedTime
		// return 0 no data find
		public int getRemainOpenSeconds(){
			if(limitedTime){
				Dictionary<string, DateTime> data = getCurrentOpenDate();
				if(data == null){
					return 0;
				}
				
				// Seconds left in the current window, rounded to the nearest whole second.
				return Convert.ToInt32((data["endDate"]-System.DateTime.UtcNow).TotalSeconds);
			}
			else{
				return -1;
			}
		}
		
		public MissionEvent getCurrentEvent(){
			if(events == null){
				return null;
			}
			
			DateTime now = System.DateTime.UtcNow;
			for(int i = 0 ; i < events.Length ; i ++){
				// The first event whose range contains now wins if ranges overlap.
				if(now.CompareTo(events[i].startDate)>=0 &&
				   now.CompareTo(events[i].endDate)<=0){
					return events[i];
				}
			}
			
			return null;
		}
	}
	
	public class MissionEvent {
		public string name;
		public DateTime startDate;
		public DateTime endDate;
		public Dictionary<string, SubMissionEvent> subMissions;
	}

	public class SubMissionEvent{
		public Dictionary<string,int> outer;
	}

    public DateTime expired;
	public MissionGroupData[] mission;
	public MissionGroupData[] puzzle;
	public MissionGroupData[] special;
	public MissionGroupData[] training;

	public MissionGroupData[] getMissionGroupData(string missionType){
		if(missionType == "mission"){
			return mission;
		}
		if(missionType == "puzzle"){
			return puzzle;
		}
		if(missionType == "special"){
			return special;
		}
		return null;
	}
}

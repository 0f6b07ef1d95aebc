/*
 * Friend list data that counts as expired 30 seconds after construction on Authentication's clock.
 * CompanionCandidates is a separate friends-and-strangers list that expires after 20 seconds. Its
 * isStranger does a linear scan of friends by display ID. Finalizers on both classes null their
 * array fields.
 */
using System;
using JsonFx.Json;

public class RelationshipData
{
	public class CompanionData {
		public PlayerInfoData player;
		public DateTime createAt;
		public bool favorite;
		public bool available;
		
		public bool isStranger;
		public CompanionData(){
			// Entries start as non-strangers unless set otherwise.
			isStranger = false;
		}
	}
	
	public class CompanionCandidates {
		public CompanionData[] friends;
		public PlayerInfoData[] strangers;
		public DateTime expired;
		
		public CompanionCandidates(){
			expired = Authentication.instance.getNow ();
			expired = expired.AddSeconds (20);
		}
		
		public bool isExpired () {
			return Authentication.instance.getNow()>=expired;
		}
		
		// check is stranger
		public bool isStranger(int displayId){
			// check all friends
			for(int i = 0 ; i < friends.Length ; i ++){
				if(friends[i].player.displayId == displayId){
					return false;
				}
			}
			
			// true when not friends
			return true;
		}
		
		~CompanionCandidates(){
			friends = null;
			strangers = null;
		}
	}
	
	public CompanionData[] friends;
	public int friendLimit;
	public int extendTimes;

	public DateTime expired;
	
	public RelationshipData(){
		expired = Authentication.instance.getNow ();
		expired = expired.AddSeconds (30);
	}
	
	public bool isExpired () {
		return Authentication.instance.getNow()>=expired;
	}
	
	~RelationshipData(){
		friends = null;
	}
}

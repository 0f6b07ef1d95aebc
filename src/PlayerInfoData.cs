/*
 * Public profile of another player. It builds dialog titles of name, localized rank and either the
 * formatted display ID or a stranger mark. getSupportLeader picks one supportLeader entry at
 * random on the first call and returns that same entry on every later call.
 */
using System;
using UnityEngine;

public class PlayerInfoData
{
	public int displayId;
	public string playerName;
	public int rank;
	public DateTime lastTokenTime;
	public string[] supportLeader;
	
	private int randomSupport = -1;
	
	public string dialogTitleText(){
		string title = playerName+"\n";
		title += DCLocalization.instance.Get("friend_rank").Replace("{num}", rank.ToString())+"\n";
		title += PlayerData.getDisplayId(displayId);
		return title;
	}
	
	public string dialogTitleTextStranger(){
		DCLocalization l10n = DCLocalization.instance;
		string title = playerName+"\n";
		title += l10n.Get("friend_rank").Replace("{num}", rank.ToString())+"\n";
		title += l10n.Get("stranger_mark_in_dialog");
		return title;
	}
	
	public string getSupportLeader(){
		if(randomSupport<0){
			// Integer Random.Range excludes the maximum, so the index lies in [0, Length); the
			// choice is cached in randomSupport.
			randomSupport = UnityEngine.Random.Range(0, supportLeader.Length);
		}
		return supportLeader[randomSupport];
	}
}

/*
 * Drives the lobby's bottom tab bar by marking one tab selected and the rest not, switching all
 * tabs on or off, and sliding the frame between two positions. The TabNames order must match the
 * tabs array, because selectTab uses the enum value as the array index.
 */
using UnityEngine;

public class LobbyBottomFrame : DCBase
{
	public enum TabNames {
		Dungeon,
		Team,
		Chesspieces,
		Friends,
		Gem,
		Preference,
		None,
	}

	public Vector3 inactivePosition;
	public Vector3 activePosition;
	public LobbyBottomTab[] tabs;

	private float animateDuration = 0.4f;
	
	public int selectTab(LobbyBottomFrame.TabNames tabName){
		int index = (int)tabName;
		for(int i = 0 ; i < tabs.Length ; i ++){
			// An index past the last tab, such as None when there are fewer tabs, matches nothing,
			// so every tab ends up deselected.
			if(i==index){
				tabs[i].selected = true;
			}else{
				tabs[i].selected = false;
			}
		}
		return index;
	}
	
	public void disableAllTabs(){
		for(int i = 0 ; i < tabs.Length ; i ++){
			tabs[i].disabled = true;
		}
	}
	
	public void enableAllTabs(){
		for(int i = 0 ; i < tabs.Length ; i ++){
			tabs[i].disabled = false;
		}
	}
	
	public float show(){
		TweenPosition tp = DCTweenPosition.Begin(gameObject, animateDuration, activePosition);
		tp.method = UITweener.Method.EaseOut;
		// The duration is returned so callers can wait for the 0.4 s ease-out slide to finish.
		return animateDuration;
	}
	
	public float hide(){
		TweenPosition tp = DCTweenPosition.Begin(gameObject, animateDuration, inactivePosition);
		tp.method = UITweener.Method.EaseOut;
		return animateDuration;
	}
}

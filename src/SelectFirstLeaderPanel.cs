/*
 * Shows the three starting leaders in a centered carousel and lets the player confirm one.
 * Centering drives the state. The arrows only recenter avatarCenter, and the onCenter callback set
 * in Start parses the centered child's name as an index into idMapping. changeLeader then redraws
 * the labels, stars, art and page dots for that index. The select button opens a large
 * confirmation dialog for the current leader and, on confirm, hides it and passes the leader id to
 * onConfirmLeader.
 */
using System.Collections.Generic;
using Nomads;
using UnityEngine;
using System;

public class SelectFirstLeaderPanel : DCBase {
	public UIPanel descPanel;
	public UISprite artist;
	public UISprite typeIcon;
	public UISprite combatIcon;
	public UISprite attrIcon0;
	public UISprite attrIcon1;
	
	public UILabel orderLabel;
	public UILabel nameLabel;
	public UILabel limitLabel;
	public UILabel attrLabel0;
	public UILabel attrLabel1;
	
	public UITable descriptionTable;
	public UITable starTable;
	public UIScrollBar descriptionScrollBar;
	public UICenterOnChild avatarCenter;
	public UISprite[] pageNavigations;
	/// <summary>
	/// Optional listener; it is checked for null before it is called.
	/// </summary>
	public Action<string> onConfirmLeader;
	
	string[] idMapping = new string[] {
		"hero_1",
		"hero_2",
		"hero_3",
	};
	int currentIndex;
	
	#region UI Event
	
	public void onClickSelectButton() {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		// Read when the dialog opens, so the id passed on confirm is the one the dialog describes,
		// even if the carousel moves.
		string leaderId = idMapping[currentIndex];
		
		ButtonInfo okButton = new ButtonInfo();
		okButton.buttonText = l10n.Get("dialog_btn_ok");
		okButton.buttonColor = Dialog.ButtonColor.Red;
		okButton.callback = () => {
				lm.dialogController.hideTopDialogThen(() => { 
						if(onConfirmLeader != null) {
							onConfirmLeader(leaderId);
						}
				});
		};
		
		List<ButtonInfo> okCloseButtonList = new List<ButtonInfo>();
		okCloseButtonList.Add(okButton);
		okCloseButtonList.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
		
		ChessmanData cdata = ResourceLoader.instance.getChessmanData (leaderId);
		
		// The description key is built from the index; for example, index 2 reads
		// tutorial_3_leader_desc_2.
		lm.dialogController.showLargeDialog(cdata, l10n.Get(cdata.name) + "\n\n", l10n.Get("tutorial_3_leader_desc_" + currentIndex), okCloseButtonList);
	}
	
	/// <summary>
	/// Raises the click left arrow event.
	/// </summary>
	public void onClickLeftArrow() {
		// Adding 5 before the modulo steps back one place with wraparound and keeps the value
		// non-negative: 0 gives 2, 1 gives 0, 2 gives 1. The order of the children must match
		// idMapping.
		int leftIdx = (currentIndex + 5) % 3;
		Transform left = avatarCenter.transform.GetChild(leftIdx);
		avatarCenter.CenterOn(left);
	}
	
	/// <summary>
	/// Raises the click right arrow event.
	/// </summary>
	public void onClickRightArrow() {
		// Steps forward with wraparound: 0 gives 1, 1 gives 2, 2 gives 0.
		int rightIdx = (currentIndex + 1) % 3;
		Transform right = avatarCenter.transform.GetChild(rightIdx);
		avatarCenter.CenterOn(right);
	}	
	
	#endregion
	#region Monobehaviour
	
	void Start() {
		// Set before changeLeader(0), so every later recentering goes through onLeaderCenter.
		avatarCenter.onCenter = this.onLeaderCenter;
		
		changeLeader(0);
	}
	
	#endregion
	#region Private Function
	
	void onLeaderCenter(GameObject o) {
		int index = 0;
		// Child names must be the digits 0 to 2 to map onto idMapping; a non-numeric name falls
		// back to the first leader.
		if(int.TryParse(o.name, out index)) {
			changeLeader(index);
		} else {
			changeLeader(0);
		}
	}
	
	void changeLeader(int index) {
		currentIndex = index;
		
		// Get leader chesspiece
		string key = idMapping[currentIndex];
		ChessmanData chessmanData = ResourceLoader.instance.getChessmanData(key);
		Chessman c = ChessmanFactory.instance.resetInfoChessman(chessmanData);
		
		DCLocalization l10n = DCLocalization.instance;
		
		for(int i = 0; i < pageNavigations.Length; ++i) {
			// Exactly one dot is marked selected: the one at currentIndex.
			pageNavigations[i].spriteName = i == currentIndex ? "slider selected" : "slider";
		}
		
		orderLabel.text = l10n.Get("chesspiece_display_id").Replace("{num}", c.displayId);
		nameLabel.text = l10n.Get(c.nameKey);
		DetailRenderer.setupStars(c.rarity, starTable);     			
		artist.spriteName = string.Format("artist {0}", c.artist);
		artist.MakePixelPerfect();
		
		DetailRenderer.createDescription(   c, descriptionTable, descriptionScrollBar);
		DetailRenderer.setLabelAndIcon(     c, limitLabel, typeIcon, combatIcon, attrIcon0, attrIcon1, attrLabel0, attrLabel1);
	}
	
	#endregion
}

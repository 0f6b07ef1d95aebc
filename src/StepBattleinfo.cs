/*
 * A step that toggles the display of a battlefield chessman's action area. The first enter gathers
 * points from each IUnitCombat component and shows an action flag at every point. A later enter
 * while the area is marked shown only clears the mark, so clicks alternate. leave and quit hide
 * the flags, and quit also resets the mark. init must supply the chessman before the step begins.
 * getDescription builds battle text from the chessman's components and conditions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Nomads;

public class StepBattleinfo : Step
{

	protected Chessman _chessman;
	protected List<GamePlayFlag> actionFlagList;
	protected bool isActionAreaShowed;
	protected GameObject _chessmanInDialog;
	
	public StepBattleinfo() {
	}
	
	/// <summary>
	/// Returns true only while no action area is marked as shown.
	/// </summary>
	public override bool isStart() {
		return !isActionAreaShowed;
	}
	
	public override string stepName() {
		return "StepBattleinfo";
	}
	
	public override void enter() {
		List<Vector3> area = getActionArea();
		
		// An enter while the area is marked shown just flips the mark, and nothing is drawn. An
		// empty or null area also leaves it unmarked and plays no sound.
		if (isActionAreaShowed) {
			isActionAreaShowed = false;
		} else if (area == null || area.Count == 0) {
			isActionAreaShowed = false;
		} else {
			isActionAreaShowed = true;
			showActionArea(area);
			GamePlayManager.instance.playConfirmSound();
		}
	}
	
	public override void leave(Step nextStep) {
		GamePlayManager.instance.prefabCenter.hideGamePlayFlags(actionFlagList);
	}
	
	public override void quit() {
		isActionAreaShowed = false;
		var gm = GamePlayManager.instance;
		gm.prefabCenter.hideGamePlayFlags(actionFlagList);
	}
	
	/// <summary>
	/// Returns null when the chessman has no combat components. Otherwise it returns the first
	/// component's list, extended by AddRange with each later component's points.
	/// </summary>
	protected List<Vector3> getActionArea() {
		List<Vector3> result = null;
		List<IUnitCombat> actions = _chessman.getComponents<IUnitCombat>();
		if (actions != null) {
			for (int i = 0, i_max = actions.Count; i < i_max; ++i) {
				if (result == null) {
					result = actions[i].getActionArea(_chessman.point);
				} else {
					result.AddRange(actions[i].getActionArea(_chessman.point));
				}
			}
		}
		return result;
	}
	
	protected void showActionArea(List<Vector3> actionArea) {
		var gm = GamePlayManager.instance;
		// One flag is requested per point, so flags and points pair up by index. Each flag is
		// animated from the chessman's own board position to its point.
		actionFlagList = gm.prefabCenter.getGamePlayFlags(actionArea.Count, GamePlayFlag.Style.Action);
		GamePlayFlag actionFlag;
		Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point, 0.0f);
		
		for (int i = 0, i_max = actionArea.Count; i < i_max; ++i) {
			actionFlag = actionFlagList[i];
			actionFlag.point = actionArea[i];
			gm.uiController.showActionFlag(actionFlag.gameObject, fromPosition, gm.bf.pointToLocalPosition(actionFlag.point, 0.0f));
		}
	}
	
	protected string getDescription() {
		List<string> component = new List<string>();
		string componentString;

		var cComponent = _chessman.componentFolder.GetComponents<ChessmanComponent>();
		if (cComponent != null) {
			for (int i = 0; i < cComponent.Length; ++i) {
				componentString = getText(cComponent[i]);
				if (!String.IsNullOrEmpty(componentString)) {
					component.Add(componentString);
				}
			}
		}
		
		var conditions = _chessman.cm.getConditions();
		if (conditions != null) {
			for (int j = 0, j_max = conditions.Count; j < j_max; ++j) {
				componentString = getText(conditions[j]);
				if (!String.IsNullOrEmpty(componentString)) {
					component.Add(componentString);
				}
			}
		}
		
		// Entries are joined with a blank line between them; for example, two addons give
		// "T1\nD1\n\nT2\nD2". When nothing was collected, the localized "battleinfo_nothing" text
		// is used instead.
		var result = String.Join("\n\n", component.ToArray());
		
		if (String.IsNullOrEmpty(result)) {
			result = DCLocalization.instance.Get("battleinfo_nothing");
		}
		
		return result;
	}
	
	/// <summary>
	/// The title gets a trailing newline only when present. An addon with only a description yields
	/// just the description, and one with neither yields an empty string that the caller skips.
	/// </summary>
	protected string getText(IAddon addon) {
		string result = String.Empty;
		string title = addon.getBattleTitle();
		string description = addon.getBattleDescription();
		if (!String.IsNullOrEmpty(title)) {
			result = result + title + "\n";
		}
		if (!String.IsNullOrEmpty(description)) {
			result = result + description;
		}
		return result;
	}
	
	public void init(Chessman chessman) {
		_chessman = chessman;
	}
	
	private void OnDestroy () {
		_chessman = null;
	}
}

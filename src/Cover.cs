/*
 * Raises a chessman's maximum HP only while a unit carrying a given tag is near it. The tag starts
 * as a fixed key and may be replaced by the "tag" parameter. Activation hooks battlefield enter
 * and leave events and the "on unit position change" notification. Each of these reruns checkUnits
 * to refresh targetTagExist and then calls the chessman's updateMaxHp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Nomads;

public class Cover : ExtraHp, IGPEventHandler {
	/// <summary>
	/// Result of the last checkUnits call; updateMaxHp reads it instead of scanning the board.
	/// </summary>
	protected bool targetTagExist;

	protected string targetTagName = "tag_may_jasmine_cocoa";
	
	public override int getWeight() {
		return 103;
	}
	
	public override string getBattleTitle() {
		string format = DCLocalization.instance.Get("battleinfo_cover_title");
		return format.Replace("{num}", additionMaxHp.ToString());
	}
	
	public override string getBattleDescription() {
		DCLocalization locale = DCLocalization.instance;
		
		// The localized tag name is wrapped by the "tag_format" pattern and fills the {tag} slot
		// of the description.
		string tagName = string.Format(locale.Get("tag_format"), locale.Get(targetTagName));
		
		string format = locale.Get("battleinfo_cover_desc");
		return format.Replace("{num}", additionMaxHp.ToString()).Replace("{tag}", tagName);
	}
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		
		if (_conditionData.param != null && _conditionData.param.ContainsKey("tag")) {
			targetTagName = _conditionData.param["tag"];
		}
	}
	
	protected override void _activate() {	
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
		gm.eventCenter.register(ChessmanComponent.Type.LeaveBattlefield, this);
		
		NotificationCenter.DefaultCenter().onNotification("on unit position change", null,onUnitPositionChange);
		
		// Runs before base._activate, whose max HP refresh needs the flag already current.
		checkUnits();
		
		base._activate();
	}
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
		gm.eventCenter.unregister(ChessmanComponent.Type.LeaveBattlefield, this);
		
		NotificationCenter.DefaultCenter().offNotification("on unit position change", onUnitPositionChange);
		
		base._deactivate();
	}
	
	public override float updateMaxHp(float oldMaxHp) {
		if (targetTagExist) {
			return oldMaxHp + additionMaxHp;
		} else {
			return oldMaxHp;
		}
	}
	
	public bool onUnitPositionChange(string notification,object sender ,Dictionary<string, object> moreInfo ){
		checkUnits();
		_chessman.updateMaxHp();
		return true;
	}
	
	public IEnumerator onReceiveEvent(GPEvent e) {
		// A chessman with no HP left ignores these events.
		if (_chessman.hp > 0) {
			checkUnits();
			_chessman.updateMaxHp();
		}
		yield return null;
	}
	
	private void checkUnits() {
		GamePlayManager gm = GamePlayManager.instance;
		// Near units are filtered with ImmuneLeaderSkill; the first one with the tag sets the flag
		// and ends the scan, and an empty list or no match leaves it false.
		List<Chessman> nearChessmans = gm.bf.unitController.getNearChessman(_chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		for (int i=0; i<nearChessmans.Count; i++) {
			if (nearChessmans[i].hasTag(targetTagName)) {
				targetTagExist = true;
				return;
			}
		}
		targetTagExist = false;
	}
}

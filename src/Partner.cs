using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Nomads;

/// <summary>
/// Power version of the near-tag check: ExtraPower's additionPower applies only while a nearby unit
/// carries targetTagName. Battlefield enter and leave events and the "on unit position change"
/// notification each rerun checkUnits and then call the chessman's updatePower.
/// </summary>
public class Partner : ExtraPower, IGPEventHandler  {
	/// <summary>
	/// Last checkUnits result; updatePower reads it instead of rescanning.
	/// </summary>
	protected bool targetTagExist;

	protected string targetTagName = "tag_may_jasmine_cocoa";

	public override string getBattleTitle() {
		string format = DCLocalization.instance.Get("battleinfo_partner_title");
		
		return format.Replace("{num}", additionPower.ToString());
	}
	
	public override string getBattleDescription() {
		DCLocalization locale = DCLocalization.instance; 
		
		// Wraps the localized tag name with "tag_format" for the {tag} slot.
		string tagName = string.Format(locale.Get("tag_format"), locale.Get(targetTagName)) ;
		
		string format = locale.Get("battleinfo_partner_desc");
		
		return format.Replace("{num}", additionPower.ToString()).Replace("{tag}", tagName);
	}
	
	public override int getWeight() {
		return 106;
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

		// Must run before base._activate, whose power refresh reads targetTagExist.
		checkUnits();
		
		base._activate();
	}

	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
		gm.eventCenter.unregister(ChessmanComponent.Type.LeaveBattlefield, this);

		NotificationCenter.DefaultCenter().offNotification("on unit position change", onUnitPositionChange);

		base._deactivate ();
	}
	
	public override float updatePower(float oldPower) {
		// Example: oldPower 3 and additionPower 1 give 4 with a tagged neighbor and 3 without one.
		if (targetTagExist) {
			return oldPower + additionPower;
		} else {
			return oldPower;
		}
	}
	
	public bool onUnitPositionChange(string notification,object sender ,Dictionary<string, object> moreInfo ){
		checkUnits();
		_chessman.updatePower();
		return true;
	}

	public IEnumerator onReceiveEvent(GPEvent e) {
		// A chessman with no HP left ignores these events.
		if (_chessman.hp > 0) {
			checkUnits();
			_chessman.updatePower();
		}
		yield return null;
	}
	
	private void checkUnits() {
		GamePlayManager gm = GamePlayManager.instance;
		// Near units are filtered with ImmuneLeaderSkill; the first tagged one sets the flag and
		// stops the scan, and an empty list leaves it false.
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

/*
 * Gives a chessman extra power once a unit with a fixed tag is found in a graveyard or leaves the
 * battlefield. Activation scans the hero and dungeon graveyard stacks; a hit sets the flag at
 * once, otherwise the condition waits for LeaveBattlefield events. updatePower adds additionPower
 * only while isTargetInGraveyard is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KeelungLovePower : Condition, IModifyPower, IGPEventHandler  {
	/// <summary>
	/// Set true by the activation scan or by a matching LeaveBattlefield event; no shown code sets
	/// it back to false.
	/// </summary>
	protected bool isTargetInGraveyard;

	protected string targetTagName = "tag_rainy_keelung_lead_actor";

	protected float additionPower = 1;	
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender){
		base.onAdd (chessman, data, sender);
		
		ConditionData conditionData = data as ConditionData;
		if (conditionData.param != null && conditionData.param.ContainsKey("additionPower")) {
			additionPower = float.Parse(conditionData.param["additionPower"]);
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_keelung_love_power_title");
	}
	
	public override string getBattleDescription() {
		DCLocalization locale = DCLocalization.instance;
		
		// The tag shown in the description is the fixed key, wrapped by "tag_format".
		string tagName = string.Format(locale.Get("tag_format"), locale.Get("tag_rainy_keelung_lead_actor"));
		
		string format = locale.Get("battleinfo_keelung_love_power_desc");
		return format.Replace("{tag_rainy_keelung_lead_actor}", tagName).Replace("{num}", additionPower.ToString());
	}
	
	public override Category getCategory() {
		return Category.ModifyPower;

	}
	
	public override int getWeight() {
		return 105;
	}

	protected override void _activate() {	
		GamePlayManager gm = GamePlayManager.instance;
		isTargetInGraveyard = findTargetInGraveyard(gm);
		
		if (isTargetInGraveyard) {
			_chessman.updatePower();
		} else {
			// Events are listened for only when the scan finds nothing, since a hit already grants
			// the bonus.
			gm.eventCenter.register(ChessmanComponent.Type.LeaveBattlefield, this);
		}
	}

	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.LeaveBattlefield, this);
		
		_chessman.updatePower();
	}


	public IEnumerator onReceiveEvent(GPEvent e){
		Chessman movingChessman = e.sender as Chessman;
		
		// Skips this chessman's own departure, a holder with no HP left, and units without the
		// tag.
		if (movingChessman != _chessman && _chessman.hp > 0 && movingChessman.hasTag(targetTagName)) {
			isTargetInGraveyard = true;
			_chessman.updatePower();
		}
		yield return null;
	}	
	
	public float updatePower(float oldPower) {
		if (isTargetInGraveyard) {
			return oldPower + additionPower;
		} else {
			return oldPower;
		}
	}
	
	private bool findTargetInGraveyard(GamePlayManager gm) {
		return findTargetInTransform(gm.heroGraveyardStack.transform) || findTargetInTransform(gm.dungeonGraveyardStack.transform);
	}
	
	private bool findTargetInTransform(Transform t) {
		// Passing true includes inactive children, so hidden units in a graveyard still count.
		Chessman[] chessmans = t.GetComponentsInChildren<Chessman>(true);
		if (chessmans != null) {
			for (int i=0; i<chessmans.Length; i++) {
				if (chessmans[i].hasTag(targetTagName)) {
					return true;
				}
			}
		}
		return false;
	}
}

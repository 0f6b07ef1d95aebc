/*
 * Randomly adds power to the "critical" entry of an attack's damage data and plays a delayed aura.
 * onAdd reads the optional "power" and "percent" parameters, and modifyDamageData rolls once on
 * each call.
 */
using UnityEngine;
using System.Collections;

/// <summary> 必殺技, 機率乘算傷害值 </summary>
public class CriticalStrike : Condition, IModifyDamage {
	private float percent = 50f;
	private float power = 1f;
	
	public override int getWeight() {
		return 102;
	}
	
	public override Category getCategory() {
		return Category.ModifyDamage;
	}
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		
		if (_conditionData.param != null) {
			if (_conditionData.param.ContainsKey("power")) {
				power = float.Parse(_conditionData.param["power"]);
			}

			if (_conditionData.param.ContainsKey("percent")) {
				percent = float.Parse(_conditionData.param["percent"]);
			}
		}
	}
	
	public override string getBattleTitle() {
		string format = DCLocalization.instance.Get("battleinfo_critical_strike_title");
		
		return format.Replace("{num}", power.ToString());
	}
	
	public override string getBattleDescription() {
		string format = DCLocalization.instance.Get("battleinfo_critical_strike_desc");

		return format.Replace("{percent}", percent.ToString()).Replace("{num}", power.ToString());
	}
	
	public Hashtable modifyDamageData(Hashtable willTakeDamageData) {
		// Random.Range on two ints returns 0 to 99, so percent 50 hits on 50 of 100 values; 0
		// never hits and 100 or more always does.
		bool isCritical = percent > Random.Range(0, 100);
		if (isCritical) {
			GamePlayManager gm = GamePlayManager.instance;
			// The effect runs as a coroutine on the manager, so the damage data is returned
			// without waiting for it.
			gm.StartCoroutine(showEffect());
			
			// The "critical" entry must hold a boxed float; with power 1, a value of 1 becomes 2.
			float critical = (float)willTakeDamageData["critical"];
			willTakeDamageData["critical"] = critical + power;
		}
		
		return willTakeDamageData;
	}
	
	private IEnumerator showEffect() {
		GamePlayManager gm = GamePlayManager.instance;
		// Waits 0.3 seconds before placing the aura at the chessman's board position.
		yield return new WaitForSeconds(0.3f);
		
		GameObject fx = gm.resourcePool.getNextObject("power aura");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0));
	}
}

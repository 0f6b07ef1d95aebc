/*
 * When a unit enters, it gives an allied, living chessman tagged tag_puppet both an ExtraPower and
 * an ExtraHp condition. checkTarget filters the candidates. perform plays the caster's attack
 * animation and a power aura, then a teleporter effect on the target, before adding both
 * conditions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuppetParty : UnitEnterListener {
	
	private float additionPower = 1.0f;
	private float additionMaxHp = 1.0f;
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
		// Each key overrides its default of 1 on its own. float.Parse throws on a value it cannot
		// read.
		if (_componentData.param!=null){
			if (_componentData.param.ContainsKey("additionPower")){
				additionPower = float.Parse(_componentData.param["additionPower"]);
			}
			if (_componentData.param.ContainsKey("additionMaxHp")){
				additionMaxHp = float.Parse(_componentData.param["additionMaxHp"]);
			}
		}
	}
	
	public override string getBattleTitle ()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_puppet_party_title").Replace("{power}", additionPower.ToString());
	}
	
	public override string getBattleDescription ()
	{
		DCLocalization loc = DCLocalization.instance;
		// The puppet tag is formatted through tag_format before it replaces {tag_puppet}. Power
		// and hp are inserted as plain numbers.
		string tag = string.Format(loc.Get("tag_format"), loc.Get("tag_puppet"));
		return loc.Get("battleinfo_puppet_party_desc")
			.Replace("{power}", additionPower.ToString())
			.Replace("{hp}", additionMaxHp.ToString())
			.Replace("{tag_puppet}", tag);
	}

	protected override bool checkTarget (Chessman target)
	{
		if (target.hp<=0){
			return false;
		}
		if (_chessman.isEnemy(target)){
			return false;
		}
		if (target.cm.getCapabilityFilterLevel()>1){
			return false;
		}
		if (!target.hasTag("tag_puppet")){
			return false;
		}
		return true;
	}
	
	protected override IEnumerator perform (GamePlayManager gm, Chessman target)
	{
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero)));
		// fx
		GameObject fx = gm.resourcePool.getNextObject("power aura");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		yield return new WaitForSeconds(0.5f);
		ConditionData extraPower = new ConditionData();
		extraPower.name = "ExtraPower";
		extraPower.param = new Dictionary<string, string>();
		extraPower.param["additionPower"] = additionPower.ToString();
		ConditionData extraHp = new ConditionData();
		extraHp.name = "ExtraHp";
		extraHp.param = new Dictionary<string, string>();
		extraHp.param["additionMaxHp"] = additionMaxHp.ToString();
		// fx
		GameObject targetFx = gm.resourcePool.getNextObject("donut teleporter");
		targetFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
		yield return new WaitForSeconds(0.7f);
		// Both conditions are added after the 0.7 second wait, with the caster as their source.
		// Each one carries its amount as a string param.
		target.cm.addCondition(extraPower, _chessman);
		target.cm.addCondition(extraHp, _chessman);
		fx.GetComponent<ParticleSystem>().Stop();
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		yield return null;
	}
}

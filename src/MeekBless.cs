/*
 * When a unit enters, it gives an allied, living chessman whose originalPower is at most 1 an
 * ExtraPower condition worth additionPower. checkTarget filters candidates. perform, like
 * checkTarget an override of UnitEnterListener, plays the caster's animation and effects and then
 * applies the condition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MeekBless : UnitEnterListener {
	
	private float additionPower = 1.0f;
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
		// additionPower stays at 1 unless param supplies a value. float.Parse throws on a value it
		// cannot read.
		if (_componentData.param!=null && _componentData.param.ContainsKey("additionPower")){
			additionPower = float.Parse(_componentData.param["additionPower"]);
		}
	}
	
	public override string getBattleTitle ()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_meek_bless_title").Replace("{num}", additionPower.ToString());
	}
	
	public override string getBattleDescription ()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_meek_bless_desc").Replace("{num}", additionPower.ToString());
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
		// Only weak units qualify: an originalPower of 1 passes, while 2 is rejected.
		if (target.originalPower>1){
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
		// fx
		GameObject targetFx = gm.resourcePool.getNextObject("pickup smiley");
		targetFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
		yield return new WaitForSeconds(0.7f);
		// The condition is added only after both effects have played. Its power travels as a
		// string in param.
		target.cm.addCondition(extraPower, _chessman);
		fx.GetComponent<ParticleSystem>().Stop();
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		yield return null;
	}
}

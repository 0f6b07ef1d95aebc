/*
 * When its own chessman dies, grants skill points to every hero-side leader. SelfDieListener
 * provides the DidDie subscription and invokes perform. getDeadFx returns null, so no death effect
 * is placed and the later stop step is skipped. perform plays a ground aura, waits one second and
 * adds amount to each leader's sp.
 */
using UnityEngine;
using System.Collections;

public class Heritage : SelfDieListener {
	float amount = 1;
	
	public override bool canBeDispelled()
	{
		return true;
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		if (_componentData.param != null) {
			var param = _componentData.param;
			if (param.ContainsKey("amount"))
				amount = float.Parse(param["amount"]);
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_heritage_title").Replace("{num}", amount.ToString());
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_heritage_desc").Replace("{num}", amount.ToString());
	}
	
	public override string getAddonIconName() {
		return null;
	}

	protected override GameObject getDeadFx (GamePlayManager gm)
	{
		return null;
	}
	
	protected override IEnumerator perform(GamePlayManager gm, GPEvent e) {
		// A Dungeon-camp chessman, or an empty or null leader list, ends the coroutine with no
		// effect.
		if (_chessman.camp == DCPlayer.Camp.Hero && gm.hero.leader != null && gm.hero.leader.Count > 0) {
			GameObject fx = gm.resourcePool.getNextObject("ground aura");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
			yield return new WaitForSeconds(1);

			for (int i = 0; i < gm.hero.leader.Count; ++i) {
				GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.SP);
				number.transform.localPosition = gm.bf.getLocalPositionByChessman(gm.hero.leader[i]);
				number.label.text = string.Format("{0}", amount);
				number.jump();
				gm.hero.leader[i].sp += amount;
			}
		}
		yield return null;
	}
}

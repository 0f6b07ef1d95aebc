/*
 * When its own chessman enters the battlefield alive, it fully heals every living, injured
 * chessman that carries targetTagName. getHealingTargets builds the target list from the unit
 * controller. performHeal then plays a heart on each target, waits, restores each target's hp and
 * shows the amount healed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KeelungLove : ChessmanComponent, IDidEnterBattlefield {
	
	protected string targetTagName = "tag_rainy_keelung_lead_actress";
	
	public override string getBattleTitle ()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_keelung_love_title");
	}
	
	public override string getBattleDescription ()
	{
		DCLocalization loc = DCLocalization.instance;
		// The tag's display name is wrapped in the tag_format string before it replaces the
		// placeholder in the description.
		string tag = string.Format(loc.Get("tag_format"), loc.Get("tag_rainy_keelung_lead_actress"));
		return loc.Get("battleinfo_keelung_love_desc").Replace("{tag_rainy_keelung_lead_actress}", tag);
	}
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		Chessman c = e.sender as Chessman;
		if (c==_chessman && _chessman.hp>0){
			GamePlayManager gm = GamePlayManager.instance;
			List<Chessman> targets = getHealingTargets(gm);
			if (targets.Count>0){
				yield return StartCoroutine(performHeal(gm, targets));
			}
		}
		yield return null;
	}
	
	protected override void _activate ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidEnterBattlefield, this);
	}
	
	protected override void _deactivate ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
	}
	
	private List<Chessman> getHealingTargets(GamePlayManager gm){
		List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		for (int i=chessmanList.Count-1; i>=0; --i){
			// Entries are removed walking backwards: dead units, units at full hp and units
			// without the tag are all dropped. No camp is passed to getChessmanList here, unlike
			// the enemy lookups in the other components.
			if (chessmanList[i].hp<=0 || chessmanList[i].maxHp==chessmanList[i].hp || !chessmanList[i].hasTag(targetTagName)){
				chessmanList.RemoveAt(i);
			}
		}
		return chessmanList;
	}
	
	private IEnumerator performHeal(GamePlayManager gm, List<Chessman> targets){
		// fx
		List<GameObject> fxList = gm.resourcePool.getNextObject("pickup heart", targets.Count);
		for (int i=0; i<targets.Count; ++i){
			fxList[i].placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(targets[i].point));
		}
		yield return new WaitForSeconds(0.75f);
		// fx
		for (int i=0; i<targets.Count; ++i){
			// The healed amount is computed before hp is set. For hp 3 of maxHp 5 it is 2, and the
			// label shows 2.
			float delta = targets[i].maxHp-targets[i].hp;
			targets[i].hp = targets[i].maxHp;
			GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
			number.transform.localPosition = gm.bf.pointToLocalPosition(targets[i].point);
			number.label.text = delta.ToString();
			number.jump();
		}
		yield return new WaitForSeconds(0.3f);
	}
}

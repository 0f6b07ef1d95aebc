/*
 * When its own chessman enters the battlefield alive, it removes Stealth conditions from opposing
 * units. removeStealth plays two ripple effects 0.7 seconds apart at a fixed board point. It then
 * walks the opposing camp's chessmen and removes each IModifyCombatTarget condition that is a
 * Stealth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Search : ChessmanComponent, IDidEnterBattlefield {
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
	}

	public override string getBattleTitle ()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_search_title");
	}

	public override string getBattleDescription ()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_search_desc");
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		Chessman c = e.sender as Chessman;
		// Besides matching the sender, the event type is checked, so only a DidEnterBattlefield
		// event starts the search.
		if (e.type==Type.DidEnterBattlefield && c==_chessman && _chessman.hp>0){
			yield return StartCoroutine(removeStealth());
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
	
	private IEnumerator removeStealth(){
		GamePlayManager gm = GamePlayManager.instance;
		GameObject fx = gm.resourcePool.getNextObject("ripple");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(new Vector3(2, 2)));
		yield return new WaitForSeconds(0.7f);
		fx = gm.resourcePool.getNextObject("ripple");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(new Vector3(2, 2)));
		yield return new WaitForSeconds(0.7f);
		List<Chessman> enemyList = gm.bf.unitController.getChessmanList(gm.getPlayer(_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		for (int i=0; i<enemyList.Count; ++i){
			// Conditions are fetched through the IModifyCombatTarget interface and then cast, so
			// other conditions of that kind stay in place.
			List<IModifyCombatTarget> mctList = enemyList[i].cm.getConditions<IModifyCombatTarget>();
			if (mctList!=null && mctList.Count>0){
				for (int j=0; j<mctList.Count; ++j){
					Stealth stealth = mctList[j] as Stealth;
					if (stealth!=null){
						enemyList[i].cm.removeCondition(Condition.Category.ModifyCombatTarget, stealth);
					}
				}
			}
		}
		yield return null;
	}
}

/*
 * Heals nearby living allies whenever some other chessman dies, as long as this one is still
 * alive. While active the component listens for DidDie. onReceiveEvent gathers the allies near its
 * own point, discards those at or below zero hp and hands the rest to healTarget. healTarget plays
 * the attack animation and a light effect, waits 0.9 seconds, then adds amount to each ally's hp
 * and shows a heal number, before reverting the sprite and depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FuneralBless : ChessmanComponent, IDidDie {
	private float amount = 1;

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		if (_componentData.param != null) {
			if (_componentData.param.ContainsKey("amount"))
				amount = float.Parse(_componentData.param["amount"]);
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_funeral_bless_title").Replace("{num}", amount.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_funeral_bless_desc").Replace("{num}", amount.ToString());
	}

	public override string getAddonIconName() {
		return null;
	}

	public override IEnumerator onReceiveEvent (GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;
		Chessman c = e.sender as Chessman;
		// The sender comparison makes this chessman's own death trigger nothing, and the type
		// check ignores any other event type.
		if (e.type == ChessmanComponent.Type.DidDie && c != _chessman) {
			if (_chessman.hp > 0) {
				List<Chessman> nearAllyList = gm.bf.unitController.getNearAllies(
					_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				if (nearAllyList != null && nearAllyList.Count > 0) {
					// Iterating backwards keeps the remaining indices valid while removing; an
					// ally at zero hp or below, such as one that has just died, is dropped here.
					for (int i = nearAllyList.Count - 1; i >= 0; i--) {
						if (nearAllyList[i].hp <= 0)
							nearAllyList.RemoveAt(i);
					}
					if (nearAllyList.Count > 0) {
						yield return StartCoroutine(healTarget(gm, nearAllyList));
					}
				}
			}
		}
		yield return null;
	}
	
	protected override void _activate () {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidDie, this);
	}
	
	protected override void _deactivate () {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidDie, this);
	}

	IEnumerator healTarget(GamePlayManager gm, List<Chessman> chessmanList) {
		if (chessmanList != null && chessmanList.Count > 0) {
			_chessman.attackingDepth();

			yield return StartCoroutine(
				_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));

			GameObject fx = gm.resourcePool.getNextObject("circular light");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
			yield return new WaitForSeconds(0.9f);

			for (int i = 0; i < chessmanList.Count; i++) {
				// Every remaining ally gets the full amount: with amount 1 and three allies, each
				// ally gains 1 hp.
				chessmanList[i].hp += amount;

				GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
				number.transform.localPosition = gm.bf.pointToLocalPosition(chessmanList[i].point);
				number.label.text = string.Format("{0}", amount);
				number.jump();
			}

			fx.GetComponent<ParticleSystem>().Stop(true);
			// The depth is reset only after the 0.2 second sprite revert, through the callback.
			_chessman.revertSpriteFolder(0.2f, new System.Action(_chessman.resetDepth));
		}
	}
}

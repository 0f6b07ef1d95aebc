/*
 * When its own chessman enters the battlefield while still alive, this component drains skill
 * points from the hero side's leaders. It registers for DidEnterBattlefield on activation and
 * unregisters on deactivation. onReceiveEvent filters the event to its own chessman, then branches
 * on camp. A non-Dungeon chessman runs performReduceHeroSp, which plays a tornado effect, waits
 * one second and then subtracts amount from each non-null leader's sp while showing a floating
 * number.
 */
using UnityEngine;
using System.Collections;

public class Absorb : ChessmanComponent, IDidEnterBattlefield {
	/// <summary>
	/// Defaults to 1. onAdd replaces it with the "amount" param when that is present, and both
	/// localized texts show it in place of {num}.
	/// </summary>
	private float amount = 1;

	public override string getBattleTitle() {
		DCLocalization local = DCLocalization.instance;
		return local.Get("battleinfo_absorb_title").Replace("{num}", amount.ToString());
	}
	
	public override string getBattleDescription() {
		DCLocalization local = DCLocalization.instance;
		return local.Get("battleinfo_absorb_desc").Replace("{num}", amount.ToString());
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		if (_componentData.param != null) {
			if (_componentData.param.ContainsKey("amount"))
				amount = float.Parse(_componentData.param["amount"]);
		}
	}

	public override IEnumerator onReceiveEvent (GPEvent e) {
		Chessman c = e.sender as Chessman;
		// Events sent by other chessmen do nothing, and so do events that arrive after this one's
		// hp has reached zero.
		if (c == _chessman && _chessman.hp > 0) {
			GamePlayManager gm = GamePlayManager.instance;
			if (_chessman.camp == DCPlayer.Camp.Dungeon) {
				yield return StartCoroutine(performReduceDungeonSp(gm));
			} else {
				yield return StartCoroutine(performReduceHeroSp(gm));
			}
		}
		yield return null;
	}

	protected override void _activate () {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
	}

	protected override void _deactivate () {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
	}

	IEnumerator performReduceHeroSp(GamePlayManager gm) {
		GameObject fx = gm.resourcePool.getNextObject("vortex tornado");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
		yield return new WaitForSeconds(1);
		if (gm.hero.leader != null) {
			var list = gm.hero.leader;
			for (int i = 0; i < list.Count; ++i) {
				// Null slots in the leader list are skipped, with no number shown and no sp
				// change.
				if (list[i] != null) {
					GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.SP);
					number.transform.localPosition = gm.bf.getLocalPositionByChessman(list[i]);
					number.label.text = string.Format("-{0}", amount);
					number.jump();
					list[i].sp -= amount;
				}
			}
		}
	}

	IEnumerator performReduceDungeonSp(GamePlayManager gm) {
		yield return null;
	}
}

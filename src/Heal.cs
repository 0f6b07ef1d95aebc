/*
 * At each battle end, the holder heals one random nearby ally that is alive and below full hp,
 * restoring amount hp (default 1). It plays an attack animation, a light effect and a heal number.
 * While active it registers for BattleEnd; onReceiveEvent picks the target through getNearAllies
 * and getHealTarget and waits for healFlow to finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Nomads;

public class Heal : ChessmanComponent, IBattleEnd {
	protected int amount = 1;

    public override string getBattleTitle() {
		string text = DCLocalization.instance.Get("battleinfo_heal_title");
		return text.Replace("{num}", Convert.ToString(amount));
	}
	
	public override string getBattleDescription() {
		string text = DCLocalization.instance.Get("battleinfo_heal_desc");
		return text.Replace("{num}", Convert.ToString(amount));
	}

	public override string getAddonIconName() {
		return null;
	}

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);

		// Reads the amount param from the data argument cast to ChessmanComponentData, not from
		// _componentData.
		ChessmanComponentData myData = data as ChessmanComponentData;
		Dictionary<string, string> param = myData.param;
		if (param != null) {
			if (param.ContainsKey("amount")) {
				this.amount = int.Parse(param["amount"]);
			}
		}
    }

	public override IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;
		Chessman healTarget = getHealTarget(getNearAllies(gm));
		if (healTarget != null) {
			yield return StartCoroutine(healFlow(gm, healTarget));
		}
		yield return null;

	}

    protected override void _activate() {
		GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate() {
		GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }

	protected IEnumerator healFlow(GamePlayManager gm, Chessman target) {
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
		GameObject fx = gm.resourcePool.getNextObject("circular light");
		DCExtension.placeIn(fx, gm.bf.effectFolder, _chessman.transform.localPosition);
		// The flow waits 0.2 s and then 0.75 s, so hp changes about 0.95 s after the animation
		// ends.
		yield return new WaitForSeconds(0.2f);

		yield return new WaitForSeconds(0.75f);
		target.hp += amount;

		GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
		number.transform.localPosition = gm.bf.pointToLocalPosition(target.point, 0f);
		number.label.text = string.Format ("{0}", amount);
		number.jump ();

		fx.GetComponent<ParticleSystem> ().Stop();

		// revert sprite folder
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
	}

	protected List<Chessman> getNearAllies(GamePlayManager gm) {
		return gm.bf.unitController.getNearAllies(
			_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
	}

	protected virtual Chessman getHealTarget(List<Chessman> allise) {
		// Filters the list in place, dropping dead and full-hp allies. Random.Range with int
		// bounds excludes the upper one, so each remaining ally is equally likely. With no
		// candidates it returns null and no heal happens.
		if (allise.Count > 0) {
			for (int i = allise.Count - 1; i >= 0; i--) {
				if (allise[i].hp <= 0f || allise[i].hp >= allise[i].maxHp) {
					allise.RemoveAt(i);
				}
			}
			if (allise.Count > 0) {
				return allise[UnityEngine.Random.Range(0, allise.Count)];
			}
		}
		return null;
	}
}

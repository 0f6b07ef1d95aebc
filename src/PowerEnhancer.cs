/*
 * At battle start, a living owner picks one living nearby ally at random and gives it a
 * PowerUpOneTurn condition carrying additionPower. onAdd reads the amount from params, and
 * _activate and _deactivate subscribe the component to BattleStart. onReceiveEvent filters the
 * allies and picks the target, and enhancePower plays the owner's attack animation, an aura on the
 * owner and a ground impact on the target before adding the condition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerEnhancer : ChessmanComponent, IBattleStart
{
	/// <summary>
	/// Defaults to 1 and is replaced by the "additionPower" param when present.
	/// </summary>
	private float additionPower = 1f;

	public PowerEnhancer()
	{
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		if (_componentData.param != null && _componentData.param.ContainsKey("additionPower"))
		{
			this.additionPower = float.Parse(_componentData.param["additionPower"]);
		}
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_power_enhancer_title").Replace("{num}", this.additionPower.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_power_enhancer_desc").Replace("{num}", this.additionPower.ToString());
	}

	public override string getAddonIconName()
	{
		return null;
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		GamePlayManager gm = GamePlayManager.instance;
		if (e.type == ChessmanComponent.Type.BattleStart && _chessman.hp > 0f)
		{
			// Allies near the owner's point; the backward loop removes dead ones before the random
			// pick.
			List<Chessman> nearAllyList = gm.bf.unitController.getNearAllies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
			if (nearAllyList != null && nearAllyList.Count > 0)
			{
				for (int i = nearAllyList.Count - 1; i >= 0; i--)
				{
					if (nearAllyList[i].hp <= 0f)
					{
						nearAllyList.RemoveAt(i);
					}
				}
			}
			if (nearAllyList.Count > 0)
			{
				// A uniform pick; the int Random.Range excludes Count.
				Chessman target = nearAllyList[UnityEngine.Random.Range(0, nearAllyList.Count)];
				yield return StartCoroutine(this.enhancePower(gm, target));
			}
		}
		yield return null;
		yield break;
	}

	protected override void _activate()
	{
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
	}

	private IEnumerator enhancePower(GamePlayManager gm, Chessman target)
	{
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
		GameObject fx = gm.resourcePool.getNextObject("power aura");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		yield return new WaitForSeconds(0.5f);
		GameObject targetFx = gm.resourcePool.getNextObject("ground impact");
		targetFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point, 0f));
		// After the 0.5 s and 0.7 s waits, the condition lands about 1.2 s after the attack
		// animation.
		yield return new WaitForSeconds(0.7f);
		ConditionData powerUpOneTurnData = new ConditionData();
		powerUpOneTurnData.name = "PowerUpOneTurn";
		powerUpOneTurnData.param = new Dictionary<string, string>();
		// The amount travels to the condition as a string under the key "additionPower".
		powerUpOneTurnData.param["additionPower"] = this.additionPower.ToString();
		target.cm.addCondition(powerUpOneTurnData, _chessman);
		fx.GetComponent<ParticleSystem>().Stop();
		_chessman.revertSpriteFolder(0.2f, new Action(_chessman.resetDepth));
		yield return null;
		yield break;
	}
}

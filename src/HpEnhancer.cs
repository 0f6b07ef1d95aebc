/*
 * At battle start, a living owner picks one living nearby ally at random and gives it an
 * HpUpOneTurn condition carrying additionMaxHp. onAdd reads the amount from params, and _activate
 * and _deactivate subscribe the component to BattleStart. onReceiveEvent filters the allies and
 * picks the target, and enhanceHp plays the owner's attack animation, an aura on the owner and a
 * smiley on the target before adding the condition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HpEnhancer : ChessmanComponent, IBattleStart
{
	/// <summary>
	/// Defaults to 1 and is replaced by the "additionMaxHp" param when present.
	/// </summary>
	private float additionMaxHp = 1f;

	public HpEnhancer()
	{
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		if (_componentData.param != null && _componentData.param.ContainsKey("additionMaxHp"))
		{
			this.additionMaxHp = float.Parse(_componentData.param["additionMaxHp"]);
		}
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_hp_enhancer_title").Replace("{num}", this.additionMaxHp.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_hp_enhancer_desc").Replace("{num}", this.additionMaxHp.ToString());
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
			// Allies near the owner's point; dead ones are removed by the backward loop before the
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
				// A uniform pick; Random.Range with ints excludes the upper bound.
				Chessman target = nearAllyList[UnityEngine.Random.Range(0, nearAllyList.Count)];
				yield return StartCoroutine(this.enhanceHp(gm, target));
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

	private IEnumerator enhanceHp(GamePlayManager gm, Chessman target)
	{
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
		GameObject fx = gm.resourcePool.getNextObject("power aura");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		yield return new WaitForSeconds(0.5f);
		GameObject targetFx = gm.resourcePool.getNextObject("pickup smiley");
		targetFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point, 0f));
		// The two waits of 0.5 s and 0.7 s put the condition about 1.2 s after the attack
		// animation finishes.
		yield return new WaitForSeconds(0.7f);
		ConditionData hpUpOneTurnData = new ConditionData();
		hpUpOneTurnData.name = "HpUpOneTurn";
		hpUpOneTurnData.param = new Dictionary<string, string>();
		// The amount travels to the condition as a string under the key "additionMaxHp".
		hpUpOneTurnData.param["additionMaxHp"] = this.additionMaxHp.ToString();
		target.cm.addCondition(hpUpOneTurnData, _chessman);
		fx.GetComponent<ParticleSystem>().Stop();
		// The sprite is reverted after 0.2 s and resetDepth then undoes attackingDepth.
		_chessman.revertSpriteFolder(0.2f, new Action(_chessman.resetDepth));
		yield return null;
		yield break;
	}
}

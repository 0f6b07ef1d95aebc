/*
 * At battle start, a living owner heals every living ally near its board point by a fixed amount,
 * which depends on whether a styled castle stands on the owner's own point. onAdd can override
 * both amounts from params, and _activate and _deactivate register the component for BattleStart.
 * onReceiveEvent filters the allies and picks the amount, and heal plays the attack animation and
 * effect and then adds hp to each ally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealingTent : ChessmanComponent, IBattleStart
{
	/// <summary>
	/// Defaults are 2 with a castle and 1 without; onAdd replaces either one only when its key is
	/// present in the params.
	/// </summary>
	private float amountWithCastle = 2f;

	private float amountWithoutCastle = 1f;

	public HealingTent()
	{
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		if (_componentData.param != null)
		{
			if (_componentData.param.ContainsKey("amountWithCastle"))
			{
				// float.Parse of the raw param string replaces the default.
				this.amountWithCastle = float.Parse(_componentData.param["amountWithCastle"]);
			}
			if (_componentData.param.ContainsKey("amountWithoutCastle"))
			{
				this.amountWithoutCastle = float.Parse(_componentData.param["amountWithoutCastle"]);
			}
		}
	}

	public override string getBattleTitle()
	{
		// The title shows only the with-castle amount; the description fills both placeholders.
		return DCLocalization.instance.Get("battleinfo_healing_tent_title").Replace("{amountWithCastle}", this.amountWithCastle.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_healing_tent_desc").Replace("{amountWithCastle}", this.amountWithCastle.ToString()).Replace("{amountWithoutCastle}", this.amountWithoutCastle.ToString());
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
			// Allies near the owner's point; the backward loop removes dead ones before any heal.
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
				GamePlayCastle castle = null;
				// The with-castle amount applies only when tryGetCastle finds a castle at the
				// owner's point whose style is not None. With the defaults, that heals 2; an empty
				// point or a None-style castle heals 1.
				if (gm.bf.castleController.tryGetCastle(_chessman.point, out castle) && castle.getStyle() != GamePlayCastle.Style.None)
				{
					yield return StartCoroutine(this.heal(gm, nearAllyList, this.amountWithCastle));
				}
				else
				{
					yield return StartCoroutine(this.heal(gm, nearAllyList, this.amountWithoutCastle));
				}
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

	private IEnumerator heal(GamePlayManager gm, List<Chessman> chessmanList, float healAmount)
	{
		// The owner is drawn at attack depth while it animates; revertSpriteFolder at the end
		// calls resetDepth to undo it.
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
		GameObject fx = null;
		if (healAmount == this.amountWithCastle)
		{
			fx = gm.resourcePool.getNextObject("circular light");
		}
		else
		{
			fx = gm.resourcePool.getNextObject("circular light");
		}
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0f));
		// The 1.5 s pause lets the effect play before any hp changes.
		yield return new WaitForSeconds(1.5f);
		for (int i = 0; i < chessmanList.Count; i++)
		{
			Chessman chessman = chessmanList[i];
			// Each ally gets the same healAmount added to hp, and a heal number shows that amount
			// at the ally's board point.
			chessman.hp += healAmount;
			GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
			number.transform.localPosition = gm.bf.pointToLocalPosition(chessman.point, 0f);
			number.label.text = string.Format("{0}", healAmount);
			number.jump();
		}
		// Stop(true) also stops child particle systems.
		fx.GetComponent<ParticleSystem>().Stop(true);
		_chessman.revertSpriteFolder(0.2f, new Action(_chessman.resetDepth));
		yield break;
	}
}

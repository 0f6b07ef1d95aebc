/*
 * At battle start, a living owner picks a random living chessman other than itself, from either
 * camp, and sends a dark ball at it. If the target already carries a Chaos addon, the ball deals
 * damage scaled by power; otherwise it applies a Chaos condition. So Chaos comes first and a
 * target already under Chaos takes the damage. onAdd reads power from params, and _activate and
 * _deactivate register the component for BattleStart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Insane : ChessmanComponent, IBattleStart
{
	/// <summary>
	/// Defaults to 1; the "power" param overrides it and the value goes into the damage data.
	/// </summary>
	private float power = 1f;

	public Insane()
	{
	}

	public override string getBattleTitle()
	{
		DCLocalization instance = DCLocalization.instance;
		return instance.Get("battleinfo_insane_title").Replace("{num}", this.power.ToString());
	}

	public override string getBattleDescription()
	{
		DCLocalization instance = DCLocalization.instance;
		// The description embeds the localized Chaos title in place of {chaos}.
		string text = instance.Get("battleinfo_chaos_title");
		return instance.Get("battleinfo_insane_desc").Replace("{num}", this.power.ToString()).Replace("{chaos}", text);
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		if (_componentData.param != null && _componentData.param.ContainsKey("power"))
		{
			this.power = float.Parse(_componentData.param["power"]);
		}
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

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		// The event type is not checked here; the component registers only for BattleStart.
		if (_chessman.hp > 0f)
		{
			GamePlayManager gm = GamePlayManager.instance;
			Chessman target = this.getTarget(gm);
			if (target != null)
			{
				// The branch depends on whether a Chaos addon is already present on the target.
				if (this.hasChaos(target))
				{
					yield return StartCoroutine(this.performDamageFlow(gm, target));
				}
				else
				{
					yield return StartCoroutine(this.performCastChaosFlow(gm, target));
				}
			}
		}
		yield return null;
		yield break;
	}

	private Chessman getTarget(GamePlayManager gm)
	{
		// All chessmen, not one camp; the loop drops the dead and the owner itself, so allies can
		// be chosen.
		List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		for (int i = chessmanList.Count - 1; i >= 0; i--)
		{
			if (chessmanList[i].hp <= 0f || chessmanList[i] == _chessman)
			{
				chessmanList.RemoveAt(i);
			}
		}
		if (chessmanList.Count > 0)
		{
			return chessmanList[UnityEngine.Random.Range(0, chessmanList.Count)];
		}
		return null;
	}

	private bool hasChaos(Chessman c)
	{
		List<IAddon> allAddons = c.getAllAddons();
		if (allAddons == null)
		{
			return false;
		}
		for (int i = 0; i < allAddons.Count; i++)
		{
			// GetType().ToString() yields the full type name, so this matches only a class named
			// exactly Chaos with no namespace.
			string text = allAddons[i].GetType().ToString();
			if (text == "Chaos")
			{
				return true;
			}
		}
		return false;
	}

	private IEnumerator performDamageFlow(GamePlayManager gm, Chessman target)
	{
		float speed = 480f;
		Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point, 0f);
		Vector3 toPosition = gm.bf.pointToLocalPosition(target.point, 0f);
		// The ball flies at 480 units per second; a 240-unit distance takes 0.5 s.
		float duration = Vector3.Distance(fromPosition, toPosition) / speed;
		GameObject fx = gm.resourcePool.getNextObject("dark ball");
		fx.placeIn(gm.bf.effectFolder, fromPosition);
		TweenPosition tween = DCTweenPosition.Begin(fx, duration, toPosition);
		tween.method = UITweener.Method.EaseIn;
		yield return new WaitForSeconds(duration);
		fx.GetComponent<ParticleSystem>().Stop();
		GameObject exEffect = gm.resourcePool.getNextObject("poison ball");
		exEffect.placeIn(gm.bf.effectFolder, toPosition);
		// The default damage data for this owner, addon and target is taken first, and only its
		// "power" entry is overwritten.
		Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
		damageData["power"] = this.power;
		yield return StartCoroutine(target.takeDamage(_chessman, damageData));
		yield break;
	}

	/// <summary>
	/// The flight matches performDamageFlow; only the final step differs, adding a Chaos condition
	/// with no params instead of dealing damage.
	/// </summary>
	private IEnumerator performCastChaosFlow(GamePlayManager gm, Chessman target)
	{
		float speed = 480f;
		Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point, 0f);
		Vector3 toPosition = gm.bf.pointToLocalPosition(target.point, 0f);
		float duration = Vector3.Distance(fromPosition, toPosition) / speed;
		GameObject fx = gm.resourcePool.getNextObject("dark ball");
		fx.placeIn(gm.bf.effectFolder, fromPosition);
		TweenPosition tween = DCTweenPosition.Begin(fx, duration, toPosition);
		tween.method = UITweener.Method.EaseIn;
		yield return new WaitForSeconds(duration);
		fx.GetComponent<ParticleSystem>().Stop();
		GameObject exEffect = gm.resourcePool.getNextObject("poison ball");
		exEffect.placeIn(gm.bf.effectFolder, toPosition);
		ConditionData chaosData = new ConditionData();
		chaosData.name = "Chaos";
		target.cm.addCondition(chaosData, _chessman);
		yield break;
	}
}

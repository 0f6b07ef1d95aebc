/*
 * At battle start, a living owner sends a rainbow particle to a staging point above the board,
 * then one candy particle from there to each living ally, and each ally gets one condition picked
 * at random from a list built in onAdd. _activate and _deactivate subscribe the component to
 * BattleStart, which drives onReceiveEvent. onReceiveEvent gathers the living allies,
 * addRandomCondition staggers the launches, and giveCandy flies each particle and applies the
 * condition when it lands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class CandyParty : ChessmanComponent, IBattleStart
{
	/// <summary>
	/// Filled by onAdd from the "capabilities" param and read by giveCandy through a uniform random
	/// index.
	/// </summary>
	private ConditionData[] conditions;

	public CandyParty()
	{
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		if (_componentData.param != null && _componentData.param.ContainsKey("capabilities"))
		{
			string[] array = null;
			try
			{
				// The parse has two levels: the param is a JSON array of strings, and each string
				// is then read on its own as ConditionData JSON.
				array = JsonReader.Deserialize<string[]>(_componentData.param["capabilities"]);
				if (array != null && array.Length > 0)
				{
					this.conditions = new ConditionData[array.Length];
					for (int i = 0; i < array.Length; i++)
					{
						this.conditions[i] = JsonData<ConditionData>.convertFromJson(array[i]);
					}
				}
			}
			catch (Exception ex)
			{
				// A parse error is only logged, with the raw param text; conditions keeps whatever
				// it already held.
				Debug.LogError("[CandyParty][onAdd] Parsing capabilities failed. " + ex.Message);
				Debug.LogError(_componentData.param["capabilities"]);
				array = null;
			}
		}
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_candy_party_title");
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_candy_party_desc");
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
			// Allies of the owner's camp at the ImmuneLeaderSkill filter level; the backward loop
			// below removes dead ones so RemoveAt never skips an entry.
			List<Chessman> allyList = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
			if (allyList != null && allyList.Count > 0)
			{
				for (int i = allyList.Count - 1; i >= 0; i--)
				{
					if (allyList[i].hp <= 0f)
					{
						allyList.RemoveAt(i);
					}
				}
				if (allyList.Count > 0)
				{
					yield return StartCoroutine(addRandomCondition(gm, allyList));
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

	private IEnumerator addRandomCondition(GamePlayManager gm, List<Chessman> chessmanList)
	{
		if (chessmanList != null && chessmanList.Count > 0)
		{
			GameObject fx = gm.resourcePool.getNextObject("pl rainbow blaze 03");
			fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
			// Board point (2,4) becomes the staging point once converted to a local position and
			// raised 128 units.
			Vector3 position = new Vector3(2f, 4f);
			Vector3 readyPosition = gm.bf.pointToLocalPosition(position, 0f) + new Vector3(0f, 128f);
			// Travel time at 600 units per second; a 300-unit trip takes 0.5 s.
			float readyDuration = Vector3.Distance(fx.transform.localPosition, readyPosition) / 600f;
			DCTweenPosition.Begin(fx, readyDuration, readyPosition);
			yield return new WaitForSeconds(readyDuration);
			WaitForSeconds delay = new WaitForSeconds(0.5f);
			// Index 0 is held back for last. Each launch here is not awaited, so launches are 0.5
			// s apart: with three allies, index 1 flies at 0 s, index 2 at 0.5 s and index 0 at
			// 1.0 s, and only that last flight is awaited.
			for (int i = 1; i < chessmanList.Count; i++)
			{
				StartCoroutine(giveCandy(gm, chessmanList[i], readyPosition));
				yield return delay;
			}
			// The staging particle stops before the final candy leaves.
			fx.GetComponent<ParticleSystem>().Stop();
			yield return StartCoroutine(giveCandy(gm, chessmanList[0], readyPosition));
		}
		yield return null;
		yield break;
	}

	private IEnumerator giveCandy(GamePlayManager gm, Chessman target, Vector3 fromPosition)
	{
		GameObject fx = gm.resourcePool.getNextObject("pl rainbow blaze 03");
		fx.placeIn(gm.bf.effectFolder, fromPosition);
		float duration = Vector3.Distance(fromPosition, target.transform.localPosition) / 600f;
		TweenPosition tween = DCTweenPosition.Begin(fx, duration, target.transform.localPosition);
		tween.method = UITweener.Method.EaseIn;
		yield return new WaitForSeconds(duration);
		fx.GetComponent<ParticleSystem>().Stop();
		// The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
		// Length-1.
		ConditionData condition = this.conditions[UnityEngine.Random.Range(0, this.conditions.Length)];
		// The condition is applied only after the particle arrives, with the owner as its sender.
		target.cm.addCondition(condition, _chessman);
		yield return new WaitForSeconds(0.5f);
		yield break;
	}
}

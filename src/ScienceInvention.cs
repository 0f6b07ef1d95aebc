/*
 * At battle start, a living owner shows an alert, then a firework on itself, and then applies to
 * itself one condition chosen at random from a list parsed in onAdd. onAdd reads the
 * "capabilities" param as a JSON array of strings, each parsed as ConditionData JSON. _activate
 * and _deactivate subscribe the component to BattleStart, and onReceiveEvent starts
 * addRandomCondition on the owner.
 */
using System;
using System.Collections;
using JsonFx.Json;
using UnityEngine;

public class ScienceInvention : ChessmanComponent, IBattleStart
{
	/// <summary>
	/// Filled by onAdd and indexed at random by addRandomCondition.
	/// </summary>
	private ConditionData[] conditions;

	public ScienceInvention()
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
				// The outer array holds JSON strings; each one is deserialized separately into
				// ConditionData below.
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
				// A parse failure is only logged together with the raw param text.
				Debug.LogError("[ScienceInvention][onAdd] Parsing capabilities failed. " + ex.Message);
				Debug.LogError(_componentData.param["capabilities"]);
				array = null;
			}
		}
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_science_invention_title");
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_science_invention_desc");
	}

	public override string getAddonIconName()
	{
		return null;
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		if (e.type == ChessmanComponent.Type.BattleStart && _chessman.hp > 0f)
		{
			yield return StartCoroutine(this.addRandomCondition(_chessman));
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

	private IEnumerator addRandomCondition(Chessman chessman)
	{
		if (chessman != null)
		{
			GamePlayManager gm = GamePlayManager.instance;
			GameObject exclamation = gm.resourcePool.getNextObject("alert");
			// The alert appears 32 units right and up from the chessman.
			exclamation.placeIn(gm.bf.effectFolder, chessman.transform.localPosition + new Vector3(32f, 32f));
			Animation anim = exclamation.GetComponent<Animation>();
			anim.Play("alert");
			yield return new WaitForSeconds(1f);
			// After its 1 s animation, the alert is deactivated rather than destroyed.
			NGUITools.SetActiveSelf(exclamation, false);
			GameObject fx = gm.resourcePool.getNextObject("firework blue");
			fx.placeIn(gm.bf.effectFolder, chessman.transform.localPosition);
			yield return new WaitForSeconds(0.5f);
			// The int Random.Range excludes Length, so every entry can be chosen; the chessman
			// receives its own condition with the owner as sender.
			ConditionData randomCondition = this.conditions[UnityEngine.Random.Range(0, this.conditions.Length)];
			chessman.cm.addCondition(randomCondition, _chessman);
		}
		yield return null;
		yield break;
	}
}

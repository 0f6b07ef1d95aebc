/*
 * Damages nearby living chessmen in perform after playing out its shell effect. placeDeadFx
 * shrinks the shell and stopDeadFx shakes it and hides it. perform then places a landing effect on
 * this chessman's cell and starts one takeDamage coroutine per target, each with the same power.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Detonation : SelfDieListener
{
	/// <summary>
	/// The damage power written into each target's damage data. It is 1 unless the param sets
	/// "power".
	/// </summary>
	private float power = 1f;

	public override bool canBeDispelled()
	{
		return true;
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_detonation_title").Replace("{num}", power.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_detonation_desc").Replace("{num}", power.ToString());
	}

	public override string getAddonIconName()
	{
		return null;
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		if (_componentData != null && _componentData.param != null)
		{
			Dictionary<string, string> param = _componentData.param;
			if (param.ContainsKey("power"))
			{
				power = float.Parse(param["power"]);
			}
		}
	}

	protected override GameObject getDeadFx(GamePlayManager gm)
	{
		return gm.resourcePool.getNextObject("shell");
	}

	protected override void placeDeadFx(GamePlayManager gm)
	{
		base.placeDeadFx(gm);
		if (deadFx != null)
		{
			deadFx.transform.localScale = new Vector3(0.7f, 0.7f);
		}
	}

	protected override IEnumerator stopDeadFx(GamePlayManager gm)
	{
		if (deadFx != null)
		{
			yield return new WaitForSeconds(0.7f);
			float shakeDuration = 0.5f;
			yield return gm.StartCoroutine(gm.uiController.shakePosition(deadFx, shakeDuration));
			NGUITools.SetActiveSelf(deadFx, false);
			// Clearing deadFx makes any later call return without waiting or shaking again.
			deadFx = null;
		}
		yield return null;
	}

	protected override IEnumerator perform(GamePlayManager gm, GPEvent e)
	{
		yield return gm.StartCoroutine(stopDeadFx(gm));
		GameObject fx = gm.resourcePool.getNextObject("landing03");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0f));
		List<Chessman> targets = getDamageTargets();
		if (targets.Count <= 0)
		{
			yield break;
		}
		yield return new WaitForSeconds(0.4f);
		for (int i = 0; i < targets.Count; i++)
		{
			Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, targets[i]);
			damageData["power"] = power;
			// All damage coroutines start in the same frame, and only the last one is awaited.
			// perform therefore ends when that target's damage finishes, whatever state the others
			// are in.
			if (i == targets.Count - 1)
			{
				yield return gm.StartCoroutine(targets[i].takeDamage(_chessman, damageData));
			}
			else
			{
				gm.StartCoroutine(targets[i].takeDamage(_chessman, damageData));
			}
		}
	}

	private List<Chessman> getDamageTargets()
	{
		GamePlayManager instance = GamePlayManager.instance;
		List<Chessman> list = instance.bf.unitController.getNearChessman(_chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		// Walks the list backwards so RemoveAt does not shift entries still to be checked.
		// Chessmen at zero HP or less are dropped.
		for (int num = list.Count - 1; num >= 0; num--)
		{
			if (list[num].hp <= 0f)
			{
				list.RemoveAt(num);
			}
		}
		return list;
	}
}

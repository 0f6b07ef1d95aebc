/*
 * Action implementation that strikes enemy chessmen with lightning and can be used anywhere on the
 * map. onConfirmPoint charges a leader's SP and asks MagicMissile.getBulletTargets for targets in
 * the opposing camp, passing amount and power. It then runs noEnemyFlow or attackFlow, and finally
 * the event center's startEvent. attackFlow staggers one lightning hit per target while the screen
 * shakes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImpThunderstorm : ComponentImplement
{
	private WaitForSeconds waitLightning = new WaitForSeconds(0.1f);

	/// <summary>
	/// It is -1 by default, so a leader pays nothing unless a positive actionSP is set.
	/// </summary>
	private int costSP = -1;

	private float power = 1f;

	/// <summary>
	/// Passed to getBulletTargets and shown as {num} in the description.
	/// </summary>
	private int amount = 4;

	public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init(chessman, action, param);
		if (param != null)
		{
			if (param.ContainsKey("actionSP"))
			{
				costSP = int.Parse(param["actionSP"]);
			}
			if (param.ContainsKey("power"))
			{
				power = float.Parse(param["power"]);
			}
			if (param.ContainsKey("amount"))
			{
				amount = int.Parse(param["amount"]);
			}
		}
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_thunderstorm_title");
	}

	public override string getBattleDescription()
	{
		string text = DCLocalization.instance.Get("battleinfo_thunderstorm_desc");
		return text.Replace("{power}", power.ToString()).Replace("{num}", amount.ToString());
	}

	public override string getIconSpriteName()
	{
		return "action thunderstorm";
	}

	public override int getActionSP()
	{
		return costSP;
	}

	public override bool canDoAction()
	{
		return true;
	}

	public override List<Vector3> getValidPoints()
	{
		GamePlayManager instance = GamePlayManager.instance;
		return instance.bf.unitController.getFullMapPoints();
	}

	public override List<Vector3> getActionArea(Vector3 fromPoint)
	{
		return getValidPoints();
	}

	public override string descriptionForCannotPlayDialog()
	{
		return DCLocalization.instance.Get("you_cannot_do_it");
	}

	public override IEnumerator onConfirmPoint(Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;
		int sp = getActionSP();
		if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0)
		{
			_chessman.sp -= sp;
		}
		List<Chessman> targets = MagicMissile.getBulletTargets(gm, gm.getPlayer(_chessman.camp).againstCamp, _chessman, _action as IAddon, amount, power);
		if (targets == null || targets.Count == 0)
		{
			yield return gm.StartCoroutine(noEnemyFlow(gm));
		}
		else
		{
			yield return gm.StartCoroutine(attackFlow(gm, targets));
		}
		// startEvent runs after either flow, so it runs even when no target was hit.
		yield return gm.StartCoroutine(gm.eventCenter.startEvent());
	}

	private IEnumerator noEnemyFlow(GamePlayManager gm)
	{
		float duration = 1.5f;
		yield return new WaitForSeconds(0.5f);
		GameObject fx = gm.resourcePool.getNextObject("pl eletric explosion 02");
		fx.placeIn(gm.bf.effectFolder, gm.bf.getLocalPositionByChessman(_chessman));
		yield return gm.StartCoroutine(gm.uiController.shakeScreen(duration));
	}

	private IEnumerator attackFlow(GamePlayManager gm, List<Chessman> targets)
	{
		yield return new WaitForSeconds(0.5f);
		GameObject fx = gm.resourcePool.getNextObject("pl eletric explosion 02");
		fx.placeIn(gm.bf.effectFolder, gm.bf.getLocalPositionByChessman(_chessman));
		float timeForLast = 1f;
		float delay = 0.5f;
		// The shake covers the stagger plus the tail. Four targets give 0.5 × 4 + 1 = 3 seconds,
		// and a single target is raised to the 1.5-second minimum.
		float totalDuration = delay * (float)targets.Count + timeForLast;
		gm.StartCoroutine(gm.uiController.shakeScreen(Mathf.Max(1.5f, totalDuration)));
		IAddon attackerAddon = _action as IAddon;
		WaitForSeconds waitDelay = new WaitForSeconds(delay);
		int i = 0;
		while (i < targets.Count)
		{
			GameObject lightning = gm.resourcePool.getNextObject("lightning ground");
			lightning.placeIn(gm.bf.effectFolder, targetEffectPosition(gm, targets[i]));
			// Each hit runs on its own coroutine, so the next lightning starts 0.5 seconds later
			// without waiting for the damage. Hits still running after the final one-second wait
			// may continue after attackFlow ends.
			gm.StartCoroutine(attackOne(gm, attackerAddon, targets[i]));
			yield return waitDelay;
			i++;
		}
		yield return new WaitForSeconds(timeForLast);
	}

	private IEnumerator attackOne(GamePlayManager gm, IAddon attackerAddon, Chessman target)
	{
		// Damage lands 0.1 seconds after its lightning appears and comes from one unit above the
		// target's cell.
		yield return waitLightning;
		Hashtable damage = gm.eventCenter.getDefaultDamageData(_chessman, attackerAddon, target);
		damage["power"] = power;
		Vector3 fromPosition = gm.bf.pointToLocalPosition(target.point, 0f) + Vector3.up;
		yield return gm.StartCoroutine(target.takeDamage(fromPosition, damage));
	}

	private Vector3 targetEffectPosition(GamePlayManager gm, Chessman target)
	{
		// Scatters the lightning up to 64 units from the cell centre, with a new offset for every
		// hit.
		Vector3 vector = Random.insideUnitSphere * 64f;
		return gm.bf.pointToLocalPosition(target.point, 0f) + vector;
	}
}

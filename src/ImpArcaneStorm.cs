/*
 * Implements a blast at one enemy unit, followed by splash damage on the other enemies. The enemy
 * camp comes from the caster's player. Both the valid points and the highlighted area are the
 * points of every Regular-level enemy. On confirm, a leader caster pays SP and a dark ball flies
 * to the point. The chosen unit takes targetDamage, the remaining enemies take otherDamage in
 * distance rings around it, and the event center then processes the queued events. SP cost, main
 * damage and splash damage default to 6, 5 and 1, and init parameters can override them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImpArcaneStorm : ComponentImplement
{
	private int costSP = 6;
	private float targetDamage = 5;
	private float otherDamage = 1;
	public ImpArcaneStorm ()
	{
	}
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init (chessman, action, param);
		if (param != null) {
			if (param.ContainsKey ("actionSP")) {
				costSP = int.Parse(param ["actionSP"]);
			}
			if (param.ContainsKey ("target")) {
				targetDamage = float.Parse(param ["target"]);
			}
			if (param.ContainsKey ("other")) {
				otherDamage = float.Parse(param ["other"]);
			}
		}
	}
	public override string getBattleTitle () 
	{
		return DCLocalization.instance.Get ("battleinfo_arcane_storm_title");
	}
	public override string getBattleDescription () 
	{
		string desc = DCLocalization.instance.Get ("battleinfo_arcane_storm_desc");
		// Fills the {target} and {other} placeholders with the configured damage, for example 5
		// and 1 by default.
		return desc.Replace ("{target}", targetDamage.ToString()).Replace ("{other}", otherDamage.ToString());
	}
	public override string getIconSpriteName () 
	{
		return "action arcane storm";
	}
	public override int getActionSP ()
	{
		return costSP;
	}
	public override bool canDoAction()
	{
		GamePlayManager gm = GamePlayManager.instance;
		List<Chessman> list = gm.bf.unitController.getChessmanList (gm.getPlayer (_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.Regular);

		// The null check covers a lookup that may return null; getValidPoints returns null in the
		// same no-enemy case that this rejects.
		return list != null && list.Count > 0;
	}
	public override List<Vector3> getValidPoints()
	{
        GamePlayManager gm = GamePlayManager.instance;
        List<Chessman> list = gm.bf.unitController.getChessmanList(gm.getPlayer(_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.Regular);
        if (list != null && list.Count > 0)
        {
            List<Vector3> result = new List<Vector3>(list.Count);
            for (int i = 0, count = list.Count; i < count; i++)
            {
                result.Add(list[i].point);
            }

            return result;
        }
        return null;
	}
	public override List<Vector3> getActionArea(Vector3 fromPoint)
	{
        // Ignores fromPoint and highlights every Regular-level enemy point.
        return getValidPoints();
	}
	public override string descriptionForCannotPlayDialog ()
	{
		return DCLocalization.instance.Get ("you_cannot_do_it");
	}
	public override IEnumerator onConfirmPoint (Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;

		int cost = getActionSP ();
		if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0) {
			_chessman.sp -= cost;
		}
		
        Vector3 fromPosition = gm.bf.getLocalPositionByChessman(_chessman);
        Vector3 targetPosition = gm.bf.pointToLocalPosition(placeOn);

        float speed = 8;
        // Duration is the distance divided by 1024, so a 512-unit flight takes 0.5 s.
        float duration = Vector3.Distance(fromPosition, targetPosition) / 128.0f / speed;

        yield return new WaitForSeconds(0.25f);
        GameObject fx = gm.resourcePool.getNextObject("dark ball");
        fx.placeIn(gm.bf.effectFolder, fromPosition);

        DCTweenPosition.Begin(fx, duration, targetPosition);
        ParticleSystem particle = fx.GetComponent<ParticleSystem>();
        particle.Play(true);

        yield return new WaitForSeconds(duration);
        
        GameObject explosion = gm.resourcePool.getNextObject("hemi sphere");
        explosion.placeIn(gm.bf.effectFolder, targetPosition);
        // Switching the pooled explosion off and back on re-triggers its enable-time behaviour
        // even if it was still active.
        NGUITools.SetActiveSelf(explosion, false);
        NGUITools.SetActiveSelf(explosion, true);

        // The ball is stopped, cleared and hidden rather than destroyed, leaving the object to the
        // resource pool.
        particle.Stop(true);
        particle.Clear(true);
        NGUITools.SetActiveSelf(fx, false);

        Chessman targetChessman;
        if (gm.bf.unitController.tryGetChessman(placeOn, out targetChessman, UnitController.CapabilityFilterLevel.Regular))
        {
            Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, _action as IAddon, targetChessman);
            damageData["power"] = targetDamage;

            // Splash targets use the ImmuneLeaderSkill filter level rather than Regular, and the
            // main target is removed so it is not hit twice.
            List<Chessman> others = gm.bf.unitController.getChessmanList(gm.getPlayer(_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
            others.Remove(targetChessman);

            // The main hit is started without waiting; the 0.5 s pause lets it play before the
            // splash begins.
            gm.StartCoroutine(targetChessman.takeDamage(_chessman, damageData));
            yield return new WaitForSeconds(0.5f);

            if (others.Count > 0)
            {
                yield return gm.StartCoroutine(explosionEffect(gm, targetChessman, others));
            }
            // Queued events run once, after every hit has been started.
            yield return gm.StartCoroutine(gm.eventCenter.startEvent());
        }
	}

    private IEnumerator explosionEffect(GamePlayManager gm, Chessman target, List<Chessman> others)
    {
        Vector3 p = target.point;
        // Sorting by distance from the main target lets the loop below deliver hits ring by ring,
        // nearest first.
        others.Sort(delegate (Chessman x, Chessman y) {
            return Vector3.Distance(x.point, p).CompareTo(Vector3.Distance(y.point, p));
        });

        // one is the length of a unit diagonal, about 1.414, and each ring is one such diagonal
        // wider than the last.
        float one = Vector3.Distance(Vector3.zero, new Vector3(1.0f, 1.0f));
        float maxDistance = one;
        int lastM = 1;
        for (int i = 0; i < others.Count; i++)
        {
            float d = Vector3.Distance(others[i].point, p);
            Hashtable h = gm.eventCenter.getDefaultDamageData(_chessman, _action as IAddon, others[i]);
            // Entering a farther ring waits 0.3 s per ring crossed. A unit at distance 2 gives m =
            // ceil(1.414) = 2 and waits 0.3 s. A following unit at 4.5 gives m = ceil(3.18) = 4
            // and waits 0.6 s more. Units within the first ring are hit with no wait.
            if (d > maxDistance)
            {
                int m = Mathf.CeilToInt(d / one);
                maxDistance = one * m;
                yield return new WaitForSeconds(0.3f * (m - lastM));
                lastM = m;
            }
            h["power"] = otherDamage;
            // The main target, not the caster, is passed as the source of each splash hit.
            gm.StartCoroutine(others[i].takeDamage(target, h));
        }
        yield return new WaitForSeconds(0.6f);
    }
}

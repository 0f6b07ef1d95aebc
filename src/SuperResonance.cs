/*
 * Extends the leader-skill shot to every living enemy on the board. Targets come from the whole
 * opposing camp instead of an action area, and the list is shuffled. Plasma balls then fly 0.1 s
 * apart, each dealing the inherited power when it lands.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// When leader is alive, on leader skill, attack each enemy once
/// </summary>
public class SuperResonance : Resonance
{
    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_super_resonance_title")
            .Replace("{num}", power.ToString());
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_super_resonance_desc")
            .Replace("{num}", power.ToString());
    }

    /// <summary>
    /// Ignores attackingChessman and any action area. The opposing camp comes from this piece's
    /// player. Pieces with hp zero or below are removed in place from the list the controller
    /// returns.
    /// </summary>
    protected override List<Chessman> getAttackableList(GamePlayManager gm, Chessman attackingChessman)
    {
        var camp = gm.getPlayer(_chessman.camp).againstCamp;
        var result = gm.bf.unitController.getChessmanList(camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if(result!=null)
        {
            for(int i = result.Count-1; i >= 0; i--)
            {
                if (result[i].hp <= 0)
                {
                    result.RemoveAt(i);
                }
            }
        }
        return result;
    }

    protected override IEnumerator attack(GamePlayManager gm, List<Chessman> enemies)
    {
        var startPosition = gm.bf.pointToLocalPosition(_chessman.point);
        var fx = gm.resourcePool.getNextObject("beam purple");
        fx.placeIn(gm.bf.effectFolder, startPosition);

        yield return new WaitForSeconds(0.5f);

        // Swaps each position with a randomly chosen one, so the firing order changes between
        // casts.
        if (enemies!=null && enemies.Count>0)
        {
            for (int i = 0; i < enemies.Count; i++)
            {
                int switchIndex = UnityEngine.Random.Range(0, enemies.Count);
                var tmp = enemies[i];
                enemies[i] = enemies[switchIndex];
                enemies[switchIndex] = tmp;
            }

            // Landing positions and damage entries are built for all targets before the first
            // shot, index-aligned with the shuffled list.
            List<Vector3> endPositions = new List<Vector3>(enemies.Count);
            List<Hashtable> damageData = new List<Hashtable>(enemies.Count);
            for(int i = 0; i < enemies.Count; i++)
            {
                endPositions.Add(gm.bf.pointToLocalPosition(enemies[i].point));
                var d = gm.eventCenter.getDefaultDamageData(_chessman, this, enemies[i]);
                d["power"] = power;
                damageData.Add(d);
            }

            var delay = new WaitForSeconds(0.1f);
            // All shots but the last run unawaited, one every 0.1 s. Because the last shot is
            // awaited, with 4 enemies the attack ends once the fourth shot, launched 0.3 s after
            // the first, has dealt its damage. A longer earlier flight may still be running at
            // that point.
            for(int i = 0; i < enemies.Count-1; i++)
            {
                StartCoroutine(shotTarget(gm, enemies[i], startPosition, endPositions[i], damageData[i]));
                yield return delay;
            }

            int last = enemies.Count - 1;
            yield return StartCoroutine(shotTarget(gm, enemies[last], startPosition, endPositions[last], damageData[last]));
        }

        yield return null;
    }

    private IEnumerator shotTarget(GamePlayManager gm, Chessman target,
        Vector3 fromPosition, Vector3 toPosition, Hashtable damageData)
    {
        // Faster than Resonance's ball: 360 local units take 0.5 s at 720 per second.
        float speed = 720;
        float duration = Vector3.Distance(fromPosition, toPosition) / speed;

        var fx = gm.resourcePool.getNextObject("plasma ball");
        fx.placeIn(gm.bf.effectFolder, fromPosition);

        DCTweenPosition.Begin(fx, duration, toPosition);

        yield return new WaitForSeconds(duration);
        fx.GetComponent<ParticleSystem>().Stop();

        var hitFx = gm.resourcePool.getNextObject("hit");
        hitFx.placeIn(gm.bf.effectFolder, toPosition);

        yield return StartCoroutine(target.takeDamage(_chessman, damageData));
    }
}

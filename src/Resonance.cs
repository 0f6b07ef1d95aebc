/*
 * Fires a single magic shot when a leader skill triggers. While the piece's hp is not zero, it
 * finds enemies inside the action area of its first IUnitCombat component. After a beam effect, it
 * launches a plasma ball at one of them picked at random and deals damage with the configured
 * power. Targeting and the attack sequence are virtual, and SuperResonance overrides both.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// When leader is alive, on leader skill, attack one enemy in action area once
/// </summary>
public class Resonance : ChessmanComponent, IOnLeaderSkill
{
    /// <summary>
    /// Damage power written into the damage data. The power parameter overrides the default of 1
    /// and is parsed with invariant culture, so a dot is always the decimal separator.
    /// </summary>
    protected float power = 1;

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);

        if (_componentData.param != null && _componentData.param.ContainsKey("power"))
        {
            power = float.Parse(_componentData.param["power"], System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_resonance_title")
            .Replace("{num}", power.ToString());
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_resonance_desc")
            .Replace("{num}", power.ToString());
    }

    public override string getAddonIconName()
    {
        return null;
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        var gm = GamePlayManager.instance;

        if (e.type == Type.OnLeaderSkill && _chessman.hp != 0)
        {
            List<Chessman> attackableList = getAttackableList(gm, _chessman);
            yield return StartCoroutine(attack(gm, attackableList));
        }

        yield return null;
    }

    protected override void _activate()
    {
        var gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.OnLeaderSkill, this);
    }

    protected override void _deactivate()
    {
        var gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.OnLeaderSkill, this);
    }

    /// <summary>
    /// Uses the first IUnitCombat's area, so an AttackNearOne piece checks eight neighbours and a
    /// CrossOne piece four. It keeps pieces of any other camp whose hp is not zero. A piece without
    /// a combat component yields an empty list, never null.
    /// </summary>
    protected virtual List<Chessman> getAttackableList(GamePlayManager gm, Chessman attackingChessman)
    {
        var comps = attackingChessman.getComponents<IUnitCombat>();
        List<Chessman> result = new List<Chessman>();
        if (comps != null && comps.Count > 0)
        {
            List<Vector3> actionArea = comps[0].getActionArea(attackingChessman.point);
            Chessman chessman = null;
            for (int i = 0; i < actionArea.Count; i++)
            {
                if (gm.bf.unitController.tryGetChessman(actionArea[i], out chessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill) &&
                    chessman.camp != attackingChessman.camp && chessman.hp != 0)
                {
                    result.Add(chessman);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The beam always plays and 0.5 s always pass, even with no enemies. Only after that is a
    /// target drawn.
    /// </summary>
    protected virtual IEnumerator attack(GamePlayManager gm, List<Chessman> enemies)
    {
        var startPosition = gm.bf.pointToLocalPosition(_chessman.point);
        var fx = gm.resourcePool.getNextObject("beam purple");
        fx.placeIn(gm.bf.effectFolder, startPosition);

        yield return new WaitForSeconds(0.5f);

        if (enemies.Count != 0)
        {
            Chessman target = enemies[UnityEngine.Random.Range(0, enemies.Count)];
            var endPosition = gm.bf.pointToLocalPosition(target.point);

            var ball = gm.resourcePool.getNextObject("plasma ball");
            ball.placeIn(gm.bf.effectFolder, startPosition);

            // Flight time is distance over speed: 275 local units at 550 per second take 0.5 s.
            // The wait matches the tween, so the hit follows the ball's arrival.
            float speed = 550;
            float duration = Vector3.Distance(startPosition, endPosition) / speed;

            DCTweenPosition.Begin(ball, duration, endPosition);

            yield return new WaitForSeconds(duration);
            // Stop(true) also stops child particle systems before the hit effect appears.
            ball.GetComponent<ParticleSystem>().Stop(true);

            var hitFx = gm.resourcePool.getNextObject("hit");
            hitFx.placeIn(gm.bf.effectFolder, endPosition);

            var damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
            damageData["power"] = power;

            yield return StartCoroutine(target.takeDamage(_chessman, damageData));
        }

        yield return null;
    }
}

/*
 * Fires a sonic bolt at a random nearby enemy when its owner enters the battlefield alive.
 * onReceiveEvent checks that the event is DidEnterBattlefield and that the owner sent it, then
 * waits on attack. attack gathers near enemies, drops dead ones, flies the effect to a random
 * target and applies damage with a whole-number power between minPower and maxPower. When no
 * living enemy is near, nothing happens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Assault : ChessmanComponent, IDidEnterBattlefield
{
    /// <summary>
    /// Bounds of the damage roll, parsed as floats but truncated to int when the roll is made.
    /// </summary>
    private float minPower = 1;
    private float maxPower = 3;

    override public void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null)
        {
            if (_componentData.param.ContainsKey("minPower"))
            {
                minPower = System.Single.Parse(_componentData.param["minPower"]);
            }
            if (_componentData.param.ContainsKey("maxPower"))
            {
                maxPower = System.Single.Parse(_componentData.param["maxPower"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_assault_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_assault_desc").Replace("{min}", System.Convert.ToString(minPower)).Replace("{max}", System.Convert.ToString(maxPower));
    }

    override public IEnumerator onReceiveEvent(GPEvent e)
    {
        Chessman c = e.sender as Chessman;
        if (e.type == Type.DidEnterBattlefield && c == _chessman && _chessman.hp > 0)
        {
            yield return StartCoroutine(attack(_chessman));
        }
        yield return null;
    }

    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
    }

    private IEnumerator attack(Chessman attackingChessman)
    {
        GamePlayManager gm = GamePlayManager.instance;
        // Near enemies come from the unit controller for the owner's camp and cell, at the
        // ImmuneLeaderSkill filter level.
        List<Chessman> enemyList = gm.bf.unitController.getNearEnemies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        for (int i = enemyList.Count - 1; i >= 0; i--)
        {
            if (enemyList[i].hp <= 0)
            { // exclude invalid chessman
                enemyList.RemoveAt(i);
            }
        }
        if (enemyList.Count > 0)
        {
            Chessman target = enemyList[UnityEngine.Random.Range(0, enemyList.Count)];
            Vector3 startPosition = gm.bf.pointToLocalPosition(_chessman.point);
            Vector3 endPosition = gm.bf.pointToLocalPosition(target.point);
            GameObject fx = gm.resourcePool.getNextObject("sonic");
            fx.placeIn(gm.bf.effectFolder, startPosition);
            // Orients the effect along the line from the target back to the owner, with
            // Vector3.back as up.
            fx.transform.localRotation = Quaternion.LookRotation(startPosition - endPosition, Vector3.back);
            float speed = 480f;
            // Travel time is distance over 480 units per second; for example, 240 units take 0.5
            // seconds.
            float duration = Vector3.Distance(startPosition, endPosition) / speed;
            DCTweenPosition.Begin(fx, duration, endPosition);
            yield return new WaitForSeconds(duration);
            // Stop(true) halts the particle system and its children once the bolt arrives.
            fx.GetComponent<ParticleSystem>().Stop(true);
            GameObject hitFx = gm.resourcePool.getNextObject("hit");
            hitFx.placeIn(gm.bf.effectFolder, endPosition);
            System.Collections.Hashtable damageData = gm.eventCenter.getDefaultDamageData(attackingChessman, this, target);
            // Random.Range with int arguments excludes the upper bound, hence the +1. With min 1
            // and max 3 the roll is 1, 2 or 3; a max of 3.9 still truncates to 3.
            damageData["power"] = (float)(UnityEngine.Random.Range((int)this.minPower, (int)this.maxPower + 1));
            yield return StartCoroutine(target.takeDamage(attackingChessman, damageData));
        }
        yield return null;
    }
}

/*
 * Gives a chessman a reaction shot against enemies that arrive. When an enemy chessman raises the
 * DidEnterBattlefield event and both units are alive, the component shows an alert mark over its
 * owner and plays the owner's attack animation. It then flies a projectile to the newcomer and
 * deals damage that can miss. onAdd reads power, percent and effect from the component parameters,
 * and _activate and _deactivate register and unregister the component with the event center.
 * onReceiveEvent waits on the shootTarget coroutine for each qualifying event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Alert : ChessmanComponent, IDidEnterBattlefield
{
    /// <summary>
    /// Damage power written into the damage data, and shown in the title and description through
    /// the {num} placeholder.
    /// </summary>
    private float power = 1;
    /// <summary>
    /// Hit chance in percent, compared against an integer roll from 0 to 99.
    /// </summary>
    private float percent = 50;
    /// <summary>
    /// Name of the pooled projectile object; onAdd keeps it within the five names it accepts.
    /// </summary>
    private string effect = "arrow";

    public override string getAddonIconName()
    {
        return null;
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_alert_title").Replace("{num}", power.ToString());
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_alert_desc").Replace("{num}", power.ToString()).Replace("{percent}", percent.ToString());
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);

        if (_componentData.param != null)
        {
            if (_componentData.param.ContainsKey("power"))
            {
                power = float.Parse(_componentData.param["power"]);
            }
            if (_componentData.param.ContainsKey("percent"))
            {
                percent = float.Parse(_componentData.param["percent"]);
            }
            if (_componentData.param.ContainsKey("effect") && !string.IsNullOrEmpty(_componentData.param["effect"]))
            {
                effect = _componentData.param["effect"];
                // Any other name falls back to arrow after a warning, so the resource pool is only
                // asked for one of the accepted projectiles.
                if (effect != "fireball" && effect != "arrow" && effect != "rock" && effect != "shell" && effect != "plasma ball")
                {
                    Debug.LogWarning("[RemoteAttack][onAdd] Not supported effect: " + effect);
                    effect = "arrow";
                }
            }
        }
    }

    override public IEnumerator onReceiveEvent(GPEvent e)
    {
        Chessman c = e.sender as Chessman;
        if (_chessman.isEnemy(c) && c.hp > 0 && _chessman.hp > 0)
        {
            yield return StartCoroutine(shootTarget(c));
        }
        yield return null;
    }

    protected override void _activate()
    {
        GamePlayManager.instance.eventCenter.register(Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager.instance.eventCenter.unregister(Type.DidEnterBattlefield, this);
    }

    private IEnumerator shootTarget(Chessman target)
    {
        GamePlayManager gm = GamePlayManager.instance;
        GameObject exclamation = gm.resourcePool.getNextObject("alert");
        // The mark sits 32 units right of and above the owner's cell and is hidden after the
        // one-second wait.
        exclamation.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point) + new Vector3(32f, 32f));
        exclamation.GetComponent<Animation>().Play("alert");
        yield return new WaitForSeconds(1f);
        NGUITools.SetActiveSelf(exclamation, false);
        Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point);
        Vector3 toPosition = gm.bf.pointToLocalPosition(target.point);
        _chessman.attackingDepth();
        Vector3 offset = _chessman.offsetPointToOffsetVector(fromPosition, toPosition);
        _chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(offset), null, true);
        // Gives the attack animation time to play before the projectile appears.
        yield return new WaitForSeconds(0.4667f);
        float speed = 960f;
        // Flight time grows with distance at 960 units per second; for example, cells 480 units
        // apart give 0.5 seconds.
        float duration = Vector3.Distance(fromPosition, toPosition) / speed;
        GameObject effectObj = gm.resourcePool.getNextObject(effect);
        effectObj.placeIn(gm.bf.effectFolder, fromPosition);
        // Atan2 gives the direction in radians, which is turned into degrees about Z so the
        // projectile faces the target.
        float rad = Mathf.Atan2(toPosition.y - fromPosition.y, toPosition.x - fromPosition.x);
        effectObj.transform.localRotation = Quaternion.Euler(0, 0, rad / Mathf.PI * 180.0f);
        DCTweenPosition.Begin(effectObj, duration, toPosition);
        yield return new WaitForSeconds(duration);
        NGUITools.SetActiveSelf(effectObj, false);
        // Random.Range with int arguments excludes 100, so with percent 50 a roll of 0 to 49 hits
        // and 50 to 99 misses.
        bool isHit = percent > UnityEngine.Random.Range(0, 100);
        System.Collections.Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
        damageData["power"] = power;
        if (isHit)
        {
            GameObject fx = gm.resourcePool.getNextObject("hit");
            fx.placeIn(gm.bf.effectFolder, toPosition);
        }
        else
        {
            // A miss still goes through takeDamage, flagged isMiss, but shows no hit effect.
            damageData["isMiss"] = true;
        }
        yield return StartCoroutine(target.takeDamage(_chessman, damageData));
    }
}

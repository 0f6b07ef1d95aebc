/*
 * Trades the owner's health for an ally's maximum health. Another chessman of the owner's camp
 * must enter the battlefield, and both units must have nonzero hp. onReceiveEvent first runs
 * takeDamage, which shows a broken heart and hits the owner with damage of power damage. It then
 * runs addHp, which adds an ExtraHp condition carrying additionMaxHp to the newcomer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Consecration : ChessmanComponent, IDidEnterBattlefield
{
    /// <summary>
    /// Passed as text to the ExtraHp condition and shown as {num}; damage fills the {self}
    /// placeholder.
    /// </summary>
    private float additionMaxHp = 2;
    private float damage = 1;

    override public void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null)
        {
            if (_componentData.param.ContainsKey("damage"))
            {
                damage = System.Single.Parse(_componentData.param["damage"]);
            }
            if (_componentData.param.ContainsKey("additionMaxHp"))
            {
                additionMaxHp = System.Single.Parse(_componentData.param["additionMaxHp"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_consecration_title").Replace("{num}", additionMaxHp.ToString());
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_consecration_desc").Replace("{num}", additionMaxHp.ToString()).Replace("{self}", damage.ToString());
    }

    public override string getAddonIconName()
    {
        return null;
    }

    override public IEnumerator onReceiveEvent(GPEvent e)
    {
        Chessman sender = e.sender as Chessman;
        // The owner's own arrival does not trigger the effect, so it never pays for itself.
        if (e.type == Type.DidEnterBattlefield &&
            sender.camp == _chessman.camp &&
            sender != _chessman &&
            _chessman.hp != 0 && sender.hp != 0
        )
        {
            yield return StartCoroutine(takeDamage());
            yield return StartCoroutine(addHp(sender));
        }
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

    private IEnumerator takeDamage()
    {
        GamePlayManager gm = GamePlayManager.instance;
        // The owner is both the attacker and the target of this damage data.
        System.Collections.Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, _chessman);
        damageData["power"] = damage;
        GameObject fx = gm.resourcePool.getNextObject("broken heart");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
        yield return new WaitForSeconds(0.5f);
        // addHp starts only after this damage coroutine completes.
        yield return StartCoroutine(_chessman.takeDamage(_chessman, damageData));
    }

    private IEnumerator addHp(Chessman target)
    {
        GamePlayManager gm = GamePlayManager.instance;
        GameObject fx = gm.resourcePool.getNextObject("pickup heart");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
        yield return new WaitForSeconds(0.75f);
        ConditionData extraHpData = new ConditionData();
        extraHpData.name = "ExtraHp";
        extraHpData.param = new Dictionary<String, String>();
        // The condition receives the amount as a string; for example, 2 becomes "2".
        extraHpData.param.Add("additionMaxHp", additionMaxHp.ToString());
        target.cm.addCondition(extraHpData, _chessman);
    }
}

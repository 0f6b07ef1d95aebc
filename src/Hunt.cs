/*
 * When its own chessman enters while alive, this component picks one random nearby enemy that is
 * alive, not elite and stronger than itself. It flashes that enemy and kills it outright by
 * zeroing its hp and handing it to the dead flow, without going through takeDamage. _activate and
 * _deactivate manage the DidEnterBattlefield subscription.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hunt : ChessmanComponent, IDidEnterBattlefield
{
    public Hunt()
        : base()
    { }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_hunt_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_hunt_desc");
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        var c = e.sender as Chessman;
        if (e.type == ChessmanComponent.Type.DidEnterBattlefield
            && c == _chessman && _chessman.hp > 0)
        {
            yield return StartCoroutine(hunt(_chessman));
        }

        yield return null;
    }

    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    private IEnumerator hunt(Chessman attackingChessman)
    {
        GamePlayManager gm = GamePlayManager.instance;
        var enemyList = gm.bf.unitController.getNearEnemies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        for (int i = enemyList.Count - 1; i >= 0; --i)
        {
            // Only strictly stronger enemies stay. With own power 3, an enemy with power 3 is
            // removed and one with power 4 is kept. The loop runs backwards so removals do not
            // skip entries.
            if (enemyList[i].hp <= 0 || enemyList[i].cm.isElite() ||
                enemyList[i].power <= _chessman.power)
            {
                enemyList.RemoveAt(i);
            }
        }
        if (enemyList.Count > 0)
        {
            yield return new WaitForSeconds(0.5f);

            // The integer Random.Range excludes its upper bound, so any remaining enemy can be
            // chosen.
            Chessman target = enemyList[Random.Range(0, enemyList.Count)];
            GameObject fx = gm.resourcePool.getNextObject("flash fx");
            fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));

            yield return new WaitForSeconds(0.5f);
            Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
            // The kill sets hp to zero directly, and default damage data is built only so the dead
            // flow has a record of the source.
            target.hp = 0f;
            gm.deadFlow.addDeadChessman(target, damageData);
        }

        yield return null;
    }
}

/*
 * When its own chessman enters while alive, this component stuns every living chessman of the
 * opposing camp. It waits half a second, shows a charge effect on each enemy, waits 0.7 seconds
 * and then adds the Stunned condition to all of them. getValidEnemies builds the target list, and
 * _activate and _deactivate manage the DidEnterBattlefield subscription.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Intimidate : ChessmanComponent, IDidEnterBattlefield
{
    public Intimidate()
        : base()
    { }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_intimidate_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_intimidate_desc");
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        var c = e.sender as Chessman;
        if (e.type == ChessmanComponent.Type.DidEnterBattlefield
            && c == _chessman && _chessman.hp > 0)
        {
            yield return StartCoroutine(addStunToEnemies());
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

    private IEnumerator addStunToEnemies()
    {
        var enemyList = getValidEnemies();
        // With no living enemies, nothing happens and no effects are pulled from the pool.
        if (enemyList != null && enemyList.Count > 0)
        {
            yield return new WaitForSeconds(0.5f);
            GamePlayManager gm = GamePlayManager.instance;
            // Requests one effect per enemy, so fxList and enemyList share indices.
            var fxList = gm.resourcePool.getNextObject("charge end", enemyList.Count);
            for (int i = 0; i < enemyList.Count; ++i)
            {
                fxList[i].placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(enemyList[i].point));
            }
            yield return new WaitForSeconds(0.7f);

            // One ConditionData instance is shared by every stunned enemy, with this chessman as
            // the source.
            ConditionData stunnedData = new ConditionData();
            stunnedData.name = "Stunned";
            for (int i = 0; i < enemyList.Count; ++i)
            {
                enemyList[i].cm.addCondition(stunnedData, _chessman);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Takes the opposing camp's chessmen at the capability filter level and removes those with hp
    /// at or below zero, walking backwards so RemoveAt does not skip entries.
    /// </summary>
    private List<Chessman> getValidEnemies()
    {
        GamePlayManager gm = GamePlayManager.instance;
        var enemyList = gm.bf.unitController.getChessmanList(gm.getPlayer(_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        for (int i = enemyList.Count - 1; i >= 0; --i)
        {
            if (enemyList[i].hp <= 0)
            {
                enemyList.RemoveAt(i);
            }
        }
        return enemyList;
    }
}

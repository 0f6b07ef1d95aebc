/*
 * Turns one nearby enemy to the owner's side until the battle ends, triggered when the owner
 * enters the battlefield alive. getTarget picks a random living, non-elite near enemy.
 * onReceiveEvent plays an effect on that enemy and attaches a Charmed component of type BattleEnd
 * with the owner as sender, and that component switches the target's camp. A unit position change
 * is posted afterwards, and nothing happens if no target qualifies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Charm : ChessmanComponent, IDidEnterBattlefield
{
    public override bool canBeDispelled()
    {
        return true;
    }

    public override string getAddonIconName()
    {
        return null;
    }

    public override ChessmanComponent.Type getComponentType()
    {
        return Type.DidEnterBattlefield;
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_charm_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_charm_desc");
    }

    override public void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
    }

    override public IEnumerator onReceiveEvent(GPEvent e)
    {
        Chessman c = e.sender as Chessman;
        if (c == _chessman && _chessman.hp > 0)
        {
            Chessman target = getTarget();
            if (target != null)
            {
                GamePlayManager gm = GamePlayManager.instance;
                GameObject fx = gm.resourcePool.getNextObject("skull resonance");
                fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
                yield return new WaitForSeconds(0.5f);
                // Charmed listens for BattleEnd, so the camp switch it makes lasts until that
                // event.
                ChessmanComponentData data = new ChessmanComponentData();
                data.type = Type.BattleEnd;
                data.name = "Charmed";
                target.addComponent(data, _chessman);
                gm.bf.unitController.postUnitPositionChange();
            }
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

    private Chessman getTarget()
    {
        GamePlayManager gm = GamePlayManager.instance;
        List<Chessman> targets = gm.bf.unitController.getNearEnemies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        // A null list is treated like an empty one.
        if (targets == null)
        {
            return null;
        }
        // Iterates backward so removals leave the indices still to be visited intact.
        for (int i = targets.Count - 1; i >= 0; i--)
        {
            if (targets[i].hp <= 0 || targets[i].cm.isElite())
            {
                targets.RemoveAt(i);
            }
        }
        if (targets.Count > 0)
        {
            // Random.Range with int arguments excludes its upper bound, so every remaining index
            // can be picked.
            return targets[UnityEngine.Random.Range(0, targets.Count)];
        }
        else
        {
            return null;
        }
    }
}

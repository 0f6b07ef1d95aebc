/*
 * Strips components and conditions from enemies in the owner's action area when the owner enters
 * the battlefield alive. cleanUpTarget takes the first IUnitCombat component on the owner and asks
 * it for the action area at the owner's point. It collects the enemies standing on those points,
 * flashes each one and, after half a second, clears their components and conditions. It exits
 * early if the owner has no combat component, the area is empty or no enemy stands in it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CleanUp : ChessmanComponent, IDidEnterBattlefield
{
    override public void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_clean_up_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_clean_up_desc");
    }

    override public IEnumerator onReceiveEvent(GPEvent e)
    {
        Chessman c = e.sender as Chessman;
        if (e.type == Type.DidEnterBattlefield && c == _chessman && _chessman.hp > 0)
        {
            yield return StartCoroutine(cleanUpTarget());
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

    private IEnumerator cleanUpTarget()
    {
        GamePlayManager gm = GamePlayManager.instance;
        List<IUnitCombat> combatList = _chessman.getComponents<IUnitCombat>();
        if (combatList == null || combatList.Count == 0)
        {
            yield break;
        }
        // Only the first combat component defines the area.
        List<Vector3> combatArea = combatList[0].getActionArea(_chessman.point);
        if (combatArea == null || combatArea.Count == 0)
        {
            yield break;
        }
        List<Chessman> enemies = new List<Chessman>();
        for (int i = 0; i < combatArea.Count; i++)
        {
            Chessman target = null;
            // Enemies are kept regardless of their hp or elite status.
            if (gm.bf.unitController.tryGetChessman(combatArea[i], out target, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill) &&
                _chessman.isEnemy(target)
            )
            {
                enemies.Add(target);
            }
        }
        if (enemies.Count == 0)
        {
            yield break;
        }
        // The pool hands back one flash per enemy in a single call, matched to enemies by index.
        List<GameObject> fxList = gm.resourcePool.getNextObject("flash", enemies.Count);
        for (int i = 0; i < enemies.Count; i++)
        {
            fxList[i].placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(enemies[i].point));
        }
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < enemies.Count; i++)
        {
            // Clears both the chessman's own components and the conditions held by its condition
            // manager.
            enemies[i].clearComponents();
            enemies[i].cm.clearConditions();
        }
        yield return new WaitForSeconds(0.5f);
    }
}

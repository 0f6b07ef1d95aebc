/*
 * Plays a chessman onto a random empty board point that has at least one Dungeon-camp unit
 * reported by getNearAllies. checkCurrentChessman accepts the chessman only if the base check
 * passes and such a point exists. playChessman searches again, so the point it plays can differ
 * from any found during the check. Subclasses narrow the choice by overriding getNearAllyPosition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class NearAllyStrategy : FooStrategy
{

    public override bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        if (base.checkCurrentChessman(gm, player, targetChessman))
        {
            Vector3 chessmanPoint;
            return getNearAllyPosition(gm, player, targetChessman, out chessmanPoint);
        }
        return false;
    }

    public override IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        Vector3 targetPoint;
        if (getNearAllyPosition(gm, player, targetChessman, out targetPoint))
        {
            IChessmanAction action = getAction(targetChessman);
            // Nothing is played if the fresh search finds no point. Otherwise the action from
            // getAction runs to completion on that point.
            yield return gm.StartCoroutine( action.onConfirmPoint(targetPoint) );
        }

        yield return null;
    }

    protected virtual bool getNearAllyPosition(GamePlayManager gm, DCPlayer player, Chessman targetChessman, out Vector3 targetPoint)
    {
        targetPoint = Vector3.zero;

        List<Vector3> emptyPoints = gm.bf.unitController.getEmptyPoints();
        if (emptyPoints != null && emptyPoints.Count > 0)
        {
            // Filters the empty-point list in place, walking backwards so removals do not skip
            // entries.
            for (int i = emptyPoints.Count - 1; i >= 0; i--)
            {
                List<Chessman> allies = gm.bf.unitController.getNearAllies(DCPlayer.Camp.Dungeon, emptyPoints[i], UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
                if (allies == null || allies.Count <= 0)
                {
                    emptyPoints.RemoveAt(i);
                    continue;
                }
            }
        }

        if (emptyPoints.Count > 0)
        {
            targetPoint = emptyPoints[Random.Range(0, emptyPoints.Count)];
            return true;
        }

        return false;
    }


}

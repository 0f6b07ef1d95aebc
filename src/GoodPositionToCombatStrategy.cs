/*
 * Places a chessman on a valid point from which its attack area reaches at least one opposing
 * chessman. checkCurrentChessman accepts the chessman when its id passes and such a point exists.
 * playChessman searches again, picks one of the points at random and confirms it through a
 * playable action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 將棋子放在主角有技能範圍內的位置
/// </summary>
public class GoodPositionToCombatStrategy : FooStrategy
{
    public override bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        if (base.checkCurrentChessman(gm, player, targetChessman))
        {
            Vector3 targetPoint;
            return getGoodPosition(gm, player, targetChessman, out targetPoint);
        }
        return false;
    }

    public override System.Collections.IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        Vector3 targetPoint;
        if (getGoodPosition(gm, player, targetChessman, out targetPoint))
        {
            // The action is picked again here, so it may differ from the one whose valid points
            // were checked.
            IChessmanAction action = getAction(targetChessman);
            yield return gm.StartCoroutine(action.onConfirmPoint(targetPoint));
        }
        yield return null;
    }

    protected bool getGoodPosition(GamePlayManager gm, DCPlayer player, Chessman targetChessman, out Vector3 targetPoint)
    {
        targetPoint = new Vector3();
        List<Vector3> points = getGoodPositions(gm, player, targetChessman);
        if (points != null && points.Count > 0)
        {
            targetPoint = points[UnityEngine.Random.Range(0, points.Count)];
            return true;
        }

        return false;
    }

    /// <summary>
    /// 檢查可以執行action的牌格
    /// 再檢查這些牌格的coverRange是否有對手
    /// </summary>
    virtual protected List<Vector3> getGoodPositions(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        int range;
        var actionAreaFunc = getActionAreaFunc(targetChessman, out range);

        // The area function comes from a random combat component and the valid points from a
        // random playable action, and the two are chosen independently.
        IChessmanAction action = getAction(targetChessman);
        if (action == null) return null;

        List<Vector3> points = action.getValidPoints();
        if (points == null || points.Count == 0) return null;

        List<Chessman> enemies = gm.bf.unitController.getChessmanList(player.againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (enemies == null || enemies.Count == 0) return null;

        // A point is kept only if its area holds an enemy's point. With valid points P and Q and
        // the only enemy inside Q's area, just Q remains.
        for (int i = points.Count - 1; i >= 0; i--)
        {
            List<Vector3> areaPoints = actionAreaFunc(points[i], range);
            bool isInSomeones = false;
            for (int j = 0; j < enemies.Count; j++)
            {
                if (areaPoints.Contains(enemies[j].point))
                {
                    isInSomeones = true;
                    break;
                }
            }
            if (!isInSomeones)
            {
                points.RemoveAt(i);
            }
        }

        return points;
    }
}

/*
 * Places a chessman on a random empty point for which getNearEnemies, asked for the Dungeon camp,
 * finds nobody. checkCurrentChessman reports whether such a point exists. playChessman searches
 * again and confirms its point through a randomly picked playable action, so the point played may
 * differ from one seen during the check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 找出無人的安全位置
/// 可以先檢查一次是否有safe position，是的話，強制出牌。否則檢查整副牌。
/// </summary>
public class AwayEnemyStrategy : FooStrategy
{
    public override bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        if (base.checkCurrentChessman(gm, player, targetChessman))
        {
            Vector3 targetPoint;
            return getSafePosition(gm, player, targetChessman, out targetPoint);
        }
        return false;
    }

    public override System.Collections.IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        Vector3 targetPoint;
        if (getSafePosition(gm, player, targetChessman, out targetPoint))
        {
            IChessmanAction action = getAction(targetChessman);
            yield return gm.StartCoroutine(action.onConfirmPoint(targetPoint));
        }

        yield return null;
    }

    protected bool getSafePosition(GamePlayManager gm, DCPlayer player, Chessman targetChessman, out Vector3 targetPoint)
    {
        // targetPoint is the zero vector whenever false is returned.
        targetPoint = new Vector3();
        List<Vector3> points = gm.bf.unitController.getEmptyPoints();
        List<Chessman> nearEnemies;
        // The backwards loop lets RemoveAt drop points without skipping the one that shifts into
        // the freed index.
        for (int i = points.Count - 1; i >= 0; i--)
        {
            nearEnemies = gm.bf.unitController.getNearEnemies(DCPlayer.Camp.Dungeon, points[i], UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
            if (nearEnemies != null && nearEnemies.Count > 0)
            {
                points.RemoveAt(i);
            }
        }

        if (points.Count > 0)
        {
            // Random.Range with ints excludes the upper bound, so with 3 points the index is 0, 1
            // or 2.
            targetPoint = points[Random.Range(0, points.Count)];
            return true;
        }
        return false;
    }
}

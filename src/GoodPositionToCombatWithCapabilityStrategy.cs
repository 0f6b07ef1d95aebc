/*
 * Limits the combat-position search to enemies that carry at least one of the addon types named in
 * the "capabilities" parameter. It then keeps, as the base strategy does, the points whose attack
 * area reaches one of those enemies.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 與GoodPositionToCombatStrategy相似
/// 找出有攻擊範圍的牌格，除了攻擊範圍外，對方還必須有特定能力
/// 
/// 額外參數：
/// capabilities： 特定能力
/// </summary>
public class GoodPositionToCombatWithCapabilityStrategy : GoodPositionToCombatStrategy
{
    /// <summary>
    /// Stays null if the "capabilities" parameter is missing, in which case the filter below is
    /// skipped.
    /// </summary>
    string[] capabilities;

    public override void init(string[] chesspieces, Dictionary<string, string> param, float skipRate)
    {
        base.init(chesspieces, param, skipRate);

        if (param != null && param.ContainsKey("capabilities"))
        {
            // Entries are addon class names, split on commas, with empty entries dropped.
            capabilities = param["capabilities"].Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries);
        }
    }

    protected override List<Vector3> getGoodPositions(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        int range;
        var actionAreaFunc = getActionAreaFunc(targetChessman, out range);

        IChessmanAction action = getAction(targetChessman);
        if (action == null) return null;

        List<Vector3> points = action.getValidPoints();
        if (points == null || points.Count == 0) return null;

        List<Chessman> enemies = gm.bf.unitController.getChessmanList(player.againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (enemies == null || enemies.Count == 0) return null;

        #region 過濾掉沒有特定能力的棋子
        // The null check in the loop condition skips the filter entirely when no capabilities were
        // configured.
        for (int i = enemies.Count - 1; capabilities != null && i >= 0; i--)
        {
            List<IAddon> addons = enemies[i].getAllAddons();
            List<string> management = addons.ConvertAll<string>(iAddonToString);

            if (management == null || management.Count == 0)
            {
                enemies.RemoveAt(i);
                continue;
            }

            // hasCount counts the listed capabilities the enemy lacks, and the enemy is dropped
            // only when it lacks all of them. With capabilities A,B, an enemy with addons B,C is
            // kept and one with only C is removed. An empty capability list removes every enemy.
            int hasCount = 0;
            for (int j = 0; j < capabilities.Length; j++)
            {
                if (!management.Contains(capabilities[j]))
                {
                    hasCount++;
                }
            }
            // 所有能力都沒有符合
            if (hasCount == capabilities.Length)
            {
                enemies.RemoveAt(i);
            }
        }
        #endregion

        // If filtering left no enemies, every point is removed and an empty list is returned,
        // which getGoodPosition treats as failure.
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

    /// <summary>
    /// Maps an addon to its runtime class name, the form the capabilities list is matched against.
    /// </summary>
    private string iAddonToString(IAddon addonName)
    {
        return addonName.GetType().Name;
    }
}

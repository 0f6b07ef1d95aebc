/*
 * Limits the safe-position strategy to the turns listed in its "turns" parameter. init parses that
 * list once, and checkCurrentChessman accepts a chessman only when the base check passes and the
 * current turn number is in the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class AwayEnemyByTurnStrategy : AwayEnemyStrategy
{
    /// <summary>
    /// Stays empty when "turns" is absent or holds no integers, so checkCurrentChessman then always
    /// returns false.
    /// </summary>
    List<int> applyTurns = new List<int>();

    public override void init(string[] chesspieces, Dictionary<string, string> param, float skipRate)
    {
        base.init(chesspieces, param, skipRate);

        if (param != null
            && param.ContainsKey("turns")
            && !string.IsNullOrEmpty(param["turns"]))
        {
            string[] delim = new string[]{","};
            string[] texts = param["turns"].Split(delim, System.StringSplitOptions.RemoveEmptyEntries);
            if (texts != null)
            {
                int value;
                for (int i = 0; i < texts.Length; i++)
                {
                    // Entries that do not parse are skipped, so "1,3,x" yields turns 1 and 3.
                    if (int.TryParse(texts[i], out value))
                    {
                        applyTurns.Add(value);
                    }
                }
            }
        }
    }

    public override bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        if (base.checkCurrentChessman(gm, player, targetChessman)
            && applyTurns.Contains(gm.currentTurnNumber))
        {
            Vector3 targetPoint;
            return getSafePosition(gm, player, targetChessman, out targetPoint);
        }
        return false;
    }
}

/*
 * Scripted opponent for the tutorial: it never skips, accepts every chessman, and plays each one
 * by confirming its first action at board point (2,3).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class Tutorial_1_Strategy : DCScriptBase, IDungeonStrategy
{
    public void init(string[] chesspieces, Dictionary<string, string> param, float skipRate)
    {
    }

    public bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        return true;
    }

    public bool skipStrategy()
    {
        return false;
    }

    public IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        // The chessman must have at least one IChessmanAction component, since actions[0] is used
        // without a check.
        List<IChessmanAction> actions = targetChessman.getComponents<IChessmanAction>();
        Vector3 targetPoint = new Vector3(2, 3);
        yield return gm.StartCoroutine(actions[0].onConfirmPoint(targetPoint));
    }
}

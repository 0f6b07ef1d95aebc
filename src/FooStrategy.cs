/*
 * Serves as the default dungeon strategy and holds helpers for the placement strategies. init
 * stores an optional id list and a skip probability, checkCurrentChessman accepts only listed ids,
 * and playChessman does nothing. getAction and getActionAreaFunc pick a playable action and the
 * area function of a combat component.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

/// <summary>
/// 通用型
/// </summary>
public class FooStrategy : DCScriptBase, IDungeonStrategy
{
    protected List<string> ids;
    private float _skipRate;

    #region Interface
    public virtual void init(string[] chesspieces, Dictionary<string, string> param, float skipRate)
    {
        // A null chesspieces array leaves ids null, which makes checkCurrentChessman accept every
        // chessman.
        if (chesspieces != null)
        {
            ids = new List<string>(chesspieces);
        }
        else
        {
            ids = null;
        }
        _skipRate = skipRate;
    }

    public virtual bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        if (ids == null)
        {
            return true;
        }

        // The id is reduced by ChessmanData.getChessId before matching, so listed ids are compared
        // in that form.
        string curId = ChessmanData.getChessId(targetChessman.id);
        return ids.Contains(curId);
    }

    public virtual bool skipStrategy()
    {
        // With skipRate 0.3 about 30 percent of calls skip; with rate 0 none do, since the value
        // is never below 0.
        float value = UnityEngine.Random.Range(0, 1f);

        if (value < _skipRate)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public virtual IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        yield return null;
    }
    #endregion

    #region Helper
    protected IChessmanAction getAction(Chessman target)
    {
        List<IChessmanAction> actions = target.getComponents<IChessmanAction>();
        if (actions == null)
        {
            return null;
        }
        else
        {
            // Drops actions that can't be played now, then returns one of the rest at random, or
            // null if none remain.
            for (int i = actions.Count - 1; i >= 0; i--)
            {
                if (!actions[i].canPlay())
                {
                    actions.RemoveAt(i);
                }
            }

            if (actions.Count > 0)
            {
                return actions[UnityEngine.Random.Range(0, actions.Count)];
            }
        }
        return null;
    }

    protected Func<Vector3, int, List<Vector3>> getActionAreaFunc(Chessman targetChessman, out int range)
    {
        List<IUnitCombat> actions = targetChessman.getComponents<IUnitCombat>();
        string funcName;
        if (actions == null)
        {
            funcName = "AttackNearOne";
            range = 1;
        }
        else
        {
            // A random combat component supplies the range and, through its class name, the static
            // getActionArea to use; a class not listed falls back to AttackNearOne but keeps its
            // own range.
            IUnitCombat action = actions[UnityEngine.Random.Range(0, actions.Count)] as IUnitCombat;
            funcName = action.GetType().Name;
            range = action.getRange();
        }

        Func<Vector3, int, List<Vector3>> func;

        switch (funcName)
        {
        case "RemoteAttack":
            func = RemoteAttack.getActionArea;
            break;
        case "PenetrationAttack":
            func = PenetrationAttack.getActionArea;
            break;
        case "CrossOne":
            func = CrossOne.getActionArea;
            break;
        case "AttackNearOne":
        default:
            func = AttackNearOne.getActionArea;
            break;
        }
        return func;
    }
    #endregion
}

/*
 * Plays a chessman by picking a random playable action and a random valid point for it, and
 * accepts every chessman. Subclasses override checkCurrentChessman to restrict when it applies,
 * and use getAction as a shared helper.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class RandomStrategy : DCScriptBase, IDungeonStrategy
{
    public virtual void init( string[] chesspieces, Dictionary<string, string> param, float skipRate )
    {
    }

    public virtual bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        return true;
    }

    public virtual bool skipStrategy()
    {
        // Float Range includes both ends. The strategy is skipped when the draw falls below
        // _skipRate, so a rate of 0.25 skips about a quarter of the time.
        float value = Random.Range( 0, 1.0f );
        if(value < _skipRate)
        {
            return true;
        }

        return false;
    }

    public virtual IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        IChessmanAction action = getAction( targetChessman );
        if(action != null)
        {
            List<Vector3> validPoint = action.getValidPoints();
            if(validPoint != null && validPoint.Count > 0)
            {
                Vector3 targetPoint = validPoint[Random.Range(0, validPoint.Count)];
                yield return gm.StartCoroutine( action.onConfirmPoint( targetPoint ) );
            }
        }

        yield return null;
    }

    protected IChessmanAction getAction(Chessman target)
    {
        List<IChessmanAction> components = target.getComponents<IChessmanAction>();
        if(components == null)
        {
            return null;
        }
        
        // Discards actions that cannot play right now from the list returned by getComponents,
        // then picks one of the rest at random. Returns null when none remain.
        for(int i = components.Count - 1; i >= 0; i--)
        {
            if(!components[i].canPlay())
            {
                components.RemoveAt(i);
            }
        }

        if(components.Count > 0)
        {
            return components[Random.Range(0, components.Count)];
        }

        return null;
    }

    private float _skipRate;
}

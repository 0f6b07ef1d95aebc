/*
 * Narrows the melee attack to the four orthogonal neighbours. The base class's static
 * getActionArea reads the base's hidden offsets. So this class repeats that method against its own
 * array and routes the virtual instance overload to it, making targeting and counters use the
 * cross.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrossOne : AttackNearOne
{
    protected static new Vector3[] _offsetArea = new Vector3[]{
        new Vector3(0,-1),
        new Vector3(-1,0),new Vector3(1,0),
        new Vector3(0,1),
    };

    public static new List<Vector3> getActionArea(Vector3 fromPoint, int range)
    {
        GamePlayManager gm = GamePlayManager.instance;
        var result = new List<Vector3>(_offsetArea.Length);
        for (int i = 0, count = _offsetArea.Length; i < count; ++i)
        {
            var point = fromPoint + _offsetArea[i];
            if (!gm.bf.isOutside(point))
            {
                result.Add(point);
            }
        }
        return result;
    }

    public override List<Vector3> getActionArea(Vector3 fromPoint)
    {
        return CrossOne.getActionArea(fromPoint, 1);
    }
}

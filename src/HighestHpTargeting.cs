/*
 * Targets a random unit with the highest hp, taken from all units or from one camp if the camp
 * parameter names a DCPlayer.Camp member. Ties are kept and one of them is picked at random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HighestHpTargeting : DCScriptBase, ITargeting
{
    private string targetCamp;

    public bool getTargetPoint( GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint )
    {
        targetPoint = Vector3.zero;

        if (param != null && param.ContainsKey("camp"))
        {
            targetCamp = param["camp"];
        }

        List<Chessman> chessmanList = null;
        if (string.IsNullOrEmpty(targetCamp))
        {
            chessmanList = gm.bf.unitController.getChessmanList( UnitController.CapabilityFilterLevel.ImmuneLeaderSkill );
        }
        else
        {
            DCPlayer.Camp camp = (DCPlayer.Camp)Enum.Parse( typeof( DCPlayer.Camp ), targetCamp );
            chessmanList = gm.bf.unitController.getChessmanList( camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill );
        }

        float highetHp = float.MinValue;
        for(int i = 0; i < chessmanList.Count; i++)
        {
            if(chessmanList[i].hp > highetHp)
            {
                highetHp = chessmanList[i].hp;
            }
        }

        // The sentinel is only left unchanged when the list is empty, so this is the no-units
        // case.
        if(highetHp == float.MinValue)
        {
            return false;
        }

        // Example: hp values 5, 9, 9 keep the two 9s. Removal runs backwards so pending indices
        // stay valid.
        for(int i = chessmanList.Count - 1; i >= 0; i--)
        {
            if(chessmanList[i].hp < highetHp)
            {
                chessmanList.RemoveAt( i );
            }
        }

        targetPoint = chessmanList[UnityEngine.Random.Range( 0, chessmanList.Count )].point;
        return true;
    }
}

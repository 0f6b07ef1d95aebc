/*
 * Targets a random unit with the lowest hp, taken from all units or from one named camp. Units
 * tied at that value are chosen between at random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LowestHpTargeting : DCScriptBase, ITargeting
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

        // Starting at float.MaxValue means any unit lowers it. An empty list leaves it unchanged
        // and the method returns false.
        float lowetHp = float.MaxValue;
        for(int i = 0; i < chessmanList.Count; i++)
        {
            if(chessmanList[i].hp < lowetHp)
            {
                lowetHp = chessmanList[i].hp;
            }
        }

        if(lowetHp == float.MaxValue)
        {
            return false;
        }

        // Drops every unit above the minimum: hp 3, 7, 3 leaves the two 3s. The loop walks
        // backwards so RemoveAt keeps later indices valid.
        for(int i = chessmanList.Count - 1; i >= 0; i--)
        {
            if(chessmanList[i].hp > lowetHp)
            {
                chessmanList.RemoveAt( i );
            }
        }

        targetPoint = chessmanList[UnityEngine.Random.Range( 0, chessmanList.Count )].point;
        return true;
    }
}

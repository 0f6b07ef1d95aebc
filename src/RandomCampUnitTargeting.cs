/*
 * Targets the point of a randomly chosen unit. It searches every camp when no camp parameter is
 * set, or only the named DCPlayer.Camp otherwise, and fails when that set is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RandomCampUnitTargeting : DCScriptBase, ITargeting
{
    private string targetCamp;

    public bool getTargetPoint( GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint )
    {
        targetPoint = Vector3.zero;

        // A camp set by an earlier call on this instance stays in force when the parameter is
        // absent.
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
            // The camp text must match a member name exactly, or Enum.Parse throws.
            DCPlayer.Camp camp = (DCPlayer.Camp)Enum.Parse( typeof( DCPlayer.Camp ), targetCamp );
            chessmanList = gm.bf.unitController.getChessmanList( camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill );
        }

        if(chessmanList.Count > 0)
        {
            targetPoint = chessmanList[UnityEngine.Random.Range( 0, chessmanList.Count )].point;
            return true;
        }

        return false;
    }
}

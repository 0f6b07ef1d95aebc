/*
 * Picks a random unit on the board whose attached addons match the configured filters and returns
 * that unit's point as the skill target. Optional param entries choose the camp to search, one
 * addon type a unit must lack and one it must have. Addons are matched by the runtime class name
 * of each addon. Returns false when no unit survives the filters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AddonTargeting : DCScriptBase, ITargeting
{
    /// <summary>
    /// These fields are only overwritten when the matching key is present, so a value set by an
    /// earlier call on the same instance carries over to later calls that omit it.
    /// </summary>
    private string targetCamp;
    private string notHasAddonName;
    private string hasAddonName;

    public bool getTargetPoint( GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint )
    {
        targetPoint = Vector3.zero;
        if (param != null)
        {
            if (param.ContainsKey("notHasAddonName"))
            {
                notHasAddonName = param["notHasAddonName"];
            }
            if (param.ContainsKey("hasAddonName"))
            {
                hasAddonName = param["hasAddonName"];
            }
            if(param.ContainsKey("camp"))
            {
                targetCamp = param["camp"];
            }
        }

        List<Chessman> chessmanList = null;
        // An empty camp searches units of every camp. Otherwise the text must match a
        // DCPlayer.Camp member name exactly, or Enum.Parse throws.
        if (string.IsNullOrEmpty(targetCamp))
        {
            chessmanList = gm.bf.unitController.getChessmanList( UnitController.CapabilityFilterLevel.ImmuneLeaderSkill );
        }
        else
        {
            DCPlayer.Camp camp = (DCPlayer.Camp)Enum.Parse( typeof( DCPlayer.Camp ), targetCamp );
            chessmanList = gm.bf.unitController.getChessmanList( camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill );
        }

        List<IAddon> allAddons;
        List<string> allAddonsName = new List<string>();
        // Walks backwards so RemoveAt does not shift the indices still to be visited.
        for (int i = chessmanList.Count - 1; i >= 0; i--)
        {
            allAddons = chessmanList[i].getAllAddons();
            allAddonsName.Clear();
            for (int j = 0; j < allAddons.Count; j++)
            {
                allAddonsName.Add( allAddons[j].GetType().Name );
            }

            // With no notHasAddonName set, Contains(null) is false because type names are never
            // null, so this test removes nothing. The must-have test below is likewise skipped
            // when hasAddonName is empty.
            if (allAddonsName.Contains( notHasAddonName ))
            {
                chessmanList.RemoveAt( i );
            }
            else if (!string.IsNullOrEmpty( hasAddonName ) && !allAddonsName.Contains( hasAddonName ))
            {
                chessmanList.RemoveAt( i );
            }
        }

        if (chessmanList.Count > 0)
        {
            Chessman targetChessman = chessmanList[UnityEngine.Random.Range( 0, chessmanList.Count )];
            targetPoint = targetChessman.point;
            return true;
        }

        return false;
    }
}

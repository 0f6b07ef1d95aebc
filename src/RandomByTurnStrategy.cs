/*
 * Restricts the base random play to listed turn numbers. init reads a comma-separated turns
 * parameter, and checkCurrentChessman passes only on those turns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RandomByTurnStrategy : RandomStrategy
{

    List<int> applyTurns = new List<int>();

    public override void init( string[] chesspieces, Dictionary<string, string> param, float skipRate )
    {
        base.init( chesspieces, param, skipRate );
        if(param != null && param.ContainsKey("turns") && !String.IsNullOrEmpty(param["turns"]))
        {
            string[] separator = new string[] {","};
            // Example: "1,,3,x" yields turns 1 and 3. The split removes empty entries and TryParse
            // skips non-numeric ones.
            string[] turnsString = param["turns"].Split( separator, StringSplitOptions.RemoveEmptyEntries );
            if(turnsString != null)
            {
                int number;
                for (int i = 0; i < turnsString.Length; i++)
                {
                    if(int.TryParse(turnsString[i], out number))
                    {
                        applyTurns.Add( number );
                    }
                }
            }
        }
    }

    public override bool checkCurrentChessman( GamePlayManager gm, DCPlayer player, Chessman targetChessman )
    {
        // The base check is not consulted here; only the turn list decides.
        if(applyTurns.Contains(gm.currentTurnNumber))
        {
            return true;
        }

        return false;
    }
}

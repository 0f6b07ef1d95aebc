/*
 * A strategy set up by init with piece strings, parameters and a skip rate; it checks a target
 * chessman, can report a skip, and plays the chessman through an enumerator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public interface IDungeonStrategy {
	void init(string[] chesspieces, Dictionary<string, string> param, float skipRate);
	bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman);
	bool skipStrategy();
	IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman);
}

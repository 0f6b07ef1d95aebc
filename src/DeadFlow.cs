/*
 * Collects chessmen that died and plays their death handling in rounds, each round followed by the
 * queued gameplay events. gm is taken in Start from the GamePlayManager on the same object, so
 * runDeadFlow needs Start to have run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeadFlow : DCBase {
	GamePlayManager gm;
	List<Hashtable> _deadChessmanData = new List<Hashtable>();
	
	/// <summary>
	/// A chessman that is already pending is ignored, so its first damage data is the one kept.
	/// </summary>
	public void addDeadChessman(Chessman deadChessman, Hashtable damageData) {
		for (int i = 0; i < _deadChessmanData.Count; i++) {
			if (deadChessman == (_deadChessmanData[i]["chessman"] as Chessman)) {
				return;
			}
		}
		
		Hashtable data = new Hashtable(2);
		data.Add("chessman", deadChessman);
		data.Add("damageData", damageData);
		_deadChessmanData.Add(data);
	}

	public IEnumerator runDeadFlow() {
		// Deaths caused while a round runs are added to the emptied list, so rounds repeat until
		// none remain.
		while (_deadChessmanData.Count > 0) {
			yield return StartCoroutine(runDidDie());
		}

		yield return null;
	}

	private IEnumerator runDidDie() {
		List<Hashtable> tempChessmanData = new List<Hashtable>(_deadChessmanData);
		_deadChessmanData.Clear();
		
		int lastIndex = tempChessmanData.Count - 1;
		// All deaths but the last run at once without waiting, and only the last is awaited. For
		// example, with three deaths, indices 0 and 1 start and index 2 is waited on before events
		// run.
		for (int i = 0, count = tempChessmanData.Count - 1; i < count; i++) {
			Chessman deadChessman = tempChessmanData[i]["chessman"] as Chessman;
			Hashtable damageData = tempChessmanData[i]["damageData"] as Hashtable;
			StartCoroutine(deadChessman.deadFlow(damageData));
		}
		
		Chessman lastDeadChessman = tempChessmanData[lastIndex]["chessman"] as Chessman;
		Hashtable lastDamageData = tempChessmanData[lastIndex]["damageData"] as Hashtable;
		yield return StartCoroutine(lastDeadChessman.deadFlow(lastDamageData));
		yield return StartCoroutine(gm.eventCenter.startEvent());

		gm.bf.unitController.sortByOrder();
		for (int i = 0, count = tempChessmanData.Count; i < count; i++) {
			Chessman deadChessman = tempChessmanData[i]["chessman"] as Chessman;
			if (deadChessman != null) {
				deadChessman.inBattle = false;	
			}
		}
	}

	void Start () {
		gm = GetComponent<GamePlayManager>();
	}
}

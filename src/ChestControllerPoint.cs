using UnityEngine;
using System.Collections.Generic;

public partial class ChestController {
	/// <summary>
	/// Picks a random cell with no unit and no chest on it; false when there is none.
	/// </summary>
	private bool tryGetValidPoint(GamePlayManager gm, out Vector3 p) {
		List<Vector3> points = gm.bf.unitController.getEmptyPoints();
		points.RemoveAll(point => chestMap.ContainsKey(point));
		if (points.Count == 0) {
			p = Vector3.zero;
			return false;
		}
		p = points[Random.Range(0, points.Count)];
		return true;
	}
}

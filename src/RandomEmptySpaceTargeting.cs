/// <summary>
/// Picks one of the battlefield's empty points at random and ignores the valid points and
/// parameters it is given. If there are no empty points, it returns false with Vector3.zero.
/// </summary>
public class RandomEmptySpaceTargeting : DCScriptBase, ITargeting {
	
	public bool getTargetPoint (
		GamePlayManager gm,
		IChessmanAction action,
		System.Collections.Generic.List<UnityEngine.Vector3> validPoints,
		System.Collections.Generic.Dictionary<string, string> param,
		out UnityEngine.Vector3 targetPoint) {
		
		var emptyPoints = gm.bf.unitController.getEmptyPoints();
		if (emptyPoints.Count == 0) {
			targetPoint = UnityEngine.Vector3.zero;
			return false;
		}
		targetPoint = emptyPoints[UnityEngine.Random.Range(0, emptyPoints.Count)];
		return true;
	}
}

/*
 * Tests whether a board cell lies on a straight run of occupied cells on a 5x5 grid.
 * checkWithPoint walks from the point along x and along y, extending while isOK finds a chessman,
 * optionally of one camp. It keeps each direction whose run reaches the required length.
 * getAllMatchPoints merges the kept runs into one point list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PointMakeLine: IBattlefieldCondition
{
	public PointMakeLine(){
	}
	
	public List<Vector3> getAllMatchPoints(GamePlayManager gm, Vector3 point, Hashtable param){
		List<List<Vector3>> lines = getMatches(gm, point, param);
		if (lines != null) {
			// lines[0] is the x run if it qualified, otherwise the y run. When both qualify,
			// lines[1] is the y run, whose first entry is the start point already in the x run, so
			// that entry is dropped before merging.
			List<Vector3> minPoints = lines[0];
			if ( lines.Count > 1) {
				lines[1].RemoveAt(0);
				minPoints.AddRange(lines[1]);
			}
			
			return minPoints;
		}
		return null;
	}
	
	// 检查是否是一条线
	// param {length, targetCamp}
	public List<List<Vector3>> getMatches(GamePlayManager gm, Vector3 point, Hashtable param)
	{
		// 最短长度
		int length = 3;
		if (param != null && param.Contains("length")) {
			// Parameter values must be boxed ints; any other boxed type throws
			// InvalidCastException at these casts.
			length = (int) param["length"];
		}
		
		bool checkCamp = false;
		DCPlayer.Camp targetCamp = DCPlayer.Camp.Hero;
		if (param != null && param.Contains("targetCamp")) {
			checkCamp = true;
			targetCamp = (DCPlayer.Camp)(int) param["targetCamp"];
		}
		
		return checkWithPoint(gm, point, length, checkCamp, targetCamp);
	}
	
	protected List<List<Vector3>> checkWithPoint(GamePlayManager gm, Vector3 point, int length, bool checkCamp, DCPlayer.Camp targetCamp)
	{
		//可能的线
		List<Vector3> xmatches = new List<Vector3>(5);
		// The start cell is added without an isOK check, so it counts toward the length whether or
		// not it is occupied.
		xmatches.Add(point);
		
		// 检查x方向
		for(float x = point.x + 1.0f ; x < 5.0f; x++){
			Vector3 tmp = new Vector3(x, point.y);
			
			if (isOK(gm, tmp, checkCamp, targetCamp)) {
				xmatches.Add(tmp);
			}else {
				break;
			}
		}
		
		for(float x = point.x - 1.0f ; x >= 0.0f; x--){
			Vector3 tmp = new Vector3(x, point.y);
			if (isOK(gm, tmp, checkCamp, targetCamp)) {
				xmatches.Add(tmp);
			}else {
				break;
			}
		}
		
		List<Vector3> ymatches = new List<Vector3>(5);
		ymatches.Add(point);
		
		// 检查y方向
		for(float y = point.y + 1.0f ; y < 5.0f; y++){
			Vector3 tmp = new Vector3(point.x, y);
			if (isOK(gm, tmp, checkCamp, targetCamp)) {
				ymatches.Add(tmp);
			}else {
				break;
			}
		}
		
		for(float y = point.y - 1.0f ; y >= 0.0f; y--){
			Vector3 tmp = new Vector3(point.x, y);
			if (isOK(gm, tmp, checkCamp, targetCamp)) {
				ymatches.Add(tmp);
			}else {
				break;
			}
		}
		
		List<List<Vector3>> minMatches = null;
		
		if (xmatches.Count >= length) {
			if (minMatches == null) {
				minMatches = new List<List<Vector3>>(2);
			}
			minMatches.Add(xmatches);
		}
		
		if (ymatches.Count >= length) {
			if (minMatches == null) {
				minMatches = new List<List<Vector3>>(2);
			}
			minMatches.Add(ymatches);
		}
		
		return minMatches;
	}
	
	protected bool isOK(GamePlayManager gm, Vector3 p, bool checkCamp, DCPlayer.Camp targetCamp){
		Chessman cm = null;
		if (gm.bf.unitController.tryGetChessman(p, out cm, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill)) {
			if (checkCamp) {
				if (targetCamp == cm.camp){
					return true;
				}else {
					return false;
				}
			}else{
				return true;
			}
		}else {
			return false;
		}
	}
}

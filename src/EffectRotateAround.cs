/*
 * Spreads a number of pooled effect objects evenly on a circle around this object and spins them
 * each frame about its world position, as captured at the start. stopEffect stops their particles,
 * empties the list and removes this component. The emptied list is what ends the rotation
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectRotateAround : DCBase {

	private List<GameObject> fxList;

	public void startRotateEffect(string fxName, int number, float radius, float speed){
		GamePlayManager gm = GamePlayManager.instance;
		Vector3 localCenter = gameObject.transform.localPosition;
		Vector3 worldCenter = gameObject.transform.position;
		fxList = gm.resourcePool.getNextObject(fxName, number);
		// Angles are in radians: with number 4 the effects sit at 0, π/2, π and 3π/2 around the
		// local center.
		float stepAngle = 2f*Mathf.PI/number;
		for (int i=0; i<number; i++) {
			float angle = stepAngle * i;
			Vector3 pos = localCenter + new Vector3(Mathf.Cos(angle)*radius, Mathf.Sin(angle)*radius);
			fxList[i].placeIn(gm.bf.effectFolder, pos);
		}
		StartCoroutine(startToRotate(gm, worldCenter, speed));
	}

	public void stopEffect(){
		for (int i=0; i<fxList.Count; i++) fxList[i].GetComponent<ParticleSystem>().Stop();
		fxList.Clear();
		Destroy(this);
	}

	IEnumerator startToRotate(GamePlayManager gm, Vector3 center, float speed){
		while (fxList != null && fxList.Count > 0) {
			for (int i=0; i<fxList.Count; i++) {
				fxList[i].transform.RotateAround(center, Vector3.back, speed * Time.deltaTime);
			}
			yield return null;
		}
	}

}

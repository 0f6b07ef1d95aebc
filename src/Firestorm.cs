/*
 * Instantiates fireballNum fireballs and sends each one looping along its own named iTween path
 * while a target object shakes. The returned coroutine ends only after every fireball has been
 * removed. onfireballComplete is the iTween completion callback: it counts the laps of each
 * fireball, destroys a fireball after repeatTimes laps and sets isDone once all are gone.
 */
using UnityEngine;
using System.Collections;

public class Firestorm : DCBase {

	public GameObject fireballPrefab;
	public string pathPrefix = "firestorm_";
	public Vector3 displayLocalPosition;
	public int fireballNum;
	public int repeatTimes;

	private GameObject[] fireballs;
	private GameObject _shackObject;
	private int[] completeCounter;
	private int completeNum;
	private bool isDone;

	public Coroutine startEffect(Transform fireballParent, GameObject shackObject){
		_shackObject = shackObject;
		transform.localPosition = displayLocalPosition;
		return StartCoroutine(_startEffect(fireballParent));
	}

	IEnumerator _startEffect(Transform fireballParent){
		isDone = false;
		completeNum = 0;
		Hashtable args = new Hashtable();
		fireballs = new GameObject[fireballNum];
		completeCounter = new int[fireballNum];
		for (int i=0; i<fireballNum; i++) {
			completeCounter[i] = 0;
			fireballs[i] = Instantiate(fireballPrefab);

			fireballs[i].transform.parent = fireballParent;
			fireballs[i].transform.localScale = Vector3.one;
			fireballs[i].transform.localPosition = transform.localPosition;

			// With the default prefix and i equal to 2, the path name is firestorm_2, so a named
			// path must exist for each fireball index.
			args["path"] = iTweenPath.GetPath(string.Format(pathPrefix + "{0}", i));
			args["time"] = Random.Range(1f, 1.3f);
			args["delay"] = Random.Range(0f, 0.7f);
			args["easetype"] = iTween.EaseType.easeOutSine;
			args["looptype"] = iTween.LoopType.loop;
			args["oncompletetarget"] = gameObject;
			args["oncomplete"] = "onfireballComplete";
			args["oncompleteparams"] = fireballs[i];
			iTween.MoveTo(fireballs[i], args);
		}
		Hashtable cameraArg = new Hashtable();
		cameraArg["amount"] = new Vector3(-0.02f, -0.02f);
		// The shake length grows with the lap count: repeatTimes 3 gives 5.4 seconds. The shake
		// starts after 0.7 seconds, which is the longest random start delay.
		cameraArg["time"] = 1.8f*repeatTimes;
		yield return new WaitForSeconds(0.7f);
		iTween.ShakePosition(_shackObject, cameraArg);

		yield return new WaitForSeconds(1*(repeatTimes-1));
		// After a fixed wait of repeatTimes - 1 seconds, checks every frame until the last
		// fireball has been counted out.
		do yield return null; while (!isDone);
		yield return new WaitForSeconds(0.5f);
	}

	void onfireballComplete(Object fireball){
		GameObject f = fireball as GameObject;
		int trackIndex = System.Array.IndexOf(fireballs, f);
		completeCounter[trackIndex]++;
		if (completeCounter[trackIndex] >= repeatTimes) {
			completeNum++;
			iTween.Stop(f);
			Destroy(f);
		}
		if (completeNum == fireballs.Length) isDone = true;
	}
}

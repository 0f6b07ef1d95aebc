/*
 * Activates this object and its light sprites and puts them all at depth 95. Each sprite then
 * loops linearly along its own iTween path, with time and delay taken from the param entry at the
 * same index. lights, paths and param are paired by index.
 */
using UnityEngine;
using System;
using System.Collections;

public class LightAnimation : DCBase {
	public UISprite[] lights;
	public iTweenPath[] paths;
	public iTweenParam[] param;

	public void startAnimation(){
		NGUITools.SetActiveSelf(gameObject, true);
		setupDepth();
		enableSprites();
	}

	private void enableSprites(){
		for (int i=0; i<lights.Length; i++){
			NGUITools.SetActiveSelf(lights[i].gameObject, true);
			Hashtable hsh = getParam(i);
			iTween.MoveTo(lights[i].gameObject, hsh);
		}
	}

	private Hashtable getParam(int index){
		Hashtable ht = new Hashtable();
		ht["path"] = paths[index].nodes.ToArray();
		ht["looptype"] = iTween.LoopType.loop;
		ht["easetype"] = iTween.EaseType.linear;
		ht["time"] = param[index].time;
		ht["delay"] = param[index].delay;
		return ht;
	}

	private void setupDepth(){
		for (int i=0; i<lights.Length; i++) lights[i].depth = 95;
	}

	/// <summary>
	/// Serializable so the timing of each light can be edited in the inspector.
	/// </summary>
	[Serializable]
	public class iTweenParam{
		public float time;
		public float delay;
	}
}

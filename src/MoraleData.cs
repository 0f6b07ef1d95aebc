/*
 * JSON-convertible morale hit record; VectorConverter handles the Vector3 origin.
 */
using UnityEngine;

public class MoraleData : JsonData<MoraleData> {
	public DCPlayer.Camp targetCamp;
	public float hitHp;
	public string spriteStyle;
	public Vector3 fromPoint;
}

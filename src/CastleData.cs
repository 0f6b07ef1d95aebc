/*
 * Holds a castle's hero and dungeon keep and lose scores, its style and world position, serialized
 * through JsonData.
 */
using UnityEngine;

public class CastleData : JsonData<CastleData> {
	public float heroKeepScore;
	public float heroLoseScore;
	public float dungeonKeepScore;
	public float dungeonLoseScore;
	public GamePlayCastle.Style style;
	public Vector3 point;

	/// <summary>
	/// Zeroes every score and uses Style.None and Vector3.zero, so a default-constructed instance
	/// starts from known values.
	/// </summary>
	public CastleData() {
		init(0f, 0f, 0f, 0f, GamePlayCastle.Style.None, Vector3.zero);
	}

	public CastleData(float hKeepScore, float hLoseScore, float dKeepScore, float dLoseScore, GamePlayCastle.Style s, Vector3 p) {
		init(hKeepScore, hLoseScore, dKeepScore, dLoseScore, s, p);
	}

	private void init(float hKeepScore, float hLoseScore, float dKeepScore, float dLoseScore, GamePlayCastle.Style s, Vector3 p) {
		heroKeepScore = hKeepScore;
		heroLoseScore = hLoseScore;
		dungeonKeepScore = dKeepScore;
		dungeonLoseScore = dLoseScore;
		style = s;
		point = p;
	}
}

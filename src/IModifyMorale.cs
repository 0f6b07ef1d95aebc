/*
 * Computes a keep score from an original score and a score.
 */
using UnityEngine;

public interface IModifyMorale {
	float modifyKeepScore(float originalScore, float score);
}

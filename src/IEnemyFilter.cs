/*
 * Decides whether a given camp counts as an enemy.
 */
using UnityEngine;

public interface IEnemyFilter
{
	bool isEnemy(DCPlayer.Camp targetCamp);
}

/*
 * A named poke game with its point list and a finished flag.
 */
using UnityEngine;

public class PokeGameData
{
	public string pokeName;
	public UnityEngine.Vector2[] points;
	public bool finished;
}

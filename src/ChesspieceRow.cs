/*
 * Holds the list of display chessmen that make up one row.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChesspieceRow : DCBase
{
	public List<DisplayChessman> chesspieces;
}

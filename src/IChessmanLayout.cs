/*
 * Two layout switches an implementer provides: hidden and hand.
 */
using UnityEngine;

public interface IChessmanLayout
{
	void hiddenLayout();
	void handLayout();
}

/*
 * Handles a GPEvent through an enumerator that can yield.
 */
using UnityEngine;
using System.Collections;

public interface IGPEventHandler {
	IEnumerator onReceiveEvent(GPEvent e);
}

/*
 * A gem store set up with its page, with enter and leave enumerators that take the LobbyManager
 * and the page change parameters.
 */
using UnityEngine;
using System.Collections;

public interface IGemStore {
	void init(PageGemStore page);
	IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param);
	IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param);
}

/*
 * Implements the gem store page for iOS: it keeps the page reference from init and drops it on
 * destroy. enter and leave each only wait one frame, and gotoPreviousPage switches to "mid gem".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Nomads;

public class ImpIOSGemStore : DCScriptBase, IGemStore {

  PageGemStore _page;

  public void init(PageGemStore page) {
    _page = page;
  }

  void OnDestroy() {
    _page = null;
  }

  public IEnumerator enter(LobbyManager lm,
                           LobbyManager.ChangePageParam param) {

    yield return null;
  }

  public IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {

    yield return null;
  }

  void gotoPreviousPage() {
    LobbyManager lm = LobbyManager.instance;
    lm.changePage(lm.getPage("mid gem"));
  }
}

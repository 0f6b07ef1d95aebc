/*
 * Web gem store page: enter shows the title bar, waits for its returned duration, then opens a
 * small dialog whose button closes it and goes to "mid gem". The title bar's back action goes
 * there too. leave waits for the title bar to hide, and init and OnDestroy do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Nomads;

public class ImpWebGemStore : DCScriptBase, IGemStore {

  public void init(PageGemStore page) {

  }

  void OnDestroy() {

  }

  public IEnumerator enter(LobbyManager lm,
                           LobbyManager.ChangePageParam param) {
    DCLocalization l10n = DCLocalization.instance;
    float duration = lm.showTitleBar(l10n.Get("lobby_ttl_gem_store"), LobbyTitleBar.Size.Normal,
    () => {
      lm.changePage(lm.getPage("mid gem"));              
    });
    yield return new WaitForSeconds(duration);

    showWorkInProgressDialog();
  }

  public IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
    float duration = lm.hideTitleBar();
    yield return new WaitForSeconds(duration);
  }

  void showWorkInProgressDialog() {
    LobbyManager lm = LobbyManager.instance;
    DCLocalization l10n = DCLocalization.instance;

    ButtonInfo okButtonInfo = new ButtonInfo();
    okButtonInfo.buttonText = l10n.Get("dialog_btn_alright");
    // The page change is deferred until the dialog has finished hiding.
    okButtonInfo.callback = () => {
      lm.dialogController.hideTopDialogThen(
        () => {
          lm.changePage(lm.getPage("mid gem"));              
        });
    };
    
    List<ButtonInfo> buttonInfoList = new List<ButtonInfo>{okButtonInfo};
    lm.dialogController.showSmallDialog(l10n.Get("dialog_msg_gem_store_web"), buttonInfoList, true);
    
  }
}

/*
 * Meets ILogoStarter with nothing to do: enable and disable are empty, and the wait ends after a
 * single frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImpWebLogoStarter : ILogoStarter {
    // ------------------------------------------ //
    #region - implements ILogoStarter
    
    public void onLogoEnable(LogoManager lm) {
    }
    
    public void onLogoDisable(LogoManager lm) {
    }
    
    public IEnumerator waitForStarter(LogoManager lm) {
        yield return null;
    }
    
    #endregion
}

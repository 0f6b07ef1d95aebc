/*
 * Hooks for when a LogoManager is enabled or disabled, plus an enumerator to wait on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface ILogoStarter {
	void onLogoEnable(LogoManager lm);
	void onLogoDisable(LogoManager lm);
	IEnumerator waitForStarter(LogoManager lm);
}

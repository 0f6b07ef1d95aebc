/*
 * Tests the dialog controller's connection dialog and its panel depths. Before each case,
 * resetDialog swaps the live controller for a fresh instance built from a prefab. Each case then
 * calls show and hide methods and waits two seconds. After that it checks whether the mask, the
 * connection panel and the dialog background are active, and how the panel depths are ordered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestDialog : GamePlayTestScript {
    public TestDialog() {
    }

    /// <summary>
    /// The cases run in startTest's order, not the order they are declared in, so hide-and-show
    /// runs before show-and-hide.
    /// </summary>
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test Connection dialog");

        yield return StartCoroutine(testHideAndShowConnection());
        yield return StartCoroutine(testShowAndHideConnection());
        yield return StartCoroutine(testConnectionMessage());

        endTestCaseGroup();

        startTestCaseGroup("Test panel depth");

        yield return StartCoroutine(testShowDialogThenConnection());

        endTestCaseGroup();
    }

    /// <summary>
    /// The hide call follows the show call in the same frame, with no wait. After two seconds,
    /// every part must be inactive.
    /// </summary>
    private IEnumerator testShowAndHideConnection() {
        // Delete dialog and create a new one
        yield return StartCoroutine(resetDialog());

        WaitForSeconds waitAwhile = new WaitForSeconds(2);

        gm.uiController.dialogController.showConnecting();
        gm.uiController.dialogController.hideConnectionDialog();

        yield return waitAwhile;

        test(NGUITools.GetActive(gm.uiController.dialogController.gameObject), false, "Mask should be inactive");
        test(NGUITools.GetActive(gm.uiController.dialogController.connectionDialog.gameObject), false, "Connection panel should be inactive");
        test(NGUITools.GetActive(gm.uiController.dialogController.connectionDialog.connectionDialog), false, "Dialog background should be inactive");
    }

    /// <summary>
    /// Here the first show is allowed to settle before hide and show are called back to back. The
    /// final show must win, leaving all three objects active.
    /// </summary>
    private IEnumerator testHideAndShowConnection() {
        // Delete dialog and create a new one
        yield return StartCoroutine(resetDialog());
        
        WaitForSeconds waitAwhile = new WaitForSeconds(2);
        
        gm.uiController.dialogController.showConnecting();
        yield return waitAwhile;
        gm.uiController.dialogController.hideConnectionDialog();
        gm.uiController.dialogController.showConnecting();
        
        yield return waitAwhile;
        
        test(NGUITools.GetActive(gm.uiController.dialogController.gameObject), true, "Mask should be active");
        test(NGUITools.GetActive(gm.uiController.dialogController.connectionDialog.gameObject), true, "Connection panel should be active");
        test(NGUITools.GetActive(gm.uiController.dialogController.connectionDialog.connectionDialog), true, "Dialog background should be active");
    }    

    private IEnumerator testConnectionMessage() { 
        // Delete dialog and create a new one
        yield return StartCoroutine(resetDialog());

        WaitForSeconds waitAwhile = new WaitForSeconds(2);
        
        List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
        // The single button comes from connectionOKThenCloseButton, given a null argument.
        buttonInfoList.Add(gm.uiController.dialogController.connectionOKThenCloseButton(null));
        gm.uiController.dialogController.showConnectionMessage("Connection message", buttonInfoList);
        
        yield return waitAwhile; 
        
        test(NGUITools.GetActive(gm.uiController.dialogController.connectionDialog.connectionDialog), true, "Connection dialog should be active");
    } 

    /// <summary>
    /// A large dialog is opened first, then a connection dialog on top of it. The depth checks run
    /// twice: once after showConnecting and again after showConnectionMessage.
    /// </summary>
    private IEnumerator testShowDialogThenConnection() {
        // Delete dialog and create a new one
        yield return StartCoroutine(resetDialog());

        WaitForSeconds waitAwhile = new WaitForSeconds(2);

        gm.uiController.dialogController.showLargeDialog(null, "Title", "Description", null, true);
        
        yield return waitAwhile;

        gm.uiController.dialogController.showConnecting();

        yield return waitAwhile;
        UIPanel maskPanel = gm.uiController.dialogController.panel;
        UIPanel connectionPanel = gm.uiController.dialogController.connectionDialog.GetComponent<UIPanel>();
        // dialogs[0] is the large dialog opened above, because resetDialog started the case with a
        // new controller.
        DialogProxy dialogProxy = gm.uiController.dialogController.dialogs[0];
        
        // The expected order runs from bottom to top: the dialog proxy starts at depth 10, the
        // mask sits one above the proxy's final depth, and the connection panel sits above the
        // mask.
        test(dialogProxy.startDepth(), 10, "Depth of dialog proxy should swapped to bottom");
        test(maskPanel.depth, dialogProxy.finalDepth() + 1, "Mask depth should larger then dialog proxy");
        test(connectionPanel.depth > maskPanel.depth, true, "Connection panel should be top");
        
        // A null button list is passed to check that the depth order still holds on a second
        // showing.
        gm.uiController.dialogController.showConnectionMessage("message", null);
        
        yield return waitAwhile;
        
        test(dialogProxy.startDepth(), 10, "SecondTime : Depth of dialog proxy should swapped to bottom");
        test(maskPanel.depth, dialogProxy.finalDepth() + 1, "SecondTime : Mask depth should larger then dialog proxy");
        test(connectionPanel.depth > maskPanel.depth, true, "SecondTime : Connection panel should be top");
    }

    /// <summary>
    /// Rebuilds the dialog controller under the same parent, so no state from earlier cases carries
    /// over. The three end-of-frame yields give the new object time to start up before a case uses
    /// it.
    /// </summary>
    private IEnumerator resetDialog() {
        Transform p = gm.uiController.dialogController.transform.parent;
        // Unity's Destroy takes effect at the end of the frame, which is another reason the frames
        // are awaited below.
        Destroy(gm.uiController.dialogController.gameObject);
        GameObject prefab = (gameObject.GetComponent<TestingPrefabs>() as TestingPrefabs).dialogControllerPrefab;
        GameObject o = Instantiate(prefab) as GameObject;
        o.transform.parent = p;
        o.transform.localPosition = Vector3.zero;
        o.transform.localScale = Vector3.one;
        // The game manager's reference must point to the new instance, or later calls would reach
        // the destroyed controller.
        gm.uiController.dialogController = o.GetComponent<DCDialogController>();
        
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
    }
}

/*
 * Base behaviour for scripted tutorials that restrict the screen to one region and point at it.
 * Awake runs init, which hides both masks, all four blocking colliders, the arrow and the finger,
 * so every tutorial starts with nothing overlaid. Start then calls the onStart hook for
 * subclasses. Subclasses shape the masks with setHighLightArea and the colliders with
 * setClickArea, point with showFinger or showArrow, talk through showGuide, and call
 * finishTutorial at the end to record their index.
 */
using System.Collections.Generic;
using UnityEngine;

public class DCTutorial : DCBase
{
    protected enum FaceTo
    {
        Top,
        Bottom,
        Left,
        Right
    }

    public int tutorialIndex;

    public UISprite topMask;
    public UISprite bottomMask;

    public UIWidget leftCollider;
    public UIWidget rightCollider;
    public UIWidget topCollider;
    public UIWidget bottomCollider;

    public UISprite arrow;
    public UISprite finger;

    private void Awake()
    {
        init();
    }

    private void Start()
    {
        onStart();
    }

    protected virtual void init()
    {
        NGUITools.SetActiveSelf(topMask.gameObject, false);
        NGUITools.SetActiveSelf(bottomMask.gameObject, false);

        NGUITools.SetActiveSelf(topCollider.gameObject, false);
        NGUITools.SetActiveSelf(bottomCollider.gameObject, false);
        NGUITools.SetActiveSelf(leftCollider.gameObject, false);
        NGUITools.SetActiveSelf(rightCollider.gameObject, false);

        NGUITools.SetActiveSelf(arrow.gameObject, false);
        NGUITools.SetActiveSelf(finger.gameObject, false);
    }

    protected virtual void onStart()
    {
    }

    /// <summary>
    /// Hides all four blocking colliders, so none of them stops input and any area set by
    /// setClickArea is dropped.
    /// </summary>
    protected void enableClick()
    {
        NGUITools.SetActiveSelf(topCollider.gameObject, false);
        NGUITools.SetActiveSelf(bottomCollider.gameObject, false);
        NGUITools.SetActiveSelf(leftCollider.gameObject, false);
        NGUITools.SetActiveSelf(rightCollider.gameObject, false);
    }

    protected void disableClick()
    {
        this.setClickArea(0, 0, 0, 0);
    }

    /// <summary>
    /// Each collider is sized from a fixed base of 480 vertically or 320 horizontally. Top and
    /// right are subtracted and bottom and left are added, so bottom and left are usually passed as
    /// negative numbers. For example, setClickArea(100, -50, -80, 80) gives heights 380 and 430 and
    /// widths 240 and 240. With all zeros, as disableClick passes, the colliders take their base
    /// sizes.
    /// </summary>
    protected void setClickArea(int top, int bottom, int left, int right)
    {
        NGUITools.SetActiveSelf(topCollider.gameObject, true);
        NGUITools.SetActiveSelf(bottomCollider.gameObject, true);
        NGUITools.SetActiveSelf(leftCollider.gameObject, true);
        NGUITools.SetActiveSelf(rightCollider.gameObject, true);

        topCollider.height = (480 - top);
        bottomCollider.height = (480 + bottom);
        leftCollider.width = (320 + left);
        rightCollider.width = (320 - right);
    }

    protected void closeHighLight()
    {
        NGUITools.SetActiveSelf(topMask.gameObject, false);
        NGUITools.SetActiveSelf(bottomMask.gameObject, false);
    }

    /// <summary>
    /// Mask sizes use the same base of 480 as setClickArea: top is subtracted and bottom is added.
    /// The presets below trace this: (363, -283) gives masks 117 and 197 tall, (-284, -480) gives
    /// 764 and 0, and (480, 363) gives 0 and 843.
    /// </summary>
    protected void setHighLightArea(int top, int bottom)
    {
        NGUITools.SetActiveSelf(topMask.gameObject, true);
        NGUITools.SetActiveSelf(bottomMask.gameObject, true);

        topMask.height = (480 - top);
        bottomMask.height = (480 + bottom);
    }

    protected void highLightBattlefield()
    {
        setHighLightArea(363, -283);
    }

    protected void highLightHandChessman()
    {
        setHighLightArea(-284, -480);
    }

    protected void highLightGameplayTop()
    {
        setHighLightArea(480, 363);
    }

    /// <summary>
    /// Opens a large dialog with no chessman, the localized guide title and descText, then switches
    /// its portrait to the tutorial guide.
    /// </summary>
    protected void showGuide(DCDialogController dialogController, string descText, List<ButtonInfo> buttonInfoList)
    {
        DCLocalization l10n = DCLocalization.instance;
        var dialog = dialogController.showLargeDialog(null, l10n.Get("tutorial_guide"), descText, buttonInfoList);
        dialog.portraitChessman.useTutorialGuide();
    }

    /// <summary>
    /// The finger and the arrow are exclusive: showing one hides the other.
    /// </summary>
    protected void showFinger(int x, int y, FaceTo faceTo)
    {
        NGUITools.SetActiveSelf(arrow.gameObject, false);
        NGUITools.SetActiveSelf(finger.gameObject, true);
        finger.transform.localPosition = new Vector3(x, y);
        rotateSprite(finger.gameObject, faceTo);
    }

    protected void showArrow(int x, int y, FaceTo faceTo)
    {
        NGUITools.SetActiveSelf(arrow.gameObject, true);
        NGUITools.SetActiveSelf(finger.gameObject, false);
        arrow.transform.localPosition = new Vector3(x, y);
        rotateSprite(arrow.gameObject, faceTo);
    }

    protected void hideFingerAndArrow()
    {
        NGUITools.SetActiveSelf(arrow.gameObject, false);
        NGUITools.SetActiveSelf(finger.gameObject, false);
    }

    /// <summary>
    /// The rotation is set rather than added, so pointing the same sprite again replaces the angle
    /// it already had. Bottom is the sprite's unrotated direction.
    /// </summary>
    private void rotateSprite(GameObject o, FaceTo faceTo)
    {
        switch (faceTo)
        {
            case FaceTo.Left:
                o.transform.localRotation = Quaternion.Euler(0, 0, 270);
                break;
            case FaceTo.Right:
                o.transform.localRotation = Quaternion.Euler(0, 0, 90);
                break;
            case FaceTo.Top:
                o.transform.localRotation = Quaternion.Euler(0, 0, 180);
                break;
            default:
                o.transform.localRotation = Quaternion.Euler(0, 0, 0);
                break;
        }
    }

    /// <summary>
    /// Scans every GamePlayFlag under the battlefield's flag folder. It returns the first flag
    /// whose point equals targetPoint and whose event proxy holds a handler of type T, and puts
    /// that handler in the out parameter. A flag at the point with another handler type is skipped.
    /// When nothing matches, both the result and handler are null. Points are compared with Unity's
    /// Vector3 equality, which tolerates tiny float differences.
    /// </summary>
    protected GamePlayFlag getFlagByPointAndUEH<T>(GamePlayManager g, Vector3 targetPoint, out T handler)
        where T : class, IUIEventHandler
    {
        var flags = g.bf.flagFolder.GetComponentsInChildren<GamePlayFlag>();
        GamePlayFlag targetFlag = null;
        handler = null;

        for (int i = 0; i < flags.Length; ++i)
        {
            if (flags[i].point == targetPoint)
            {
                handler = flags[i].eventProxy.getHandler() as T;
                if (handler != null)
                {
                    targetFlag = flags[i];
                    break;
                }
            }
        }

        return targetFlag;
    }

    protected virtual void finishTutorial()
    {
        // Stores this tutorial's index, as text, under a key that every tutorial shares.
        Nomads.DataCenter.DefaultCenter().setData("finished tutorial", tutorialIndex.ToString());
    }
}

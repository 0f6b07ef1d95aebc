/*
 * Shows a UI card with a chessman's portrait, border, power and hp numbers, and an optional mask
 * with a label. createDisplayChessman instantiates the card prefab and fills it through useData.
 * The IChessmanLayout methods then choose which parts are visible and at what size.
 * useTutorialGuide and useNomadsIcon show fixed images instead and drop any stored data, which
 * getChessmanData hands back to callers such as the long-press handler.
 */
using UnityEngine;

public interface IChessmanLayout {
	void resizeDefault();
	void resize64();
	void resize88();

	// handlayout or disable layout;
	void handLayout();
	void hiddenLayout();
	void setLabel(string label, Color color);
	void clearLabel();
}

public class DisplayChessman : DCBase, IChessmanLayout {
	public DCUIEventHandler uiEventHandler;
	public UISprite sprite;
	public UISprite border;
	public UILabel powerLabel;
	public UILabel hpLabel;
	public UISprite mask;
	public UILabel maskLabel;

	/// <summary>
	/// Both data fields can be null: after useTutorialGuide or useNomadsIcon, or when useData
	/// receives null.
	/// </summary>
	private BoxData.ChessData _chessData;
	private ChessmanData _chessmanData;

	public static DisplayChessman createDisplayChessman(
		ChessmanData chessmanData, BoxData.ChessData chessData, Transform parent)
	{
		GameObject prefab = ResourceLoader.instance.getPrefab("Display Chessman");
		GameObject obj = (GameObject)GameObject.Instantiate(prefab);
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		DisplayChessman displayChessman = obj.GetComponent<DisplayChessman>();
		displayChessman.useData(chessmanData, chessData);
		return displayChessman;
	}

    public void useTutorialGuide() {
        _chessmanData = null;
        _chessData= null;

        ResourceLoader rl = ResourceLoader.instance;
        sprite.atlas = rl.getAtlas("Atlas/Common/common atlas");
        sprite.spriteName = "tutorial avatar";
        NGUITools.SetActiveSelf(this.gameObject, true);
        sprite.enabled = true;
        border.enabled = true;
        border.spriteName = "border Hero Leader";
        powerLabel.enabled = false;
        hpLabel.enabled = false;
        hasMask = false;
        maskLabel.enabled = false;
    }

    public void useNomadsIcon() {
        _chessmanData = null;
        _chessData= null;
        
        ResourceLoader rl = ResourceLoader.instance;
        sprite.atlas = rl.getAtlas("Atlas/Lobby/lobby atlas");
        sprite.spriteName = "nomads avatar";
        NGUITools.SetActiveSelf(this.gameObject, true);
        sprite.enabled = true;
        border.enabled = true;
        border.spriteName = "border message";
        powerLabel.enabled = false;
        hpLabel.enabled = false;
        hasMask = false;
        maskLabel.enabled = false;
    }

	public void useData(ChessmanData chessmanData, BoxData.ChessData chessData = null) {
        _chessmanData = chessmanData;
		_chessData = chessData;

        // With no data, only the fields are updated and the visuals stay as they were.
        if (_chessmanData == null) {
            return;
        }

		ResourceLoader rl = ResourceLoader.instance;
		sprite.atlas = rl.getAtlas("Atlas/Chessman/{atlas}".Replace("{atlas}", _chessmanData.atlas));
		sprite.spriteName = _chessmanData.sprite;
		
		powerLabel.text = _chessmanData.power.ToString();
        // Leaders show maxSp in the hp label in place of hp.
        if (_chessmanData.type == Chessman.ChessmanType.Leader) {
            hpLabel.text = _chessmanData.maxSp.ToString();
        } else {
            hpLabel.text = _chessmanData.hp.ToString();
        }
	}

    public ChessmanData getChessmanData() {
        return _chessmanData;
    }

    public BoxData.ChessData getChessData() {
        return _chessData;
    }

	/// <summary>
	/// Stacks the parts above baseDepth so the portrait, border, numbers, mask and mask label draw
	/// in that order.
	/// </summary>
	public void setBaseDepth(int baseDepth) {
		sprite.depth = baseDepth + 1; // layer0 background layer
		border.depth = baseDepth + 2; // layer1 border layer
        powerLabel.depth = hpLabel.depth = baseDepth + 4; // l3 number layer
        mask.depth = baseDepth + 5; // L4 mask layer
        maskLabel.depth = baseDepth + 6; // L4 mask layer
	}

	public void handLayout() {
        NGUITools.SetActiveSelf(this.gameObject, true);
        sprite.enabled = true;
        border.enabled = true;
        // Reads _chessmanData.type, so useData must have stored non-null data first. Leaders get a
        // border without number labels; other units show power and hp.
        if (_chessmanData.type == Chessman.ChessmanType.Leader) {
            border.spriteName = "border Hero Leader";
            powerLabel.enabled = false;
            hpLabel.enabled = false;
        }
        else {
            border.spriteName = "border Hero Unit power hp";
            powerLabel.enabled = true;
            hpLabel.enabled = true;
        }
        hasMask = false;
        maskLabel.enabled = false;
	}
        
    /// <summary>
    /// Wraps the mask sprite's enabled flag; handLayout, hiddenLayout and both fixed-image methods
    /// turn it off.
    /// </summary>
    public bool hasMask {
        get {
            return mask.enabled;
        } 
        set {
            mask.enabled = value;
        }
    }

	public void hiddenLayout() {
        sprite.enabled = false;
        border.enabled = false;
        hpLabel.enabled = false;
        powerLabel.enabled = false;
        hasMask = false;
        maskLabel.enabled = false;
        // The object is deactivated last, after each part has been disabled.
        NGUITools.SetActiveSelf(this.gameObject, false);
	}

	public void resizeDefault() {
        // Each preset passes the size, label positions and font sizes. resize64, for example,
        // gives a 64 by 64 collider, border and mask, a 56-pixel portrait, power at (-20,-21), hp
        // at (22,-21), and font size 15 for both the numbers and the mask label.
        resize(128, -39, -40, 43, -40, 30, 24);
	}

    public void resize64() {
        resize(64, -20, -21, 22, -21, 15, 15);
    }

    public void resize88() {
        resize(88, -27, -28, 30, -28, 20, 20);
    }

    public void setLabel(string label, Color color) {
        maskLabel.text = label;
        maskLabel.color = color;
        maskLabel.enabled = true;
    }

    public void clearLabel() {
        maskLabel.enabled = false;
    }

    private void resize(int size, int leftX, int leftY, int rightX, int rightY, int fontSize, int maskFontSize) {
        GetComponent<BoxCollider>().size = new Vector3(size, size);
        // The portrait is kept a little smaller than the border: 56 for 64, 78 for 88, and 115 for
        // 128 or any other size.
        switch (size) {
            case 64:
                sprite.height = sprite.width = 56;
                break;
            case 88:
                sprite.height = sprite.width = 78;
                break;
            case 128:
            default:
                sprite.height = sprite.width = 115;
                break;
        }
        border.height = border.width = size;
        mask.height = mask.width = size;
        powerLabel.fontSize = hpLabel.fontSize = fontSize;
        maskLabel.fontSize = maskFontSize;
        powerLabel.transform.localPosition = new Vector3(leftX, leftY);
        hpLabel.transform.localPosition = new Vector3(rightX, rightY);
    }

}

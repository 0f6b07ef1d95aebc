/*
 * Runs one tab of the lobby's bottom bar. Setting selected or disabled re-applies one of three
 * sprite-and-colour layouts, and disabled takes priority over selected. Clicking asks LobbyManager
 * to switch to the page named by toPage. While the tab is held down, its sprite and badge are
 * raised above neighbouring widgets. noteNumber shows or hides a count badge.
 */
using UnityEngine;

public class LobbyBottomTab : DCBase {
    public UISprite sprite;
    public UISprite noteIcon;
    public UILabel noteLabel;

    public Color disabledColor;

    /// <summary>
    /// The sprite names built from it are "tab X", "tab X selected" and "tab X disabled".
    /// </summary>
    public string tabName; // also sprite left name
    public string toPage;

    private bool _selected;
    private bool _disabled;
    private int _noteNumber;
    private Color labelColor;
    private Color noteColor;

    public bool selected {
        get {
            return _selected;
        } set {
            _selected = value;
            checkLayout();
        }
    }

    public bool disabled {
        get {
            return _disabled;
        } set {
            _disabled = value;
            checkLayout();
        }
    }

    public int noteNumber {
        get {
            return _noteNumber;
        } set {
            _noteNumber = value;

            // Zero hides the badge. Values below 99 show the number itself, and 99 or more shows
            // "99+". For example, 42 shows "42" and 99 shows "99+".
            if (_noteNumber == 0) {
                NGUITools.SetActiveSelf(noteIcon.gameObject, false);
            } else if (_noteNumber < 99) {
                noteLabel.text = _noteNumber.ToString();
                NGUITools.SetActiveSelf(noteIcon.gameObject, true);
            } else {
                noteLabel.text = "99+";
                NGUITools.SetActiveSelf(noteIcon.gameObject, true);
            }
        }
    }

    /// <summary>
    /// The inspector colours are cached so that normal and selected layouts can restore them after
    /// the disabled layout has overwritten both with disabledColor.
    /// </summary>
    void Start() {
        labelColor = noteLabel.color;
        noteColor = noteIcon.color;
    }

    void OnClick() {
        LobbyManager lm = LobbyManager.instance;
        // getPage returns null for an unknown name. changePage then only leaves the current page
        // and enters none.
        LobbyPage page = lm.getPage(toPage);

        lm.changePage(page);
    }

    void OnPress(bool isDown) {
        if (isDown) {
            focusDepth();
        } else {
            resetDepth();
        }
    }

    private void checkLayout() {
        if (_disabled) {
            disabledLayout();
            return;
        }

        if (_selected) {
            selectedLayout();
            return;
        }

        normalLayout();
    }

    private void normalLayout() {
        GetComponent<Collider>().enabled = true;
        sprite.spriteName = string.Format("tab {0}", tabName);

        noteIcon.color = noteColor;
        noteLabel.color = labelColor;
    }

    private void selectedLayout() {
        GetComponent<Collider>().enabled = true;
        sprite.spriteName = string.Format("tab {0} selected", tabName);

        noteIcon.color = noteColor;
        noteLabel.color = labelColor;
    }

    private void disabledLayout() {
        // With the collider off, OnClick and OnPress no longer reach a disabled tab.
        GetComponent<Collider>().enabled = false;
        sprite.spriteName = string.Format("tab {0} disabled", tabName);

        noteIcon.color = disabledColor;
        noteLabel.color = disabledColor;
    }

    private void resetDepth() {
        setBaseDepth(2);
    }

    private void focusDepth() {
        setBaseDepth(10);
    }

    /// <summary>
    /// Sprite, icon and label are stacked at base, base+1 and base+2 so the badge always draws over
    /// the tab. A pressed tab uses base 10 and a released one uses base 2.
    /// </summary>
    private void setBaseDepth(int baseDepth) {
        sprite.depth = baseDepth;
        noteIcon.depth = baseDepth + 1;
        noteLabel.depth = baseDepth + 2;
    }
}

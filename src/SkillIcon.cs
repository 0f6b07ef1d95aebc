/*
 * Sets up a skill button. A one-time init assigns atlases and draw depths to the sprites. Each
 * changeLayout call then picks the border sprite and press-scale effect from the skill type, sets
 * the icon sprite, shows or hides the skill-point cost, and passes the handler to the event
 * handler component.
 */
using UnityEngine;

public class SkillIcon : DCBase {
    public enum SkillType {
        Proactive,
        Passive,
        Disabled
    }

    public UISprite background;
    public UISprite skillIcon;
    public UISprite border;
    public UISprite spIcon;
    public UILabel spLabel;
    public DCUIEventHandler eventHandler;

    /// <summary>
    /// Set after the first changeLayout call, so the atlases and depths are assigned only once.
    /// </summary>
    private bool _isInit = false;

    private void init() {
        var commonAtlas = ResourceLoader.instance.getAtlas("Atlas/Common/common atlas");
        background.atlas = commonAtlas;
        // Depths order drawing from back to front: background 51, icon 52, label 54 and border 55,
        // so the border is drawn over the icon.
        background.depth = 51;

        skillIcon.atlas = ResourceLoader.instance.getAtlas("Atlas/ComponentIcon/component atlas");
        skillIcon.depth = 52;

        border.atlas = commonAtlas;
        border.depth = 55;

        spLabel.depth = 54;
    }

    public void changeLayout(SkillType type, string spriteName, int sp, IUIEventHandler handler) {
        if (!_isInit) {
            init();
            _isInit = true;
        }

        // border
        switch (type) {
            case SkillType.Proactive:
                border.spriteName = "skill border";
                GetComponent<UIButtonScale>().enabled = true;
            break;
            case SkillType.Passive:
                border.spriteName = "skill passive border";
                GetComponent<UIButtonScale>().enabled = false;
            break;
            // Disabled and any other value end up here, and this case differs from Passive only in
            // the border sprite.
            default:
                border.spriteName = "skill disabled border";
                GetComponent<UIButtonScale>().enabled = false;
            break;
        }
        // Resizes the border to the dimensions of the newly chosen sprite.
        border.MakePixelPerfect();

        // icon
        if (spriteName == null || spriteName.Length == 0) {
            skillIcon.spriteName = "action fireball";
        } else {
            skillIcon.spriteName = spriteName;
        }
        skillIcon.MakePixelPerfect();

        // sp
        if (sp < 0) {
            spIcon.enabled = false;
            spLabel.enabled = false;
        } else {
            spLabel.text = sp.ToString();
            spIcon.enabled = true;
            spLabel.enabled = true;
        }

        eventHandler.setHandler(handler);
    }
}

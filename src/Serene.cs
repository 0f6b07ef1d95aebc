/*
 * Grants SP to the hero's leaders at battle end while this chessman is alive. The chessman plays
 * its attack animation and an aura effect. After a one-second wait, each hero leader gains
 * `amount` SP and shows a floating number. Only Hero-camp chessmen grant SP, though the animation
 * and aura play for any camp. `amount` comes from a component parameter and fills the title and
 * description.
 */
using System.Collections;
using UnityEngine;

public class Serene : ChessmanComponent, IBattleEnd {
    float amount = 1.0f;

    public Serene() {
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null && _componentData.param.ContainsKey("amount")) {
            amount = float.Parse(_componentData.param["amount"]);
        }
    }

    public override string getBattleTitle() {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get("battleinfo_serene_title").Replace("{num}", amount.ToString());
    }

    public override string getBattleDescription() {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get("battleinfo_serene_desc").Replace("{num}", amount.ToString());
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        // Dead chessmen skip the effect, though the handler still completes.
        if (e.type == Type.BattleEnd && _chessman.hp > 0.0f) {
            yield return StartCoroutine(addSP());
        }
        yield return null;
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(Type.BattleEnd, this);
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(Type.BattleEnd, this);
    }

    IEnumerator addSP() {
        GamePlayManager gm = GamePlayManager.instance;
        _chessman.attackingDepth();
        yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));

        GameObject fx = gm.resourcePool.getNextObject("ground aura");
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        yield return new UnityEngine.WaitForSeconds(1f);

        // Requires a non-empty hero leader list; with no leaders, only the animation and aura
        // play.
        if (_chessman.camp == DCPlayer.Camp.Hero && gm.hero.leader != null && gm.hero.leader.Count > 0) {
            for (int i = 0; i < gm.hero.leader.Count; i += 1) {
                GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.SP);
                number.transform.localPosition = gm.bf.getLocalPositionByChessman(gm.hero.leader[i]);
                number.label.text = string.Format("{0}", amount);
                number.jump();

                // Each leader receives the full amount rather than a share; two leaders with
                // amount 1 gain 1 SP each.
                gm.hero.leader[i].sp += amount;
            }
        }
        // Restores the sprite and depth after the grant, mirroring the `attackingDepth` call at
        // the start.
        _chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
        yield return null;
    }
}

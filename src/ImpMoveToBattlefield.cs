/*
 * Places a chessman from the hand onto an empty battlefield point, or summons a different chessman
 * named by the 'id' param. init chooses the summon id and loads its data only when it differs from
 * the caster's id; getValidPoints lists empty points and canDoAction needs at least one.
 * getActionArea merges the areas of combat components, either the chessman's own or temporary ones
 * built from the summon data. onConfirmPoint removes the card from the hand, runs the summon flow,
 * and hides the card when another chessman was summoned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImpMoveToBattlefield : ComponentImplement {

    private ChessmanData chessmanData;
    private string summonId;

    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param) {
        base.init(chessman, action, param);

        if (param != null && param.ContainsKey("id")) {
            summonId = param["id"];
        } else {
            // Without an 'id' the chessman summons itself, and chessmanData stays null and is
            // passed to the summon flow unchanged.
            summonId = _chessman.id;
        }

        if (summonId != _chessman.id) {
            chessmanData = ResourceLoader.instance.getChessmanData(summonId);
        }
    }

    #region Implement UI

    public override string getBattleTitle() {
        return null;
    }

    public override string getBattleDescription() {
        return null;
    }

    public override string getIconSpriteName() {
        return null;
    }
    #endregion

    #region Implement Action

    public override int getActionSP() {
        // no meaning
        return -1;
    }

    public override SkillIcon.SkillType getActionType() {
        return SkillIcon.SkillType.Proactive;
    }

    public override bool canDoAction() {
        return getValidPoints().Count > 0;
    }

    public override List<Vector3> getValidPoints() {
        return GamePlayManager.instance.bf.unitController.getEmptyPoints();
    }

    public override List<Vector3> getActionArea(Vector3 fromPoint) {
        List<IUnitCombat> combats = getCombats();
        if (combats != null) {
            List<Vector3> area = null;
            // Every combat's area is appended to the first list, duplicates included; two combats
            // covering 3 and 4 points yield 7 entries. No combats list gives null.
            for (int i = 0; i < combats.Count; ++i) {
                if (area == null) {
                    area = combats[i].getActionArea(fromPoint);
                } else {
                    area.AddRange(combats[i].getActionArea(fromPoint));
                }
            }
            return area;
        }
        return null;
    }

    public override string descriptionForCannotPlayDialog() {
        return DCLocalization.instance.Get("bf_no_space_to_summon");
    }

    public override IEnumerator onConfirmPoint(Vector3 placeOn) {
        GamePlayManager gm = GamePlayManager.instance;
        DCPlayer player = gm.getPlayer(_chessman.camp);

        // remove hand
        player.didPlayChessman(_chessman);

        // begin flow
        yield return gm.StartCoroutine(gm.summonFlow.startSummonFlow(player, _chessman, chessmanData, placeOn));

        // hide skill card
        if (_chessman.id != summonId) {
            // For a self-summon the object stays active, because the card is the unit being
            // placed.
            NGUITools.SetActiveSelf(_chessman.gameObject, false);
        }
    }

    #endregion

    private List<IUnitCombat> getCombats() {
        if (_chessman.id == summonId) {
            return _chessman.getComponents<IUnitCombat>();
        } else {
            // if summon target is other chessman, we must generate third party add-offs to get area, and destroy it after query.
            _chessman.clearTempFolder();
            // Each combat component in the summon data becomes a temporary component in the
            // cleared temp folder.
            List<ChessmanComponentData> combatDatas = chessmanData.getComponents<IUnitCombat>();
            if (combatDatas != null) {
                List<IUnitCombat> combats = new List<IUnitCombat>(combatDatas.Count);
                for (int i = 0, iMax = combatDatas.Count; i < iMax; ++i) {
                    // The component type is resolved from its stored name and added to the temp
                    // folder, then initialized with the summon's data and no sender.
                    ChessmanComponent addon = _chessman.tempFolder.AddComponent(System.Type.GetType(combatDatas[i].name)) as ChessmanComponent;
                    addon.onAdd(_chessman, combatDatas[i], null);
                    combats.Add(addon as IUnitCombat);
                }
                return combats;
            }
        }
        return null;
    }
}

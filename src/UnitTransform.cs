/*
 * At battle end, a living non-elite chessman is replaced on the same cell by a new chessman built
 * from `transformId` chessman data. The old unit plays a disappear animation and leaves through
 * its forced-leave flow. The new unit is then placed, registered with the unit controller and the
 * chest controller, announced by a DidEnterBattlefield event, and animated in. `transformId` and
 * the description key can be overridden by component parameters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitTransform : ChessmanComponent, IBattleEnd {
    string transformId = "148";
    string battleDescKey = "battleinfo_unit_transform_frost_giant";

    public UnitTransform() {
    }

    public override string getBattleTitle() {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get("battleinfo_unit_transform_title");
    }

    public override string getBattleDescription() {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get(battleDescKey);
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null) {
            if (_componentData.param.ContainsKey("battleDescKey")) {
                battleDescKey = _componentData.param["battleDescKey"];
            }
            if (_componentData.param.ContainsKey("transformId")) {
                transformId = _componentData.param["transformId"];
            }
        }
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(Type.BattleEnd, this);
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(Type.BattleEnd, this);
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        // Elite units do not transform.
        if (_chessman.hp > 0.0f && !_chessman.cm.isElite()) {
            GamePlayManager gm = GamePlayManager.instance;
            yield return gm.StartCoroutine(startTransform(gm));
        }
        yield return null;
    }

    IEnumerator startTransform(GamePlayManager gm) {
        // The replacement is created before the old unit leaves, and it waits off-board until it
        // is placed.
        Chessman newChessman = createNewChessman(gm);
        // The cell is captured before `forceLeaveFlow` runs, and the new unit is placed on this
        // captured value.
        Vector3 point = _chessman.point;
        Vector3 targetPosition = gm.bf.pointToLocalPosition(point);
        _chessman.attackingDepth();
        yield return gm.StartCoroutine(_chessman.playSpriteFolderAnimation("chessman disappear"));

        yield return gm.StartCoroutine(_chessman.forceLeaveFlow());

        GameObject fx = gm.resourcePool.getNextObject("firework blue");
        fx.placeIn(gm.bf.effectFolder, targetPosition);

        newChessman.gameObject.placeIn(gm.bf.unitFolder, targetPosition);
        gm.bf.unitController.tryAddUnit(newChessman, point);
        newChessman.didEnterBattlefield();
        // The chest controller reacts before DidEnterBattlefield is pushed, so chest handling on
        // entry completes before other listeners see the event.
        yield return gm.bf.chestController.onChessmanEnterBattlefield(newChessman);

        Hashtable didEnterData = gm.eventCenter.defaultData(Type.DidEnterBattlefield);
        didEnterData["chessman"] = newChessman;
        gm.eventCenter.pushEvent(Type.DidEnterBattlefield, newChessman, didEnterData);
        yield return gm.StartCoroutine(newChessman.playSpriteFolderAnimation("chessman appear", true));
        // Posts the position change last, after the new unit is fully on the board.
        gm.bf.unitController.postUnitPositionChange();
    }

    Chessman createNewChessman(GamePlayManager gm) {
        ChessmanFactory cf = ChessmanFactory.instance;
        ChessmanData chessmanData = ResourceLoader.instance.getChessmanData(transformId);
        // Spawns far outside the board so the new unit stays out of view until `startTransform`
        // places it.
        Vector3 position = new Vector3(10000.0f, 10000.0f);

        Chessman newChessman = cf.createChessman(chessmanData, gm.bf.unitFolder, position, _chessman.camp);
        // Activates the new object explicitly because it must be active before it is placed.
        NGUITools.SetActiveSelf(newChessman.gameObject, true);
        return newChessman;
    }
}

/*
 * Makes its chessman swap between two moods and hop across the board. Entering the battlefield
 * picks Excited or Melancholy at random. Each BattleEnd then looks for a square beside an enemy,
 * teleports there with animations, flips the mood and heals by healPower if hurt. setState swaps
 * the FirstAttack and Stealth conditions to match sickState, and the title shows the mood only
 * while in battle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SickGame : ChessmanComponent, IDidEnterBattlefield {
    // Variable
    public enum SickState {Excited, Melancholy}; // 亢奮 憂鬱
    /// <summary>
    /// Reads Excited, the enum default, until the first DidEnterBattlefield sets it.
    /// </summary>
    private SickState sickState;
    private int healPower = 1;
    
    // Method
    public override string getAddonIconName() {
        return null;
    }

    public override string getBattleTitle() {
        DCLocalization localization = DCLocalization.instance;
        // Outside battle a generic title is used regardless of sickState.
        if (_chessman.inBattle) {
            if (sickState == SickState.Excited) {
                return localization.Get("battleinfo_sick_game_title_excited");
            } else {
                return localization.Get("battleinfo_sick_game_title_melancholy");
            }
        } else {
            return localization.Get("battleinfo_sick_game_title");
        }
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_sick_game_desc").Replace("{num}", healPower.ToString());
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        // BattleEnd is not tied to a sender, so every battle end moves this chessman whenever a
        // target square exists.
        if (e.type == ChessmanComponent.Type.BattleEnd) { // Move
            Vector3 nextPosition;
            if (tryGetNextPosition(out nextPosition)) {
                yield return StartCoroutine(moveFlow(nextPosition));
            }
        } else {
            Chessman c = e.sender as Chessman;
            if (c == _chessman) { // Randomize state
                // Range on ints excludes the upper bound, so this yields 0 or 1, which casts to
                // Excited or Melancholy.
                int randomState = Random.Range(0, 2);
                setState((SickState)randomState);
            }
        }

        yield return null;
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
        gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }

    public SickState getState() {
		return sickState;
    }

    private IEnumerator moveFlow(Vector3 targetPoint) { // target position: empty point or unit point
        GamePlayManager gm = GamePlayManager.instance;

        // The steps run in order: vanish animation, drop effect and sprite moved to the target,
        // appear animation, and only then the controller's moveChessman, so the logical position
        // changes after the visual one.
        _chessman.attackingDepth();
        yield return StartCoroutine(_chessman.playSpriteFolderAnimation("chessman disappear", false));

        GameObject fx = gm.resourcePool.getNextObject("drop");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(targetPoint, 0f));
        _chessman.transform.localPosition = gm.bf.pointToLocalPosition(targetPoint, 0f);

        yield return StartCoroutine(_chessman.playSpriteFolderAnimation("chessman appear", true));
        gm.bf.unitController.moveChessman(_chessman, targetPoint);
        // Every move flips the mood, so Excited becomes Melancholy and back again.
        if (sickState == SickState.Excited) {
            setState(SickState.Melancholy);
        } else {
            setState(SickState.Excited);
        }

        if (_chessman.hp < _chessman.maxHp) {
            yield return StartCoroutine(healAnimation(gm));
        }

        gm.bf.unitController.postUnitPositionChange();
    }

    private IEnumerator healAnimation(GamePlayManager gm) {
        _chessman.attackingDepth();
        yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));

        GameObject fx = gm.resourcePool.getNextObject("circular light");
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        yield return new WaitForSeconds(0.2f);

        // Together with the 0.2 s above, hp rises about 0.95 s after the light effect is placed.
        yield return new WaitForSeconds(0.75f); // wait for final attack frame
        _chessman.hp += healPower;

        GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
        number.transform.localPosition = gm.bf.pointToLocalPosition(_chessman.point);
        number.label.text = string.Format("{0}", healPower);
        number.jump();

        ParticleSystem particleSystem = fx.GetComponent<ParticleSystem>();
        particleSystem.Stop();

        _chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
    }

    private bool tryGetNextPosition(out Vector3 targetPosition) {
        GamePlayManager gm = GamePlayManager.instance;
        DCPlayer.Camp enemyCamp = gm.getPlayer(_chessman.camp).againstCamp;
        List<Chessman> enemyList = gm.bf.unitController.getChessmanList(enemyCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        targetPosition = Vector3.zero;
        // With no enemies there is nowhere to go, so the chessman stays put and no move flow runs.
        if (enemyList == null || enemyList.Count == 0) { return false; }

        List<Vector3> pointsHaveNoTargets = gm.bf.unitController.getEmptyPoints();
        // The current square joins the candidates, so the chessman may stay where it is when it
        // already stands beside an enemy.
        pointsHaveNoTargets.Add(_chessman.point);

        // minRange is the diagonal length √2, about 1.414, so all eight surrounding squares count
        // as adjacent.
        float minRange = Vector3.Distance(Vector3.zero, new Vector3(1f, 1f));
        // Walks backwards so that RemoveAt does not shift indices that have not been visited yet.
        for (int i = pointsHaveNoTargets.Count - 1; i >= 0; i--) {
            float minDistance = 99f;
            // The inner loop stops at the first enemy within minRange. Otherwise minDistance ends
            // as the distance to the last enemy, which is beyond range. Example: candidate (2,3)
            // with an enemy at (3,4) gives 1.414 and is kept; with the only enemy at (4,3) it
            // gives 2 and is removed.
            for (int j = 0; j < enemyList.Count; j++) {
                minDistance = Vector3.Distance(pointsHaveNoTargets[i], enemyList[j].point);
                if (minDistance <= minRange) { break; }
            }
            if (minDistance > minRange) { pointsHaveNoTargets.RemoveAt(i); }
        }
        if (pointsHaveNoTargets.Count == 0) { return false; }

        int randomIndex = Random.Range(0, pointsHaveNoTargets.Count);
        targetPosition = pointsHaveNoTargets[randomIndex];

        return true;
    }

    private void setState(SickState newState) {
        ConditionData excited = new ConditionData();
        excited.name = "FirstAttack";
        ConditionData melancholy = new ConditionData();
        melancholy.name = "Stealth";

        if (newState == SickState.Excited) { // 亢奮
            // Removes the opposite mood's condition before adding the new one, so the two moods'
            // conditions are swapped rather than stacked.
            _chessman.cm.removeCondition(_chessman.cm.findCondition(melancholy));
            _chessman.cm.addCondition(excited, null);
        } else { // 憂鬱
            _chessman.cm.removeCondition(_chessman.cm.findCondition(excited));
            _chessman.cm.addCondition(melancholy, null);
        }
        sickState = newState;

        GamePlayManager.instance.bf.unitController.sortByOrder();
    }
}

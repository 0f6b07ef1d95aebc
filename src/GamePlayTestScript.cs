/*
 * Runs scripted gameplay tests against a live GamePlayManager (gm) and records their results. A
 * subclass overrides startTest as a coroutine. beforeTest must run first so that state
 * notifications update lastState, which waitForState and pass poll once per frame; leaveTest
 * removes those handlers again. The reset helpers rebuild the battlefield, hands and leaders from
 * given data, and the play and skill helpers run a chessman action as a coroutine. test counts
 * passes for the current case group and counts errors across all groups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using Nomads;

public class GamePlayTestScript : DCBase {

    /// <summary>
    /// Holds nothing; some tests import it as an alias.
    /// </summary>
    public class TestCase {
    }

    /// <summary>
    /// Game manager under test. Every helper reads or changes state through it, so it must be set
    /// before any of them runs.
    /// </summary>
    public GamePlayManager gm;
    /// <summary>
    /// Name of the latest state seen. It is seeded from the state machine in beforeTest and then
    /// overwritten by handleStateNotification.
    /// </summary>
    private string lastState;
    private string currentCaseGroup;
    /// <summary>
    /// Checks made in the current case group. Together with passNum it forms the (passed/total)
    /// count printed by endTestCaseGroup.
    /// </summary>
    private int groupNum;
    private int passNum;
    /// <summary>
    /// Failed checks across every group. startTestCaseGroup never clears it, so getErrorNumber
    /// returns the running total.
    /// </summary>
    private int errorNum;

    public int getErrorNumber() {
        return errorNum;
    }

    /// <summary>
    /// Restores a bare match: turn 1, a campHp of 200 for both sides, an empty battlefield, and
    /// both hands and leaders rebuilt from null lists.
    /// </summary>
    public void resetAll() {
        gm.currentTurnNumber = 1;
        gm.hero.campHp = 200f;
        gm.dungeon.campHp = 200f;
        resetBattlefield(null);
        resetHeroHand(null);
        resetDungeonHand(null, null);
    }

    public void beforeTest() {

        // Seeded here so that a wait for the state that is already current, before any
        // notification arrives, can still end.
        lastState = gm.fsm.currentState();

        // Only these four states update lastState. A wait on any other state ends only if it is
        // the state seeded above.
        var center = NotificationCenter.DefaultCenter();
        center.onNotification(DCState.heroIdle.ToString(), null, handleStateNotification);
        center.onNotification(DCState.dungeonStart.ToString(), null, handleStateNotification);
        center.onNotification(DCState.battleStart.ToString(), null, handleStateNotification);
        center.onNotification(DCState.endOfBattleStart.ToString(), null, handleStateNotification);
    }

    public void leaveTest() {
        var center = NotificationCenter.DefaultCenter();
        // Mirrors beforeTest name by name, with the same handler, so every subscription made there
        // is undone.
        center.offNotification(DCState.heroIdle.ToString(), null, handleStateNotification);
        center.offNotification(DCState.dungeonStart.ToString(), null, handleStateNotification);
        center.offNotification(DCState.battleStart.ToString(), null, handleStateNotification);
        center.offNotification(DCState.endOfBattleStart.ToString(), null, handleStateNotification);
    }

    /**
     * Override to write your test      
     */
    public virtual IEnumerator startTest() {
        yield return null;
    }

    /// <summary>
    /// The returned Coroutine is meant to be yielded by startTest. It finishes after at least one
    /// frame, even when lastState already matches.
    /// </summary>
    public Coroutine waitForState(string state) {
        return StartCoroutine(_waitForState(state));
    }

    /// <summary>
    /// Resets only the per-group counters; errorNum carries over from earlier groups.
    /// </summary>
    public void startTestCaseGroup(string testName) {
        currentCaseGroup = testName;
        groupNum = 0;
        passNum = 0;
        log(string.Format("Test Case Group [{0}]", currentCaseGroup));
    }

    public void endTestCaseGroup() {
         log(string.Format("End Case Group [{0}]. ({1}/{2})", currentCaseGroup, passNum, groupNum));
    }

    /// <summary>
    /// Counts one check and compares the values with Object.Equals, so boxed values must match in
    /// both type and value: (object)1 and (object)1f are not equal, while two nulls are. On a
    /// mismatch errorNum grows and the message is logged with the group name as a prefix.
    /// </summary>
    public void test(object except, object result, string errorMessage) {

        groupNum += 1;

        if(System.Object.Equals(except, result)) {
            passNum += 1; 
        } else {
            errorNum += 1;
            error(string.Format("[{0}]{1}", currentCaseGroup, errorMessage));
        }
    }

    /// <summary>
    /// Both values are taken as one type T, as in test&lt;Chessman&gt;(c, null, msg); a float and
    /// an int literal, as in test(unit.power, 10, msg), are both compared as floats.
    /// </summary>
    public void test<T>(T except, T result, string errorMessage) {
        test((object)except, (object)result, errorMessage);
    }

    /// <summary>
    /// Empties the graveyards, the outside holder, the castles and the dungeon strategy, and
    /// destroys every chessman on the board. It then places the data entries one by one. A null or
    /// empty array leaves the board empty.
    /// </summary>
    public void resetBattlefield(DungeonChessmanStartData[] data = null) {

        gm.dungeonGraveyardStack.transform.removeAllChildren(true);
        gm.heroGraveyardStack.transform.removeAllChildren(true);
        gm.outside.transform.removeAllChildren(true);

        gm.bf.castleController.clearCastles();
        resetChestMap(null);
        resetDungeonStrategy(null);

        // remove from board
        List<Chessman> chessmanList =
            gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);

        // Each unit is marked out of battle and removed from its point before its GameObject is
        // destroyed.
        for(int i = chessmanList.Count-1; i >= 0; i--) {
            chessmanList[i].inBattle = false;
            gm.bf.unitController.removeUnit(chessmanList[i].point);
            Destroy(chessmanList[i].gameObject);
        }

        if(data != null && data.Length > 0) {
            ChessmanFactory factory = ChessmanFactory.instance;
            ResourceLoader loader = ResourceLoader.instance;
            foreach(DungeonChessmanStartData chessmanData in data) {
                ChessmanData dungeonData;
                // With no customize JSON, the chessman comes from the loader by id. Otherwise the
                // parsed JSON alone defines it, and id is not used for the lookup.
                if(chessmanData.customize == null) {
                    dungeonData = loader.getChessmanData(chessmanData.id);
                } else {
                    dungeonData = JsonData<ChessmanData>.convertFromJson(chessmanData.customize);
                }
                // The position is computed from the board point at height 0; the same point is
                // then used to claim the cell.
                Vector3 pos = gm.bf.pointToLocalPosition(chessmanData.point, 0f);
                Chessman unit = factory.createChessman(dungeonData, gm.bf.unitFolder,
                                                       pos, chessmanData.camp);
                // A unit is activated and gets its didEnterBattlefield call only once its cell is
                // claimed. If the claim fails, the unit is logged and destroyed so no stray object
                // stays under unitFolder.
                if(gm.bf.unitController.tryAddUnit(unit, chessmanData.point)) {
                    NGUITools.SetActiveSelf(unit.gameObject, true);
                    unit.didEnterBattlefield();
                } else {
                        Debug.LogError("!!!Create chessman failed. id: " + chessmanData.id +
                            " point: " + chessmanData.point);
                        Destroy(unit.gameObject);
                }
            }
        }
    }

    public void resetHeroHand(List<ChessmanData> chessmen = null, List<ChessmanData> leaders = null) {
        for(int i = 0; i < gm.hero.hand.Count; i++) {
            // Slots are nulled but kept, so the hand list keeps its length. init then refills it
            // from chessmen.
            if(gm.hero.hand[i] != null) {
                Destroy(gm.hero.hand[i].gameObject);
                gm.hero.hand[i] = null;
            }
        }
        //delete leader
        for(int i = 0; i < gm.hero.leader.Count; i++) {
            // Each leader leaves battle before its object is destroyed.
            if(gm.hero.leader[i] != null) {
                gm.hero.leader[i].inBattle = false;
                Destroy(gm.hero.leader[i].gameObject);
            }
        }
        // init rebuilds the hero from the given lists with the camp unchanged and 200f as its last
        // argument; null lists are passed through as they are.
        gm.hero.init(gm, gm.hero.camp, leaders, chessmen, 200f);
        gm.hero.activateLeader();
    }

    public void resetDungeonHand(List<ChessmanData> chessmen = null, List<ChessmanData> leaders = null) {
        for(int i = 0; i < gm.dungeon.hand.Count; i++) {
            if(gm.dungeon.hand[i] != null) {
                Destroy(gm.dungeon.hand[i].gameObject);
                gm.dungeon.hand[i] = null;
            }
        }
        //delete leader
        if(gm.dungeon.leader != null) {
            for(int i = 0; i < gm.dungeon.leader.Count; i++) {
                if(gm.dungeon.leader[i] != null) {
                    gm.dungeon.leader[i].inBattle = false;
                    Destroy(gm.dungeon.leader[i].gameObject);
                }
            }
            gm.dungeon.leader.Clear();
        }
        gm.dungeon.init(gm, gm.dungeon.camp, leaders, chessmen, 200f);
        gm.dungeon.activateLeader();
    }

    public Coroutine heroDrawFullHand() {
        return StartCoroutine(waitForDrawHand());
    }

    /// <summary>
    /// Polls once per frame until drawFullChessman calls back, then activates the hand. If the
    /// callback never comes, the coroutine never ends.
    /// </summary>
    private IEnumerator waitForDrawHand() {
        bool ok = false;
        gm.hero.drawFullChessman(gm, delegate() { ok = true; });

        do {
            yield return null;
        } while(!ok);
        gm.hero.activateHandChessman();
    }

    /// <summary>
    /// Returns null with a warning when the slot is empty, the action index is out of range, the
    /// action cannot play, or the target is not a valid point. Yielding that null only waits one
    /// frame, so the test goes on and later checks fail. handIndex must still be within the hand
    /// list, since only the slot's content is checked.
    /// </summary>
    public Coroutine playHandChessmanOn(int handIndex, Vector3 targetPoint, int actionIndex = 0,
         List<Chessman> tempRemoveList = null) {
        if(gm.hero.hand[handIndex] == null) {
            warn("Hero hand chessman doesn't contains index : " + handIndex);
            return null;
        }
        List<IChessmanAction> actions = 
            gm.hero.hand[handIndex].getComponents<IChessmanAction>();
        if(actions != null && actions.Count > actionIndex && actions[actionIndex].canPlay()) {
            // Units in tempRemoveList are lifted only while valid points are computed and are put
            // back before the action runs. Targeting therefore treats them as absent, while the
            // action itself runs with them present.
            if(tempRemoveList != null) {
                gm.bf.unitController.removeUnitsTemporarily(tempRemoveList);
            }
            List<Vector3> points = actions[actionIndex].getValidPoints();
            if(tempRemoveList != null) {
                gm.bf.unitController.revertTemporarilyRemovedUnits();
            }
            // List.Contains uses Vector3.Equals, which needs all three components to match
            // exactly, unlike the tolerant == used in isPointValid.
            if(points != null && points.Contains(targetPoint)) {
                return StartCoroutine(actions[actionIndex].onConfirmPoint(targetPoint));
            } else {
                warn("Cannot play hand chessman on " + targetPoint);
            }
           
        } else {
            warn("Cannot play hand chessman with action index " + actionIndex);
        }
        return null;
    }

    /// <summary>
    /// Same flow as playHandChessmanOn, applied to the dungeon hand.
    /// </summary>
    public Coroutine playDungeonHandOn(int handIndex, Vector3 targetPoint, int actionIndex = 0,
        List<Chessman> tempRemoveList = null) {
        if(gm.dungeon.hand[handIndex] == null) {
            warn("Dungeon hand chessman doesn't contains index : " + handIndex);
            return null;
        }
        List<IChessmanAction> actions =
            gm.dungeon.hand[handIndex].getComponents<IChessmanAction>();
        if(actions != null && actions.Count > actionIndex && actions[actionIndex].canPlay()) {
            if(tempRemoveList != null) {
                gm.bf.unitController.removeUnitsTemporarily(tempRemoveList);
            }
            List<Vector3> points = actions[actionIndex].getValidPoints();
            if(tempRemoveList != null) {
                gm.bf.unitController.revertTemporarilyRemovedUnits();
            }
            if(points != null && points.Contains(targetPoint)) {
                return StartCoroutine(actions[actionIndex].onConfirmPoint(targetPoint));
            } else {
                warn("Cannot play hand chessman on " + targetPoint);
            }
        } else {
            warn("Cannot play hand chessman with action index " + actionIndex);
        }
        return null;
    }

    /// <summary>
    /// Unlike the hand helpers, this one bounds-checks the leader index and lifts no units
    /// temporarily. It returns null with a warning on any failure.
    /// </summary>
    public Coroutine useLeaderSkillOn(int leaderIndex, Vector3 targetPoint,
        int actionIndex = 0) {
        if(gm.hero.leader == null || gm.hero.leader.Count <= leaderIndex ||
           gm.hero.leader[leaderIndex] == null) {
            warn("Hero leader doesn't contains index : " + leaderIndex);
            return null;
        }
        List<IChessmanAction> actions =
            gm.hero.leader[leaderIndex].getComponents<IChessmanAction>();
        if(actions != null && actions.Count > actionIndex && actions[actionIndex].canPlay()) {
            List<Vector3> points = actions[actionIndex].getValidPoints();
            if(points != null && points.Contains(targetPoint)) {
                return StartCoroutine(actions[actionIndex].onConfirmPoint(targetPoint));
            } else {
                warn("Cannot use skill on " + targetPoint);
            }

        } else {
            warn("Cannot use skill with action index " + actionIndex);
        }
        return null;
    }

    public Coroutine useDungeonSkillOn(int leaderIndex, Vector3 targetPoint,
        int actionIndex = 0) {
        if(gm.dungeon.leader == null || gm.dungeon.leader.Count <= leaderIndex ||
           gm.dungeon.leader[leaderIndex] == null) {
            warn("Dungeon leader doesn't contains index : " + leaderIndex);
            return null;
        }
        List<IChessmanAction> actions =
            gm.dungeon.leader[leaderIndex].getComponents<IChessmanAction>();
        if(actions != null && actions.Count > actionIndex && actions[actionIndex].canPlay()) {
            List<Vector3> points = actions[actionIndex].getValidPoints();
            if(points != null && points.Contains(targetPoint)) {
                return StartCoroutine(actions[actionIndex].onConfirmPoint(targetPoint));
            } else {
                warn("Cannot use skill on " + targetPoint);
            }
        } else {
            warn("Cannot use skill with action index " + actionIndex);
        }
        return null;
    }

    /// <summary>
    /// The new castle gets the two keep values and zero for the other two init arguments. It is
    /// placed and scaled whether or not tryAddCastle succeeds.
    /// </summary>
    public void createCastle(Vector3 castlePoint,float heroKeep,float dungeonKeep) {
        GamePlayCastle castle = gm.prefabCenter.createCastle();
        castle.init(heroKeep, 0f, dungeonKeep, 0f,GamePlayCastle.Style.Castle1, castlePoint);
        gm.bf.castleController.tryAddCastle(castle, castlePoint);
        castle.transform.localPosition = gm.bf.pointToLocalPosition(castlePoint, 0f);
        castle.transform.localScale = Vector3.one;
    }

    // reset Chest Map
	public void resetChestMap(Vector3[] points) {
	}

    public void resetDungeonStrategy(DungeonData.StrategyData[] data) {
        // The strategy is cleared with null first and then set, so the new data (possibly null)
        // replaces any earlier strategy.
        gm.dungeon.setDungeonStrategy(null);
        gm.dungeon.setDungeonStrategy(data);
    }

    /// <summary>
    /// Ends the turn, then waits for nextState. As with waitForState, that state must be one of the
    /// four subscribed in beforeTest.
    /// </summary>
    public Coroutine pass(string nextState) {
        gm.endTurn();
        return StartCoroutine(_waitForState(nextState));
    }

    /// <summary>
    /// Uses Unity's Vector3 ==, which treats nearly equal vectors as equal. validPoints must not be
    /// null.
    /// </summary>
    public bool isPointValid(Vector3 targetPoint, Vector3[] validPoints) {
        for(int i = 0; i < validPoints.Length; i++) {
            if(targetPoint == validPoints[i])
                return true;
        }
        return false;
    }

    /// <summary>
    /// log, warn and error share the "=== " prefix, so all test output carries one marker in the
    /// console.
    /// </summary>
    protected void log(string message) {
        Debug.Log("=== " + message);
    }

    protected void warn(string message) {
        Debug.LogWarning("=== " + message);
    }

    protected void error(string message) {
        Debug.LogError("=== " + message);
    }

    /// <summary>
    /// Yields before the first check, so it always takes at least one frame.
    /// </summary>
    private IEnumerator _waitForState(string state) {
        do {
            yield return null;
        } while(lastState != state);
    }

    /// <summary>
    /// Stores the notification name as the current state; sender and moreInfo are ignored.
    /// </summary>
    private bool handleStateNotification(string notification, object sender, 
                                         Dictionary<string, object> moreInfo) {
        lastState = notification;
        return true;
    }

    /// <summary>
    /// Waits for the hero's full draw like waitForDrawHand, but does not activate the hand
    /// afterwards.
    /// </summary>
    private IEnumerator waitDrawChessman() {
        bool done = false;
        gm.hero.drawFullChessman(gm, delegate() {
            done = true;
        });
        do {
            yield return null;
        } while(!done);
    }
}

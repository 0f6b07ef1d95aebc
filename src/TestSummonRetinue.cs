/*
 * Plays cards that summon retinues in a scripted gameplay test, then checks how many units end up
 * on the battlefield and where they stand. startTest waits for the hero to go idle and then runs
 * each case coroutine in turn inside named groups. Each case resets the battlefield and fills the
 * hero's hand with one built chessman whose extra component summons retinues when it enters the
 * battlefield. It then plays that card on a target point and checks the result with test. Two
 * helpers build the chessman and its summon component, where the summon grid is a string of nested
 * arrays and range is "All" or "Near".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestSummonRetinue : GamePlayTestScript
{
    public TestSummonRetinue()
    {
    }

    public override IEnumerator startTest()
    {
        // Every case starts from the heroIdle state, so nothing is reset or played while the game
        // is still in another state.
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test summon retinue");
        // Each case is awaited through StartCoroutine, so cases never overlap and the next one
        // starts only after the previous one has made its assertions.
        yield return StartCoroutine(testSummonRetinue1());
        yield return StartCoroutine(testSummonRetinue2());
        yield return StartCoroutine(testSummonRetinue3());
        yield return StartCoroutine(testSummonRetinue4());
        endTestCaseGroup();

        startTestCaseGroup("Test summon range");
        yield return StartCoroutine(testSummonRange1());
        yield return StartCoroutine(testSummonRange2());
        endTestCaseGroup();

        startTestCaseGroup("Test summon on castle");
        yield return StartCoroutine(testSummonOnCastle());
        endTestCaseGroup();
    }

    /**
     * Test for summoning one simple retinue.
     */
    private IEnumerator testSummonRetinue1()
    {
        var targetPoint = new Vector3(2, 2);
        // A grid with one inner array; the assertion below expects exactly one summoned unit from
        // it.
        var data = getSummonRetinueData(range: "All", summonData: "[[\"1\", \"1\"]]");
        var chessmanData = getChessmanData(data);

        // Clears the battlefield so the count below includes only what this case creates.
        resetBattlefield();
        var handChessmen = new List<ChessmanData>();
        handChessmen.Add(chessmanData);
        resetHeroHand(handChessmen);
        yield return pass("heroIdle");

        // Hand slot 0 is the only card, placed on (2,2).
        yield return playHandChessmanOn(0, targetPoint);

        // Expects 2 chessmen: the played card itself plus one retinue.
        test(gm.bf.unitController.getChessmanList().Count, 2,
            "Should summon a unit chessman on battlefield");
    }

    /**
     * Test for summoning two simple retinue.
     */
    private IEnumerator testSummonRetinue2()
    {
        var targetPoint = new Vector3(2, 2);
        var data = getSummonRetinueData(range: "All", summonData: "[[\"1\", \"1\"], [\"1\", \"1\"]]");
        var chessmanData = getChessmanData(data);

        resetBattlefield();
        var handChessmen = new List<ChessmanData>();
        handChessmen.Add(chessmanData);
        resetHeroHand(handChessmen);
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, targetPoint);

        // Two inner arrays give 3 in total: the played chessman plus two retinues.
        test(gm.bf.unitController.getChessmanList().Count, 3,
            "Should summon 2 units on battlefield");
    }

    /**
     * Test for summoning simple retinue with empty grid data.
     */
    private IEnumerator testSummonRetinue3()
    {
        var targetPoint = new Vector3(2, 2);
        // The second inner array holds nulls, and the assertion expects it to add no unit, so the
        // total stays at 2.
        var data = getSummonRetinueData(range: "All", summonData: "[[\"1\", \"1\"], [null, null]]");
        var chessmanData = getChessmanData(data);

        resetBattlefield();
        var handChessmen = new List<ChessmanData>();
        handChessmen.Add(chessmanData);
        resetHeroHand(handChessmen);
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, targetPoint);

        test(gm.bf.unitController.getChessmanList().Count, 2,
            "Should summon a unit on battlefield");
    }

    /// <summary>
    /// Fills every one of the eight neighbours of (2,2) with dungeon chessmen, so a "Near" summon
    /// finds no free point.
    /// </summary>
    private IEnumerator testSummonRetinue4()
    {
        var targetPoint = new Vector3(2, 2);
        var enemyPoints = new Vector3[] {
            new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1),
            new Vector3(1, 2), new Vector3(3, 2),
            new Vector3(1, 3), new Vector3(2, 3), new Vector3(3, 3)
        };
        var startData = new DungeonChessmanStartData[enemyPoints.Length];
        for (int i = 0; i < enemyPoints.Length; ++i)
        {
            startData[i] = new DungeonChessmanStartData("0", enemyPoints[i], DCPlayer.Camp.Dungeon);
            // These enemies carry serialized chessman data with a different sprite and no summon
            // component.
            startData[i].customize = this.getChessmanData(spriteName: "chessman 3").toJson();
        }
        var data = getSummonRetinueData(range: "Near", summonData: "[[\"1\", \"1\"], [\"1\", \"1\"]]");
        var chessmanData = getChessmanData(data);

        resetBattlefield(startData);
        var handChessmen = new List<ChessmanData>();
        handChessmen.Add(chessmanData);
        resetHeroHand(handChessmen);
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, targetPoint);

        // Counts only the Hero camp so the eight dungeon units are left out; 1 means only the
        // played chessman is there.
        test(gm.bf.unitController.getChessmanList(camp: DCPlayer.Camp.Hero).Count, 1,
            "Shouldn't summon any retinue since there is no space.");
    }

    private IEnumerator testSummonRange1()
    {
        var targetPoint = new Vector3(2, 2);
        // Eight single-entry arrays, one for each neighbour of the target, so an empty board
        // around (2,2) should fill completely.
        var summonData = "[[\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"]]";
        var data = getSummonRetinueData(range: "Near", summonData: summonData);
        var chessmanData = getChessmanData(data);

        resetBattlefield();
        var handChessmen = new List<ChessmanData>();
        handChessmen.Add(chessmanData);
        resetHeroHand(handChessmen);
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, targetPoint);

        // 9 is the played chessman on (2,2) plus eight retinues around it.
        test(gm.bf.unitController.getChessmanList().Count, 9,
            "Should summon 8 units on battlefield");
        // r and c each run from -1 to 1, covering the 3x3 block centred on the target, including
        // the target point that holds the played chessman.
        for (int r = -1; r < 2; ++r)
        {
            for (int c = -1; c < 2; ++c)
            {
                // Column offset goes into x and row offset into y.
                var testPoint = targetPoint + new Vector3(c, r);
                Chessman chessman;
                test(gm.bf.unitController.tryGetChessman(testPoint, out chessman), true,
                    string.Format("No chessman on test point {0}", testPoint));
            }
        }
    }

    private IEnumerator testSummonRange2()
    {
        // At the origin, five of the eight neighbours have a negative coordinate, and the
        // assertion expects only the other three, (1,0), (0,1) and (1,1), to receive retinues.
        var targetPoint = Vector3.zero;
        var summonData = "[[\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"]]";
        var data = getSummonRetinueData(range: "Near", summonData: summonData);
        var chessmanData = getChessmanData(data);

        resetBattlefield();
        var handChessmen = new List<ChessmanData>();
        handChessmen.Add(chessmanData);
        resetHeroHand(handChessmen);
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, targetPoint);

        test(gm.bf.unitController.getChessmanList().Count, 4,
            "Should summon 3 units on battlefield");
        for (int r = -1; r < 2; ++r)
        {
            for (int c = -1; c < 2; ++c)
            {
                var testPoint = targetPoint + new Vector3(c, r);
                Chessman chessman;
                // Points that are outside the battlefield must stay empty, and points inside it,
                // including the origin, must be occupied.
                if (gm.bf.isOutside(testPoint))
                {
                    test(gm.bf.unitController.tryGetChessman(testPoint, out chessman), false,
                        string.Format("Shouldn't summon retinue on outside point {0}", testPoint));
                }
                else
                {
                    test(gm.bf.unitController.tryGetChessman(testPoint, out chessman), true,
                        string.Format("No chessman on test point {0}", testPoint));
                }
            }
        }
    }

    private IEnumerator testSummonOnCastle()
    {
        // Hero chessmen fill seven of the eight neighbours of (1,1) and leave only (0,0) free,
        // which is where the castle is placed below.
        var points = new Vector3[] {
            new Vector3(1, 0),
            new Vector3(2, 0), new Vector3(2, 1), new Vector3(2, 2),
            new Vector3(1, 2), new Vector3(0, 2), new Vector3(0, 1)
        };
        var startData = new DungeonChessmanStartData[points.Length];
        for (int i = 0; i < points.Length; ++i)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = this.getChessmanData(spriteName: "chessman 1").toJson();
        }
        resetBattlefield(startData);

        var castlePoint = Vector3.zero;
        var castle = gm.prefabCenter.createCastle();
        castle.init(0, 0, 0, 0, GamePlayCastle.Style.Castle1, castlePoint);
        // Registers the castle with the castle controller at the origin, then moves its transform
        // to that point's local position.
        gm.bf.castleController.tryAddCastle(castle, castlePoint);
        castle.transform.localPosition = gm.bf.pointToLocalPosition(castlePoint, 0);
        castle.transform.localScale = Vector3.one;

        var targetPoint = new Vector3(1, 1);
        // A single "Near" retinue played on (1,1) can only land on the castle point.
        var data = getSummonRetinueData(range: "Near", summonData: "[[\"1\", \"1\"]]");
        var chessmanData = getChessmanData(data);
        var handChessmen = new List<ChessmanData>();
        handChessmen.Add(chessmanData);
        resetHeroHand(handChessmen);
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, targetPoint);

        var retinue = gm.bf.unitController.getChessman(Vector3.zero);
        // The unit standing on the origin must be the one recorded as the castle's taker.
        test(retinue, castle.takenBy, "Retinue should take the castle");

        // Yields one more frame before the case ends.
        yield return null;
    }

    /**
     * Returns a ChessmanData for summon test.
     */
    private ChessmanData getChessmanData(
        ChessmanComponentData data = null, string spriteName = "chessman 0")
    {
        // Every test chessman is a Unit with id "0", power 2 and hp 4, and only the sprite can be
        // changed.
        var chessmanData = new ChessmanData();
        chessmanData.id = "0";
        chessmanData.atlas = "chessman atlas 0";
        chessmanData.sprite = spriteName;
        chessmanData.power = 2;
        chessmanData.hp = 4;
        chessmanData.sp = 0;
        chessmanData.type = Chessman.ChessmanType.Unit;
        var components = new List<ChessmanComponentData>();
        // The first component is always the MoveToBattlefield action with id "0".
        components.Add(new ChessmanComponentData());
        components[0].type = ChessmanComponent.Type.ChessmanAction;
        components[0].name = "MoveToBattlefield";
        components[0].param = new Dictionary<string, string>();
        components[0].param["id"] = "0";

        // With no data, the chessman has only the move action; this is how the enemies and
        // blockers in the later cases are built.
        if (data != null)
            components.Add(data);

        chessmanData.components = components.ToArray();

        return chessmanData;
    }

    /// <summary>
    /// Wraps the two strings as parameters of a DidEnterBattlefield component named SummonRetinue,
    /// with no parsing or checking of summonData here.
    /// </summary>
    private ChessmanComponentData getSummonRetinueData(string range, string summonData)
    {
        var data = new ChessmanComponentData();
        data.type = ChessmanComponent.Type.DidEnterBattlefield;
        data.name = "SummonRetinue";
        data.param = new Dictionary<string, string>();
        data.param["range"] = range;
        data.param["summonData"] = summonData;

        return data;
    }
}

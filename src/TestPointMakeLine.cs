/*
 * Tests the PointMakeLine battlefield condition. Each case fills a fresh battlefield with dungeon
 * units at given points, asks the condition for every point matched with a test point, and checks
 * how many come back. The tests expect 5 for four units in a row or column plus the test point,
 * and 9 for a full cross. A second group repeats a row with units that carry a Mascot condition
 * and expects no match. A one-second wait follows each case.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestPointMakeLine : GamePlayTestScript {

    public override IEnumerator startTest() {

        yield return waitForState(DCState.heroIdle.ToString());

        startTestCaseGroup("Test if a point makes a line");
        // Each group is opened and closed around its own coroutine, so endTestCaseGroup reports a
        // separate pass count for it.
        yield return StartCoroutine(testLine1());
        endTestCaseGroup();
        startTestCaseGroup("Test UnitController.CapabilityFilter.All : Mascot");
        yield return StartCoroutine(testMascot());
        endTestCaseGroup();
    }

    private IEnumerator testLine1() {
        Vector3[] points;
        List<Vector3> matchPoints;

        points = new Vector3[] {
            new Vector3(1, 2f),
            new Vector3(0, 2f),
            new Vector3(3, 2f),
            new Vector3(4, 2f)
        };

        // Row case: units at x 0, 1, 3 and 4 on y 2, with the gap at (2,2). The expected 5 is the
        // four units plus the test point.
        matchPoints = setupTest(points, new Vector3(2, 2f));
        test(matchPoints.Count, 5, "Should match 5 points");
        yield return new WaitForSeconds(1.0f);

        points = new Vector3[] {
            new Vector3(1, 2f),
            new Vector3(2, 2f),
            new Vector3(3, 2f),
            new Vector3(4, 2f)
        };

        // Same row, with the test point at the left end, x 0.
        matchPoints = setupTest(points, new Vector3(0, 2f));
        test(matchPoints.Count, 5, "Should match 5 points");
        yield return new WaitForSeconds(1.0f);

        points = new Vector3[] {
            new Vector3(0, 2f),
            new Vector3(1, 2f),
            new Vector3(2, 2f),
            new Vector3(3, 2f)
        };

        // Same row, with the test point at the right end, x 4.
        matchPoints = setupTest(points, new Vector3(4, 2f));
        test(matchPoints.Count, 5, "Should match 5 points");
        yield return new WaitForSeconds(1.0f);

        points = new Vector3[] {
            new Vector3(2, 0f),
            new Vector3(2, 1f),
            new Vector3(2, 3f),
            new Vector3(2, 4f)
        };

        // Column case: the same layout along x = 2, with the gap at (2,2).
        matchPoints = setupTest(points, new Vector3(2, 2f));
        test(matchPoints.Count, 5, "Should match 5 points");
        yield return new WaitForSeconds(1.0f);

        points = new Vector3[] {
            new Vector3(2, 0f),
            new Vector3(2, 1f),
            new Vector3(2, 2f),
            new Vector3(2, 3f)
        };

        matchPoints = setupTest(points, new Vector3(2, 4f));
        test(matchPoints.Count, 5, "Should match 5 points");
        yield return new WaitForSeconds(1.0f);

        points = new Vector3[] {
            new Vector3(2, 1f),
            new Vector3(2, 2f),
            new Vector3(2, 3f),
            new Vector3(2, 4f)
        };

        matchPoints = setupTest(points, new Vector3(2, 0f));
        test(matchPoints.Count, 5, "Should match 5 points");
        yield return new WaitForSeconds(1.0f);

        points = new Vector3[] {
            new Vector3(0, 2f),
            new Vector3(1, 2f),
            new Vector3(3, 2f),
            new Vector3(4, 2f),
            new Vector3(2, 0f),
            new Vector3(2, 1f),
            new Vector3(2, 3f),
            new Vector3(2, 4f)
        };

        // A row and a column of four meet at (2,2), so 4 + 4 + the test point gives 9.
        matchPoints = setupTest(points, new Vector3(2, 2f));
        test(matchPoints.Count, 9, "Should match 9 points");
        yield return new WaitForSeconds(1.0f);
    }

    private IEnumerator testMascot() {
        Vector3[] points;
        List<Vector3> matchPoints;

        points = new Vector3[] {
            new Vector3(1, 2f),
            new Vector3(0, 2f),
            new Vector3(3, 2f),
            new Vector3(4, 2f)
        };

        matchPoints = setupMascotTest(points, new Vector3(2, 2f));
        // Either a null or an empty list counts as no match; the resulting bool is compared with
        // true.
        test((matchPoints == null || matchPoints.Count == 0), true, "Should match 0 points");
        yield return new WaitForSeconds(1.0f);
    }

    private List<Vector3> setupTest(Vector3[] points, Vector3 testPoint) {
        return setupTest(points, testPoint,  defaultData(2, 4, 4));
    }
    private List<Vector3> setupMascotTest(Vector3[] points, Vector3 testPoint) {
        return setupTest(points, testPoint, mascotData());
    }
    /// <summary>
    /// Every point gets the same chessman data as customize JSON, on the dungeon camp, and
    /// resetBattlefield clears the previous case's units first. The condition is then called with
    /// gm, testPoint and null as its third argument.
    /// </summary>
    private List<Vector3> setupTest(Vector3[] points, Vector3 testPoint, ChessmanData data) {
        DungeonChessmanStartData[] chessmanData =
        new DungeonChessmanStartData[points.Length];

        for(int i = 0; i < points.Length; i++) {
            chessmanData[i] = new DungeonChessmanStartData("0", points[i],DCPlayer.Camp.Dungeon);
            chessmanData[i].customize = data.toJson();
        }

        resetBattlefield(chessmanData);

        IBattlefieldCondition condition = new PointMakeLine();
        return condition.getAllMatchPoints(gm, testPoint, null);
    }

    /// <summary>
    /// Builds a unit with the given power (also used as originalPower), hp and maxHp, and no
    /// components. setupTest uses power 2 and 4 of 4 HP.
    /// </summary>
    private ChessmanData defaultData(float power, float hp, float maxHp) {
        ChessmanData result = new ChessmanData();
        result.id = "0";
        result.type = Chessman.ChessmanType.Unit;
        result.atlas = "chessman atlas 0";
        result.sprite = "chessman 0";
        result.power = result.originalPower = power;
        result.hp = hp;
        result.maxHp = maxHp;
        return result;
    }

    /// <summary>
    /// Builds a 99 HP unit with power 0 and a single condition named Mascot.
    /// </summary>
    private ChessmanData mascotData() {
        ChessmanData result = defaultData(0, 99, 99);
        result.conditions = new ConditionData[1];
        result.conditions[0] = new ConditionData();
        result.conditions[0].name = "Mascot";
        return result;
    }
}

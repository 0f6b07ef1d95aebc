/*
 * Tests a unit with an "Insane" BattleStart component, which is placed at (0,0) with hp 1 and no
 * attack power. The cases check three things. A Chaos chessman at (2,2) loses 1 hp whether it is
 * an ally or an enemy. A lone Insane chessman gains no IEnemyFilter condition. A plain enemy gains
 * exactly one IEnemyFilter condition. Each case resets the battlefield, passes to
 * endOfBattleStart, checks the result and then waits for heroIdle, so the next case starts from
 * the same state.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TestInsane : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        // Make sure that monster is idle
        yield return waitForState("heroIdle");

        startTestCaseGroup(@"Base test");
        // Each case is yielded, so every battlefield reset happens only after the previous case
        // has reached heroIdle again.
        yield return StartCoroutine(testAlly());
        yield return StartCoroutine(testEnemy());
        yield return StartCoroutine(testSelf());
        yield return StartCoroutine(testAddChaos());
        endTestCaseGroup();
    }

    private IEnumerator testAlly()
    {
        Vector3[] points = new Vector3[] { 
            new Vector3(0f, 0f),
            new Vector3(2f, 2f)
        };
        
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0],
            DCPlayer.Camp.Hero);
        startData[0].customize = insaneData(1f).toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1],
            DCPlayer.Camp.Hero);
        // The Chaos target has hp 2, so the insane damage of 1 leaves it alive at 2 - 1 = 1.
        startData[1].customize = chaosData(2f).toJson();

        resetBattlefield(startData);

        // Check damage on ally to its neighbor
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        // The check happens once the battle start phase ends, which is when the Insane BattleStart
        // component has run.
        yield return pass(@"endOfBattleStart");
        test(c1.hp, c1.maxHp - 1, @"Allies can be targets");

        // The game is returned to heroIdle so the next case's resetBattlefield starts from the
        // idle state.
        yield return waitForState(@"heroIdle");
    }

    private IEnumerator testEnemy()
    {
        Vector3[] points = new Vector3[] { 
            new Vector3(0f, 0f),
            new Vector3(2f, 2f)
        };
        
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0],
            DCPlayer.Camp.Hero);
        startData[0].customize = insaneData(1f).toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1],
            DCPlayer.Camp.Dungeon);
        // This is the same layout as testAlly, except the Chaos chessman is in the dungeon camp.
        startData[1].customize = chaosData(2f).toJson();

        resetBattlefield(startData);

        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        yield return pass(@"endOfBattleStart");
        test(c1.hp, c1.maxHp - 1, @"Enemies can be targets");

        yield return waitForState(@"heroIdle");
    }

    private IEnumerator testSelf()
    {
        Vector3[] points = new Vector3[] { 
            new Vector3(0f, 0f)
        };
        
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0],
            DCPlayer.Camp.Hero);
        startData[0].customize = insaneData(1f).toJson();

        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        yield return pass(@"endOfBattleStart");
        // With no other chessman on the field, a null condition list on the Insane chessman itself
        // is the expected result.
        test(c0.cm.getConditions<IEnemyFilter>(), null, @"Self cannot be a target");

        yield return waitForState(@"heroIdle");
    }

    private IEnumerator testAddChaos()
    {
        Vector3[] points = new Vector3[] { 
            new Vector3(0f, 0f),
            new Vector3(2f, 2f)
        };
        
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0],
            DCPlayer.Camp.Hero);
        startData[0].customize = insaneData(1f).toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1],
            DCPlayer.Camp.Dungeon);
        // The target has no starting conditions. Any IEnemyFilter found after battle start must
        // therefore have been added during that phase.
        startData[1].customize = defaultData(1f).toJson();

        resetBattlefield(startData);

        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        yield return pass(@"endOfBattleStart");
        // Exactly one IEnemyFilter condition is expected. More than one would fail the check.
        test(c1.cm.getConditions<IEnemyFilter>().Count, 1, @"SHould get chaos");

        yield return waitForState(@"heroIdle");
    }

    /// <summary>
    /// Builds a unit with power 0 and only a MoveToBattlefield action. It deals no damage, and hp
    /// also sets maxHp, so it starts at full health.
    /// </summary>
    private ChessmanData defaultData(float hp)
    {
        ChessmanData data = new ChessmanData();
        data.id = @"0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = @"chessman atlas 0";
        data.sprite = @"chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = hp;
        data.components = new ChessmanComponentData[1];

        // Do nothing when enter battlefield
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = @"MoveToBattlefield";

        return data;
    }

    /// <summary>
    /// Builds the defaultData unit with a pre-applied "Chaos" condition.
    /// </summary>
    private ChessmanData chaosData(float hp)
    {
        ChessmanData data = defaultData(hp);

        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = @"Chaos";

        return data;
    }

    /// <summary>
    /// Data of a chessman which can cause damage to its near one when entering battlefield
    /// </summary>
    /// <returns>The chessman data.</returns>
    private ChessmanData insaneData(float damage)
    {
        ChessmanData data = new ChessmanData();
        data.id = @"0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = @"chessman atlas 0";
        data.sprite = @"chessman 0";
        // The Insane chessman has power 0, so any hp loss on the target comes from its component,
        // not from combat.
        data.power = data.originalPower = 0f;
        data.hp = data.maxHp = 1f;
        data.components = new ChessmanComponentData[2];

        // Do nothing when enter battlefield
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = @"MoveToBattlefield";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.BattleStart;
        data.components[1].name = @"Insane";
        data.components[1].param = new Dictionary<string,string>();
        // The damage argument reaches the component only as the string form of the float in its
        // "power" param.
        data.components[1].param["power"] = damage.ToString();

        return data;
    }
}

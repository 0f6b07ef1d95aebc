/*
 * Plays a hand unit that carries an Assault component, triggered on entering the battlefield, and
 * checks which units it damages. Each case rebuilds the board with resetBattlefield and replaces
 * the hero hand with resetHeroHand. It then sums the HP of the placed units, plays the card on a
 * chosen square and sums the HP again. The pass or fail depends only on how the two sums compare.
 * The builders at the bottom supply plain units, the Assault card, a SummonRetinue component and a
 * Mascot-conditioned unit, serialized with toJson into each start slot's customize field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestAssault : GamePlayTestScript
{
    /// <summary>
    /// Only the first group waits for heroIdle, and later cases rely on their own resetBattlefield
    /// and pass calls. Yielding each StartCoroutine makes every case finish before the next group
    /// starts.
    /// </summary>
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Test with all enemies around");
        yield return StartCoroutine(testWithAllEnemiesAround());
        endTestCaseGroup();

        startTestCaseGroup("Test with all friends around");
        yield return StartCoroutine(testWithAllFriendsAround());
        endTestCaseGroup();

        startTestCaseGroup("Test with no unit around");
        yield return StartCoroutine(testWithNoUnitAround());
        endTestCaseGroup();

        startTestCaseGroup("Test with Kuih");
        yield return StartCoroutine(testWithKuih());
        endTestCaseGroup();

        startTestCaseGroup("Test when there is dead unit around the assault unit");
        yield return StartCoroutine(testWhenDeadUnitAroundAssaultUnit());
        endTestCaseGroup();
    }

    private IEnumerator testWithAllEnemiesAround()
    {
        // The first eight points surround the square (2,2) on all sides, and points[8] is that
        // centre, where the Assault card is played. startData has length 8, so only the
        // surrounding ring gets units and the centre stays free.
        Vector3[] points = new Vector3[]
        {
            new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1),
            new Vector3(1, 2),                    new Vector3(3, 2),
            new Vector3(1, 3), new Vector3(2, 3), new Vector3(3, 3),
                               new Vector3(2, 2)
        };

        // These become the Assault component's minPower and maxPower parameters. The ring units
        // start at 4 HP, so a single hit of at most 3 leaves every one alive. That keeps
        // getChessman finding all eight units in the second sum loop.
        float minPower = 1;
        float maxPower = 3;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
        for (int i = 0; i < startData.Length; i++)
        {
            // Each slot gets a plain unit with 0 power and 4 of 4 HP, so the ring units add no
            // damage of their own that could move the sums.
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultData(0, 4, 4).toJson();
        }
        resetBattlefield(startData);

        List<ChessmanData> deck = new List<ChessmanData>();
        deck.Add(assaultChessmanData(0, 4, 4, minPower, maxPower));
        resetHeroHand(deck);

        // HP is summed before pass and the play, so oldSum is 8 × 4 = 32 and any drop in newSum
        // comes from playing the card.
        Chessman cm = null;
        float oldSum = 0;
        float newSum = 0;
        for (int i = 0; i < startData.Length; i++)
        {
            cm = gm.bf.unitController.getChessman(points[i]);
            oldSum += cm.hp;
        }

        yield return pass("heroIdle");
        // Hand index 0 is the only card in the hand, played on the free centre points[8].
        yield return playHandChessmanOn(0, points[8], 0);

        for (int i = 0; i < startData.Length; i++)
        {
            cm = gm.bf.unitController.getChessman(points[i]);
            newSum += cm.hp;
        }

        // Only a strict decrease is checked, so the case passes no matter which enemy is hit or
        // how much damage is dealt.
        test(newSum<oldSum, true, "Should attack one of the enemies");
    }

    private IEnumerator testWithAllFriendsAround()
    {
        // Same ring as the enemy case, but here every unit is in the Hero camp, the camp whose
        // hand plays the card.
        Vector3[] points = new Vector3[]
        {
            new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1),
            new Vector3(1, 2),                    new Vector3(3, 2),
            new Vector3(1, 3), new Vector3(2, 3), new Vector3(3, 3),
                               new Vector3(2, 2)
        };

        float minPower = 1;
        float maxPower = 3;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
        for (int i = 0; i < startData.Length; i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultData(0, 4, 4).toJson();
        }
        resetBattlefield(startData);

        List<ChessmanData> deck = new List<ChessmanData>();
        deck.Add(assaultChessmanData(0, 4, 4, minPower, maxPower));
        resetHeroHand(deck);

        Chessman cm = null;
        float oldSum = 0;
        float newSum = 0;
        for (int i = 0; i < startData.Length; i++)
        {
            cm = gm.bf.unitController.getChessman(points[i]);
            oldSum += cm.hp;
        }

        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[8], 0);

        for (int i = 0; i < startData.Length; i++)
        {
            cm = gm.bf.unitController.getChessman(points[i]);
            newSum += cm.hp;
        }

        // Equal sums mean none of the eight friendly units lost HP when the card entered.
        test(newSum, oldSum, "Shouldn't attack friends");
    }

    private IEnumerator testWithNoUnitAround()
    {
        // points[0] to points[4] form the row y = 0 from x = 0 to 4, all at least two rows from
        // the play square points[5] at (2,2). startData has length 5, so points[5] gets no unit.
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(1, 0), new Vector3(2, 0), new Vector3(3, 0), new Vector3(4, 0), new Vector3(2, 2) };

        float minPower = 1;
        float maxPower = 3;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[5];
        for (int i = 0; i < startData.Length; i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultData(0, 4, 4).toJson();
        }
        resetBattlefield(startData);

        List<ChessmanData> deck = new List<ChessmanData>();
        deck.Add(assaultChessmanData(0, 4, 4, minPower, maxPower));
        resetHeroHand(deck);

        Chessman cm = null;
        float oldSum = 0;
        float newSum = 0;
        for (int i = 0; i < startData.Length; i++)
        {
            cm = gm.bf.unitController.getChessman(points[i]);
            oldSum += cm.hp;
        }

        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[5], 0);

        for (int i = 0; i < startData.Length; i++)
        {
            cm = gm.bf.unitController.getChessman(points[i]);
            newSum += cm.hp;
        }
        
        // Equal sums show the Assault found no target among units two or more rows away.
        test(newSum, oldSum, "Shouldn't attack remote enemies");
    }

    private IEnumerator testWithKuih()
    {
        // Same ring as the enemy case, but each Dungeon unit is built by mascotChessmanData, so
        // oldSum here is 8 × 99 = 792.
        Vector3[] points = new Vector3[]
        {
            new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1),
            new Vector3(1, 2),                    new Vector3(3, 2),
            new Vector3(1, 3), new Vector3(2, 3), new Vector3(3, 3),
                               new Vector3(2, 2)
        };

        float minPower = 1;
        float maxPower = 3;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
        for (int i = 0; i < startData.Length; i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize =  mascotChessmanData().toJson();
        }
        resetBattlefield(startData);

        List<ChessmanData> deck = new List<ChessmanData>();
        deck.Add(assaultChessmanData(0, 4, 4, minPower, maxPower));
        resetHeroHand(deck);

        Chessman cm = null;
        float oldSum = 0;
        float newSum = 0;
        for (int i = 0; i < startData.Length; i++)
        {
            cm = gm.bf.unitController.getChessman(points[i]);
            oldSum += cm.hp;
        }

        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[8], 0);

        for (int i = 0; i < startData.Length; i++)
        {
            cm = gm.bf.unitController.getChessman(points[i]);
            newSum += cm.hp;
        }

        // Equal sums mean the Mascot condition kept every ring unit from being damaged.
        test(newSum, oldSum, "Shouldn't attack mascot");
    }
    

    private IEnumerator testWhenDeadUnitAroundAssaultUnit()
    {
        // Two Dungeon units sit at (0,1) and (1,1), and the card is played on points[2] at (0,0).
        // startData has length 2, so (0,0) stays empty.
        Vector3[] points = new Vector3[] { new Vector3(0, 1), new Vector3(1, 1), new Vector3(0, 0) };

        float minPower = 1;
        float maxPower = 3;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        for (int i = 0; i < startData.Length; i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            // Both units have 1 of 1 HP, so any hit of power 1 or more removes them.
            startData[i].customize = defaultData(0, 1, 1).toJson();
        }
        resetBattlefield(startData);

        // The card also gets a SummonRetinue component with range Near. Its summonData is a nested
        // JSON string whose summoned unit carries its own DidEnterBattlefield Assault with power
        // 1, so one play can set off a second Assault.
        ChessmanComponentData componentData = getSummonRetinueData("Near", "[[\"1:{\\\"components\\\":[{\\\"type\\\":\\\"DidEnterBattlefield\\\",\\\"name\\\":\\\"Assault\\\",\\\"param\\\":{\\\"power\\\":\\\"1\\\"}}]}\"]]");
        List<ChessmanData> deck = new List<ChessmanData>();
        deck.Add(assaultChessmanData(0, 4, 4, minPower, maxPower, componentData));
        resetHeroHand(deck);

        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[2], 0);

        // The test expects getChessman to return null for a removed unit. Both must be null, so
        // the two Assaults have to land on different units rather than the second hitting the one
        // already at 0 HP.
        Chessman cm1 = gm.bf.unitController.getChessman(points[0]);
        Chessman cm2 = gm.bf.unitController.getChessman(points[1]);
        test(cm1 == null && cm2 == null, true, "Shouldn't attack the unit whose HP is 0");
    }

    /// <summary>
    /// Builds a plain unit whose only component is the MoveToBattlefield action, with power copied
    /// into originalPower and the given HP values.
    /// </summary>
    private ChessmanData defaultData(float power, float hp, float maxHp)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
        data.components = new ChessmanComponentData[]
        {
            new ChessmanComponentData()
            {
                type = ChessmanComponent.Type.ChessmanAction,
                name = "MoveToBattlefield"
            }
        };
        return data;
    }

    /// <summary>
    /// Builds the played card with MoveToBattlefield at index 0 and the Assault component at index
    /// 1. When data is not null, it is appended at index 2.
    /// </summary>
    private ChessmanData assaultChessmanData(float power, float hp, float maxHp, float minPower, float maxPower, ChessmanComponentData data = null)
    {
        ChessmanData cmData = new ChessmanData();
        cmData.id = "0";
        cmData.type = Chessman.ChessmanType.Unit;
        cmData.atlas = "chessman atlas 0";
        cmData.sprite = "chessman 0";
        cmData.power = cmData.originalPower = power;
        cmData.hp = hp;
        cmData.maxHp = maxHp;
        List<ChessmanComponentData> list = new List<ChessmanComponentData>();
        list.Add(new ChessmanComponentData()
            {
                type = ChessmanComponent.Type.ChessmanAction,
                name = "MoveToBattlefield"
            });
        list.Add(new ChessmanComponentData()
        {
            type = ChessmanComponent.Type.DidEnterBattlefield,
            name = "Assault",
            param = new Dictionary<string, string>()
        });
        // list[1] is the Assault entry added above. Its parameters are strings from
        // float.ToString, so 1 and 3 are stored as "1" and "3".
        list[1].param["minPower"] = minPower.ToString();
        list[1].param["maxPower"] = maxPower.ToString();
        if (data != null)
        {
            list.Add(data);
        }
        cmData.components = list.ToArray();
        return cmData;
    }

    /// <summary>
    /// Wraps a DidEnterBattlefield component named SummonRetinue, storing range and summonData
    /// exactly as given, with no parsing or checks here.
    /// </summary>
    private ChessmanComponentData getSummonRetinueData(string range, string summonData)
    {
        ChessmanComponentData componentData = new ChessmanComponentData();
        componentData.type = ChessmanComponent.Type.DidEnterBattlefield;
        componentData.name = "SummonRetinue";
        componentData.param = new Dictionary<string, string>();
        componentData.param["range"] = range;
        componentData.param["summonData"] = summonData;
        return componentData;
    }

    /// <summary>
    /// Builds a unit with no components, 0 power, 99 of 99 HP and one condition named Mascot. The
    /// high HP means a hit cannot remove it, so getChessman cannot return null in the sum loops.
    /// </summary>
    private ChessmanData mascotChessmanData()
    {
        ChessmanData ret = new ChessmanData();
        ret.id = "0";
        ret.type = Chessman.ChessmanType.Unit;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "chessman 0";
        ret.power = ret.originalPower = 0;
        ret.hp = ret.maxHp = 99;
        ret.conditions = new ConditionData[] { new ConditionData() { name = "Mascot" } };
        return ret;
    }
}

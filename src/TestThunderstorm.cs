/*
 * Drives the ImpThunderstorm leader skill through five coroutine cases, which startTest groups
 * into base checks and targeting checks. Each case resets the battlefield with units built by the
 * data helpers and installs one leader from leaderData with a given power and strike amount. It
 * then casts with useLeaderSkillOn and either counts the surviving units or compares one unit's
 * hp. Every case uses power 1, so the expectations treat each strike as removing 1 hp: a unit
 * loses as much hp as the strikes it absorbs, and a 1 hp unit dies to a single strike.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestThunderstorm : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Base test");
        yield return StartCoroutine(testAnimation1());
        yield return StartCoroutine(testAnimation2());
        yield return StartCoroutine(testAnimation3());
        endTestCaseGroup();

        startTestCaseGroup("Test target");
        yield return StartCoroutine(testUnitFilterLevel());
        yield return StartCoroutine(testResonance());
        endTestCaseGroup();
    }

    /// <summary>
    /// Casts on an empty board. The assertion requires canPlay to be true with no enemies present,
    /// and the cast at Vector3.zero then only has to run to completion.
    /// </summary>
    IEnumerator testAnimation1()
    {
        resetBattlefield();
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(leaderData(1, 12));
        resetHeroHand(null, leaders);
        // getComponents returns a list and the case takes its first entry. With leaderData that
        // entry is the single ActionOnBattlefield component.
        List<IChessmanAction> actions = gm.hero.leader[0].getComponents<IChessmanAction>();
        test(actions[0].canPlay(), true, "Should be able to play even when there isn't any enemy");
        yield return useLeaderSkillOn(0, Vector3.zero);
    }

    IEnumerator testAnimation2()
    {
        // Thirteen cells with even x+y over a 5x5 area: three units on rows 0, 2 and 4, and two on
        // rows 1 and 3.
        Vector3[] points = new Vector3[]{
          new Vector3(0, 0),
          new Vector3(2, 0),
          new Vector3(4, 0),
          new Vector3(1, 1),
          new Vector3(3, 1),
          new Vector3(0, 2),
          new Vector3(2, 2),
          new Vector3(4, 2),
          new Vector3(1, 3),
          new Vector3(3, 3),
          new Vector3(0, 4),
          new Vector3(2, 4),
          new Vector3(4, 4)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            // Every unit has 1 hp, and leaderData below receives points.Length as the strike
            // amount, so there is exactly one power-1 strike per unit. The expected survivor count
            // of 0 therefore leaves no room for a strike to go to an already dead unit.
            startData[i].customize = (defaultData(1)).toJson();
        }
        resetBattlefield(startData);
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(leaderData(1, points.Length));
        resetHeroHand(null, leaders);
        yield return useLeaderSkillOn(0, new Vector3(2, 2));
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "Should kill all enemies");
    }

    /// <summary>
    /// A single 99 hp target receives 12 strikes of power 1 and is expected to end at maxHp - 12,
    /// which is 87. Every strike must therefore land on the only unit available.
    /// </summary>
    IEnumerator testAnimation3()
    {
        Vector3[] points = new Vector3[]{
          new Vector3(2, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = (defaultData(99)).toJson();
        resetBattlefield(startData);
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(leaderData(1, 12));
        resetHeroHand(null, leaders);
        Chessman chessman = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0]);
        test(chessman.hp, chessman.maxHp - 12, "Should take all damages");
    }

    /// <summary>
    /// A Mascot-flagged unit at (2,2) and an ImmuneLeaderSkill-flagged unit at (3,2) each have 1
    /// hp. After a 12-strike cast the board is expected to hold exactly one unit, so the two
    /// conditions must lead to different outcomes under the skill.
    /// </summary>
    IEnumerator testUnitFilterLevel()
    {
        Vector3[] points = new Vector3[]{
          new Vector3(2, 2),
          new Vector3(3, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = (mascotData()).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = (immuneLeaderData(1)).toJson();
        resetBattlefield(startData);
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(leaderData(1, 12));
        resetHeroHand(null, leaders);
        yield return useLeaderSkillOn(0, new Vector3(2, 2));
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "Should kill immune leader skill");
    }

    /// <summary>
    /// A Hero-camp unit with Resonance sits at (0,0), with a 1 hp enemy at (1,1) and a 12 hp enemy
    /// at (2,1).
    /// </summary>
    IEnumerator testResonance()
    {
        Vector3[] points = new Vector3[]{
          new Vector3(0, 0),
          new Vector3(1, 1),
          new Vector3(2, 1),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = (resonanceData(1)).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = (defaultData(1)).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = (defaultData(12)).toJson();
        resetBattlefield(startData);
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(leaderData(1, 10));
        resetHeroHand(null, leaders);
        // The reference is taken before the cast so hp can be read from the same object
        // afterwards. With 10 strikes the 12 hp unit is expected at 2 hp. As the message says,
        // this needs the 1 hp unit to be dead already, so that all 10 strikes reach the remaining
        // target.
        Chessman chessman = gm.bf.unitController.getChessman(points[2]);
        yield return useLeaderSkillOn(0, new Vector3(2, 2));
        test(chessman.hp, chessman.maxHp - 10, "C2 should take all damages since c1 already die");
    }

    /// <summary>
    /// Zero-power Unit with hp equal to maxHp and a single MoveToBattlefield action component. The
    /// other Thunderstorm targets start from this data.
    /// </summary>
    ChessmanData defaultData(float hp)
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = Chessman.ChessmanType.Unit;
        cd.atlas = "chessman atlas 0";
        cd.sprite = "chessman 0";
        cd.power = cd.originalPower = 0;
        cd.hp = cd.maxHp = hp;

        cd.components = new ChessmanComponentData[]{
      new ChessmanComponentData(){
        type = ChessmanComponent.Type.ChessmanAction,
        name = "MoveToBattlefield",
      },
    };
        return cd;
    }

    /// <summary>
    /// Starts from defaultData and replaces its conditions array with a single parameterless
    /// ImmuneLeaderSkill condition.
    /// </summary>
    ChessmanData immuneLeaderData(float hp)
    {
        ChessmanData cd = defaultData(hp);
        cd.conditions = new ConditionData[]{
      new ConditionData(){
        name = "ImmuneLeaderSkill",
      },
    };
        return cd;
    }

    /// <summary>
    /// Starts from defaultData with 1 hp and replaces its conditions array with a single
    /// parameterless Mascot condition.
    /// </summary>
    ChessmanData mascotData()
    {
        ChessmanData cd = defaultData(1);
        cd.conditions = new ConditionData[]{
      new ConditionData(){
        name = "Mascot",
      },
    };
        return cd;
    }

    /// <summary>
    /// A 1/1 hp, zero-power unit with three components. Resonance is registered under OnLeaderSkill
    /// and takes its power from the damage argument as a string. AttackNearOne is registered under
    /// UnitCombat.
    /// </summary>
    ChessmanData resonanceData(float damage)
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = Chessman.ChessmanType.Unit;
        cd.atlas = "chessman atlas 0";
        cd.sprite = "chessman 0";
        cd.power = cd.originalPower = 0;
        cd.hp = 1;
        cd.maxHp = 1;

        cd.components = new ChessmanComponentData[]{
      new ChessmanComponentData(){
        type = ChessmanComponent.Type.ChessmanAction,
        name = "MoveToBattlefield",
      },
      new ChessmanComponentData(){
            type = ChessmanComponent.Type.OnLeaderSkill,
        name = "Resonance",
        param = new Dictionary<string, string>(){
          {"power", damage.ToString()},
        },
      },
          new ChessmanComponentData(){
            type = ChessmanComponent.Type.UnitCombat,
            name = "AttackNearOne",
          },
    };
        return cd;
    }

    /// <summary>
    /// The nested param is a JSON string built by concatenation, with every value quoted as a
    /// string. For example, power 1 and amount 12 produce {"actionSP": "1", "power":"1",
    /// "amount":"12"}.
    /// </summary>
    ChessmanData leaderData(float power, int amount)
    {
        ChessmanData cd = new ChessmanData();
        cd.type = Chessman.ChessmanType.Leader;
        cd.atlas = "chessman atlas 0";
        cd.sprite = "head hero mage";
        cd.type = Chessman.ChessmanType.Leader;
        cd.sp = 99;
        cd.maxSp = 99;
        cd.components = new ChessmanComponentData[]{
      new ChessmanComponentData(){
        type = ChessmanComponent.Type.ChessmanAction,
        name = "ActionOnBattlefield",
        param = new Dictionary<string, string>(){
          {"name", "ImpThunderstorm"},
          {"param", "{\"actionSP\": \"1\", \"power\":\"" + power.ToString() + "\", \"amount\":\"" + amount.ToString() + "\"}"},
        },
      },
    };
        return cd;
    }
}

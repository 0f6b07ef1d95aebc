/*
 * Verifies which chessmen the FlameHell entry effect damages when a card carrying it is played
 * from the hero hand. startTest waits for heroIdle and runs both cases inside a single test case
 * group. Each case resets the battlefield, replaces the hero hand with one FlameHell card, draws
 * it and plays hand slot 0. Damage is detected by comparing hp with maxHp, because every builder
 * starts its unit at full health.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestFlameHell : GamePlayTestScript 
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Base testing");
        yield return StartCoroutine( testSelf() );
        yield return StartCoroutine( testTargets() );
        endTestCaseGroup();
    }
    
    private IEnumerator testSelf()
    {
        // With null start data the played unit is the only chessman, so any hp it loses could only
        // come from its own effect.
        Vector3 point = new Vector3(2, 2);
        resetBattlefield(null);
        
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add( flameHellData(1) );
        resetHeroHand(hand);
        // The hand must be drawn before slot 0 can be played.
        yield return heroDrawFullHand();
        
        yield return playHandChessmanOn(0, point);
        
        Chessman c0 = gm.bf.unitController.getChessman(point);
        test(c0.hp, c0.maxHp, "Should not hurt it self");
    }
    
    private IEnumerator testTargets()
    {
        // A hero ally at (1,2), a plain dungeon enemy at (2,2), a dungeon unit with
        // ImmuneLeaderSkill at (3,2) and a dungeon Mascot at (4,2). The card is played at
        // Vector3.zero, and only the mascot is expected to keep full hp.
        Vector3 []points = {
            new Vector3(1, 2),
            new Vector3(2, 2),
            new Vector3(3, 2),
            new Vector3(4, 2)
        };
        DungeonChessmanStartData []startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(99).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(99).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = immuneLeaderData().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = mascotData().toJson();
        resetBattlefield(startData);
        
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add( flameHellData(1) );
        resetHeroHand(hand);
        yield return heroDrawFullHand();
        
        yield return playHandChessmanOn(0, Vector3.zero);
        
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        test(c0.hp < c0.maxHp, true, "Allies should be targets");
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        test(c1.hp < c1.maxHp, true, "Enemies should be targets");
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        test(c2.hp < c2.maxHp, true, "ImmuneLeaderSkill should be targets");
        Chessman c3 = gm.bf.unitController.getChessman(points[3]);
        test(c3.hp, c3.maxHp, "Mascot shoud not be targets");
    }
    
    /// <summary>
    /// Unit with power 0 and hp equal to maxHp, so a single point of damage makes hp &lt; maxHp
    /// true; its only component is the MoveToBattlefield action.
    /// </summary>
    private ChessmanData defaultData(float hp)
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = Chessman.ChessmanType.Unit;        
        cd.atlas    = "chessman atlas 0";
        cd.sprite   = "chessman 0";
        cd.power = cd.originalPower = 0;
        cd.hp    = cd.maxHp = hp;
        cd.components = new ChessmanComponentData[1];
        cd.components[0] = new ChessmanComponentData();
        cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cd.components[0].name = "MoveToBattlefield";
        return cd;
    }
    
    /// <summary>
    /// Same as defaultData(99) plus an ImmuneLeaderSkill condition; FlameHell is still expected to
    /// hit it.
    /// </summary>
    private ChessmanData immuneLeaderData()
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = Chessman.ChessmanType.Unit;        
        cd.atlas    = "chessman atlas 0";
        cd.sprite   = "chessman 0";
        cd.power = cd.originalPower = 0;
        cd.hp    = cd.maxHp = 99;
        cd.components = new ChessmanComponentData[1];
        cd.components[0] = new ChessmanComponentData();
        cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cd.components[0].name = "MoveToBattlefield";
        cd.conditions = new ConditionData[1];
        cd.conditions[0] = new ConditionData();
        cd.conditions[0].name = "ImmuneLeaderSkill";
        return cd;
    }

    /// <summary>
    /// Same unit with a Mascot condition, which FlameHell is expected to skip.
    /// </summary>
    private ChessmanData mascotData()
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = Chessman.ChessmanType.Unit;        
        cd.atlas    = "chessman atlas 0";
        cd.sprite   = "chessman 0";
        cd.power = cd.originalPower = 0;
        cd.hp    = cd.maxHp = 99;
        cd.components = new ChessmanComponentData[1];
        cd.components[0] = new ChessmanComponentData();
        cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cd.components[0].name = "MoveToBattlefield";
        cd.conditions = new ConditionData[1];
        cd.conditions[0] = new ConditionData();
        cd.conditions[0].name = "Mascot";
        return cd;
    }

    /// <summary>
    /// Unit with 4 hp whose second component runs FlameHell on DidEnterBattlefield. The damage is
    /// stored as a string under the key power, so flameHellData(1) stores "1".
    /// </summary>
    private ChessmanData flameHellData(float damage)
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = Chessman.ChessmanType.Unit;        
        cd.atlas    = "chessman atlas 0";
        cd.sprite   = "chessman 0";
        cd.power = cd.originalPower = 0;
        cd.hp    = cd.maxHp = 4;
        cd.components = new ChessmanComponentData[2];
        cd.components[0] = new ChessmanComponentData();
        cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cd.components[0].name = "MoveToBattlefield";
        cd.components[1] = new ChessmanComponentData();
        cd.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        cd.components[1].name = "FlameHell";
        cd.components[1].param = new Dictionary<string, string>();
        cd.components[1].param["power"] = damage.ToString();
        return cd;
    }
}

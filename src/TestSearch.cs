/*
 * Checks a card component that, when its unit enters the battlefield, strips stealth from enemy
 * units. In each scenario one unit is set up at (0,0), a Search card is played at (2,2), and the
 * number of IModifyCombatTarget conditions left on the (0,0) unit is counted. Only the
 * stealthed-enemy case expects that count to drop to 0. A non-stealth enemy, a stealthed friend
 * and a stealthed mascot each expect 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestSearch : GamePlayTestScript {
    public TestSearch():base() {
    }

    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");
        
        startTestCaseGroup("Test with stealth enemies");
        yield return StartCoroutine(testWithStealthEnemies());
        endTestCaseGroup();
        
        startTestCaseGroup("Test with no stealth enemies");
        yield return StartCoroutine(testWithNoStealthEnemies());
        endTestCaseGroup();
        
        startTestCaseGroup("Test with stealth friends");
        yield return StartCoroutine(testWithStealthFriends());
        endTestCaseGroup();

        startTestCaseGroup("Test with mascots");
        yield return StartCoroutine(testWithMascots());
        endTestCaseGroup();
    }

    //enemies are in stealth state
    private IEnumerator testWithStealthEnemies() {
        
        // points[1] is only the square where the card is played. That is why startData has a
        // single entry and only points[0] is placed on the battlefield.
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),
            new Vector3(2, 2),
        };
        
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(2, 4, 4, true).toJson();

        resetBattlefield(startData);

        List<ChessmanData> cards = new List<ChessmanData>();
        cards.Add(searchChessmanData(2, 4, 4));
        resetHeroHand(cards);

        // The target is fetched before the card is played, so the same instance is inspected after
        // the Search effect runs.
        Chessman c = gm.bf.unitController.getChessman(points[0]);
        
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[1]);
        
        // The enemy starts with one condition, Stealth. An expected count of 0 means it was
        // removed.
        test(c.cm.getConditions<IModifyCombatTarget>().Count, 0, "Stealth should be removed");
    }

    //enemies are not in stealth state
    private IEnumerator testWithNoStealthEnemies() {
        
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),
            new Vector3(2, 2),
        };
        
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(2, 4, 4, false).toJson();

        resetBattlefield(startData);

        List<ChessmanData> cards = new List<ChessmanData>();
        cards.Add(searchChessmanData(2, 4, 4));
        resetHeroHand(cards);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[1]);
        
        // Here the enemy carries Taunt instead of Stealth. Taunt is also counted as
        // IModifyCombatTarget, and it must survive, so the count stays at 1.
        test(c.cm.getConditions<IModifyCombatTarget>().Count, 1, "Taunt shouldn't be removed");
    }

    //friends are in stealth state
    private IEnumerator testWithStealthFriends() {
        
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),
            new Vector3(2, 2),
        };
        
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2, 4, 4, true).toJson();

        resetBattlefield(startData);

        List<ChessmanData> cards = new List<ChessmanData>();
        cards.Add(searchChessmanData(2, 4, 4));
        resetHeroHand(cards);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[1]);
        
        // The same stealthed unit is placed on the hero's side. This shows the effect is limited
        // to the opposing camp.
        test(c.cm.getConditions<IModifyCombatTarget>().Count, 1, "Friend's stealth shouldn't be removed");
    }

    //mascot units are in stealth state
    private IEnumerator testWithMascots() {
        
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),
            new Vector3(2, 2),
        };
        
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = mascotChessmanData().toJson();

        resetBattlefield(startData);

        List<ChessmanData> cards = new List<ChessmanData>();
        cards.Add(searchChessmanData(2, 4, 4));
        resetHeroHand(cards);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[1]);
        
        // The mascot enters with both Mascot and Stealth. The expected count of 1 shows its
        // stealth is left in place.
        test(c.cm.getConditions<IModifyCombatTarget>().Count, 1, "Mascot's stealth shouldn't be removed");
    }
    
    /// <summary>
    /// Builds a unit with a MoveToBattlefield action and exactly one condition, either Stealth or
    /// Taunt depending on isStealth. The non-stealth case still has one condition, so that a wrong
    /// removal would show as a drop in the count.
    /// </summary>
    private ChessmanData defaultData(float power, float hp, float maxHp, bool isStealth){
        ChessmanData cm = new ChessmanData();
        cm.id = "0";
        cm.type = Chessman.ChessmanType.Unit;
        cm.atlas = "chessman atlas 0";
        cm.sprite = "chessman 0";
        cm.power = cm.originalPower = power;
        cm.hp = hp;
        cm.maxHp = maxHp;
        
        cm.components = new ChessmanComponentData[1];
        cm.components[0] = new ChessmanComponentData();
        cm.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cm.components[0].name = "MoveToBattlefield";
        
        if(isStealth)
        {
            cm.conditions = new ConditionData[1];
            cm.conditions[0] = new ConditionData();
            cm.conditions[0].name = "Stealth";
        }
        else
        {
            cm.conditions = new ConditionData[1];
            cm.conditions[0] = new ConditionData();
            cm.conditions[0].name = "Taunt";
        }

        return cm;
    }

    /// <summary>
    /// Builds the card that is played: MoveToBattlefield lets it be placed, and a second component
    /// named Search, of type DidEnterBattlefield, runs once it is on the field.
    /// </summary>
    private ChessmanData searchChessmanData(float power, float hp, float maxHp)
    {
        ChessmanData cm = new ChessmanData();
        cm.id = "0";
        cm.type = Chessman.ChessmanType.Unit;
        cm.atlas = "chessman atlas 0";
        cm.sprite = "chessman 0";
        cm.power = cm.originalPower = power;
        cm.hp = hp;
        cm.maxHp = maxHp;
        
        cm.components = new ChessmanComponentData[2];
        cm.components[0] = new ChessmanComponentData();
        cm.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cm.components[0].name = "MoveToBattlefield";

        cm.components[1] = new ChessmanComponentData();
        cm.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        cm.components[1].name = "Search";
        
        return cm;
    }

    /// <summary>
    /// Builds a 0-power, 99-hp unit with no components, carrying Mascot first and Stealth second.
    /// </summary>
    private ChessmanData mascotChessmanData()
    {
        ChessmanData cm = new ChessmanData();
        cm.id = "0";
        cm.type = Chessman.ChessmanType.Unit;
        cm.atlas = "chessman atlas 0";
        cm.sprite = "chessman 0";
        cm.power = cm.originalPower = 0;
        cm.hp = cm.maxHp = 99;
        
        cm.conditions = new ConditionData[2];
        cm.conditions[0] = new ConditionData();
        cm.conditions[0].name = "Mascot";
        cm.conditions[1] = new ConditionData();
        cm.conditions[1].name = "Stealth";

        return cm;
    }
}

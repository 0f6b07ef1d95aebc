/*
 * Runs gameplay test cases that place customised chessmen on a fresh battlefield and check how
 * many survive once play settles. Each case builds a DungeonChessmanStartData array with one entry
 * per point and attaches a ChessmanData built by one of the private factory methods, serialised
 * with toJson. It then calls resetBattlefield, yields on pass("heroIdle") and compares unit counts
 * or hit points. startTest runs the cases one after another in two named groups. The sacrifice
 * case also replaces the hero's hand before building its board.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestDetonation : GamePlayTestScript {
    public TestDetonation() {
    }

    /// <summary>
    /// Nothing is set up until the heroIdle state is reached. Each yield on StartCoroutine waits
    /// for that case to finish, so the cases never overlap on the shared battlefield.
    /// </summary>
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Base test");
        yield return StartCoroutine(testEnemyAndAlly());
        yield return StartCoroutine(testDetonations1());
        yield return StartCoroutine(testDetonations2());
        endTestCaseGroup();
        startTestCaseGroup("Test events");
        yield return StartCoroutine(testWithSacrifice());
        yield return StartCoroutine(testWithFuneralSongs());
        endTestCaseGroup();
    }

    private IEnumerator testEnemyAndAlly() {
        // Ten pieces: hero penetration attackers at (0,2) and (3,2), dungeon detonators at (2,2)
        // and (4,2), and six 1-hp dungeon defaults in the rows above and below.
        Vector3[] points = new Vector3[]{
            new Vector3(0, 2), new Vector3(2, 2), new Vector3(3, 2), new Vector3(4, 2), 
            new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1),
            new Vector3(1, 3), new Vector3(2, 3), new Vector3(3, 3)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        // Every entry uses id "0". What sets one piece apart from another is its customize JSON
        // and camp.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = penetrationChessman().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = detonationChessman().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = penetrationChessman().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = detonationChessman().toJson();        
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
        startData[4].customize = defaultData().toJson();
        startData[5] = new DungeonChessmanStartData("0", points[5], DCPlayer.Camp.Dungeon);
        startData[5].customize = defaultData().toJson();
        startData[6] = new DungeonChessmanStartData("0", points[6], DCPlayer.Camp.Dungeon);
        startData[6].customize = defaultData().toJson();
        startData[7] = new DungeonChessmanStartData("0", points[7], DCPlayer.Camp.Dungeon);
        startData[7].customize = defaultData().toJson();
        startData[8] = new DungeonChessmanStartData("0", points[8], DCPlayer.Camp.Dungeon);
        startData[8].customize = defaultData().toJson();
        startData[9] = new DungeonChessmanStartData("0", points[9], DCPlayer.Camp.Dungeon);
        startData[9].customize = defaultData().toJson();
        resetBattlefield(startData);
        // The assertions come after this yield, so they read the board only once that step has
        // finished.
        yield return pass("heroIdle");
        // Of the ten pieces placed, exactly one per camp must remain, so eight must be removed in
        // total.
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 1, "There should be one chessman in player camp");
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 1, "There should be one chessman in dungeon camp");
    }

    private IEnumerator testDetonations1() {
        // Hero at (0,0) with detonators at (1,0) and (2,0) in its row and 1-hp defaults beneath
        // them. Each detonation carries power 9, which is more than the hero's 4 hp.
        Vector3[] points = new Vector3[]{
            new Vector3(0, 0), new Vector3(1, 0), new Vector3(2, 0), 
            new Vector3(1, 1), new Vector3(2, 1)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = penetrationChessman().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = detonationChessman().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = detonationChessman().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultData().toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
        startData[4].customize = defaultData().toJson();
        resetBattlefield(startData);
        yield return pass("heroIdle");
        // All five pieces must be gone, the hero included. A count of 1 would mean something on
        // the board survived.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "Should kill all chessman");
    }

    private IEnumerator testDetonations2() {
        // Four detonators one diagonal step apart from (0,0) to (3,3), with the only hero at (4,3)
        // beside the last one.
        Vector3[] points = new Vector3[]{
            new Vector3(0, 0), new Vector3(1, 1), new Vector3(2, 2), 
            new Vector3(3, 3), new Vector3(4, 3)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = detonationChessman().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = detonationChessman().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = detonationChessman().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = detonationChessman().toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
        startData[4].customize = penetrationChessman().toJson();
        resetBattlefield(startData);
        yield return pass("heroIdle");
        // Zero survivors means every detonator on the diagonal was removed, along with the hero
        // that started the exchange.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "Should kill all chessman");
    }    

    private IEnumerator testWithSacrifice() {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2), new Vector3(3, 2)
        };
        // The hand holds only the sacrifice card, so hand[0] below refers to it.
        List<ChessmanData> handChessmenData = new List<ChessmanData>();
        handChessmenData.Add (this.sacrificeData());
        // The hand is reset and the state settles before the battlefield is rebuilt. The board
        // reset that follows has no settling yield before the sacrifice is set up.
        resetHeroHand(handChessmenData, null);
        yield return pass("heroIdle");

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // The detonator stands on the hero's side so that it can be offered as an oblation. The
        // 1-hp dungeon default sits right next to it at (3,2).
        startData[0].customize = detonationChessman().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData().toJson();
        resetBattlefield(startData);

        // sacrificeData gives the card a single ChessmanAction component, so index 0 is that
        // action. The as cast yields null if the component is of another type.
        SacrificeAndMoveToBattlefield sacrifice = gm.hero.hand[0].getComponents<IChessmanAction>()[0] as SacrificeAndMoveToBattlefield;
        sacrifice.addOblation(gm.bf.unitController.getChessman(points[0]));
        // Plays hand card 0 at the origin and passes along the oblations registered on the line
        // above.
        yield return playHandChessmanOn(0, Vector3.zero, 0, sacrifice.getSacrificeList());
        // The dungeon default must still be alive. Removing the detonator by sacrifice must not
        // set off its DidDie detonation.
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 1, "Sacrificing should not trigger die event");
    }

    private IEnumerator testWithFuneralSongs() {
        // Hero penetration attacker at (0,0) flanked by detonators at (1,0) and (0,1). A hero
        // FuneralSongs piece sits at (4,4) beside a dungeon target at (3,3).
        Vector3[] points = new Vector3[]{
            new Vector3(0, 0), new Vector3(1, 0), new Vector3(0, 1), 
            new Vector3(4, 4), new Vector3(3, 3)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = penetrationChessman().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = detonationChessman().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = detonationChessman().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = funeralData().toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
        // The 99 hp keeps this target alive, so the damage it takes can be counted instead of it
        // simply dying.
        startData[4].customize = defaultData(99).toJson();
        resetBattlefield(startData);
        yield return pass("heroIdle");
        Chessman c4 = gm.bf.unitController.getChessman(points[4]);
        // Worked number: maxHp 99 minus 3 expects hp 96. With the funeral power of 1, that is
        // three triggers of one point each.
        test(c4.hp, c4.maxHp - 3, "Should trigger funeral for 3 times");
    }

    /// <summary>
    /// Plain 1-hp unit with zero power by default, which makes it an easy casualty. The hp
    /// parameter lets a case build a sturdier target.
    /// </summary>
    private ChessmanData defaultData(float hp = 1) {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        // The chained assignment keeps power and originalPower equal. The same applies to hp and
        // maxHp below.
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = hp;
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.UnitCombat;
        data.components[1].name = "AttackNearOne";
        return data;
    }

    /// <summary>
    /// Hero attacker with power 1 and 4 hp. Its UnitCombat component is the one that starts combat
    /// in these cases.
    /// </summary>
    private ChessmanData penetrationChessman() {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 1;
        data.hp = data.maxHp = 4;
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.UnitCombat;
        data.components[1].name = "PenetrationAttack";
        return data;
    }

    /// <summary>
    /// Zero-power, 1-hp unit. Its only effect comes from the DidDie component, which fires when the
    /// unit dies.
    /// </summary>
    private ChessmanData detonationChessman() {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 1;
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidDie;
        data.components[1].name = "Detonation";
        data.components[1].param = new Dictionary<string, string>();
        // Component parameters are stored as strings in the dictionary, so the power of 9 is
        // written as "9".
        data.components[1].param["power"] = "9";
        return data;
    }

    /// <summary>
    /// A card with only a ChessmanAction component and no combat or death behaviour. Having just
    /// that one component is what the index [0] lookup in testWithSacrifice relies on.
    /// </summary>
    private ChessmanData sacrificeData() {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 1;
        data.hp = data.maxHp = 1;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "SacrificeAndMoveToBattlefield";
        return data;
    }

    /// <summary>
    /// 10-hp unit with three components, adding a DidDie FuneralSongs entry on top of the default's
    /// move and attack.
    /// </summary>
    private ChessmanData funeralData() {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 10;
        data.components = new ChessmanComponentData[3];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.UnitCombat;
        data.components[1].name = "AttackNearOne";
        data.components[2] = new ChessmanComponentData();
        data.components[2].type = ChessmanComponent.Type.DidDie;
        data.components[2].name = "FuneralSongs";
        data.components[2].param = new Dictionary<string, string>();
        // A power of 1 makes the hp loss in testWithFuneralSongs equal to the number of triggers.
        data.components[2].param["power"] = "1";
        return data;
    }
}

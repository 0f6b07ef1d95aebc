/*
 * Checks a card component that grants SP to hero leaders when its unit enters the battlefield, in
 * three scenarios that differ in board layout and leader count. Each scenario places hero units at
 * fixed points, deals one unit card and one or two zero-SP leaders to the hero, and adds the SP
 * supply component to that card just before playing it. It then asserts the total SP across the
 * leaders afterwards. The battlefield and hand are rebuilt at the start of every scenario, so each
 * starts from a known state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestSPSupply : GamePlayTestScript {
    public TestSPSupply():base() {
    }

    /// <summary>
    /// Waits for the heroIdle state before setting anything up, then runs the no-match case and the
    /// two match cases in separate groups. The two match cases are separated by a one second wait.
    /// </summary>
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");
        
        startTestCaseGroup("Test no match condition");
        yield return StartCoroutine(testNoMatch());
        endTestCaseGroup();
        
        startTestCaseGroup("Test match condition");
        yield return StartCoroutine(testMatch1());
        yield return new WaitForSeconds(1);
        yield return StartCoroutine(testMatch2());
        endTestCaseGroup();
    }

    /// <summary>
    /// Two hero units sit at (3,2) and (4,2), and the card is played at (0,2). The squares (1,2)
    /// and (2,2) between them stay empty, so the played unit does not line up next to the pair.
    /// </summary>
    private IEnumerator testNoMatch() {
        float amount = 2;

        Vector3[] points = new Vector3[] {
            new Vector3(3, 2),
            new Vector3(4, 2),
        };
        
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2, 4, 4).toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData(2, 4, 4).toJson();
        
        resetBattlefield(startData);
        
        // The only card in hand is a 0-power unit, so hand index 0 in the later calls always
        // refers to it.
        List<ChessmanData> cards = new List<ChessmanData>();
        cards.Add(defaultData(0, 2, 2));
        
        // Two leaders start at 0 SP. Their summed SP after the play equals exactly the SP that was
        // granted.
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(leaderData());
        leaders.Add(leaderData());
        
        resetHeroHand(cards, leaders);
        
        yield return pass("heroIdle");
        
        // The supply component is attached to the card already in hand rather than built into
        // defaultData. This keeps the card's own data identical across the three scenarios.
        gm.hero.hand[0].addComponent(supplyData(amount));
        yield return playHandChessmanOn(0, new Vector3(0, 2));
        
        // With both leaders at 0, a total of 2 means a single grant of 2 was made, not one to each
        // leader, which would give 4.
        test(gm.hero.leader[0].sp + gm.hero.leader[1].sp, amount, "Should add SP for a leader");
    }
    
    /// <summary>
    /// This adds (2,3) and (2,4) to the no-match layout and plays at (2,2). The played unit then
    /// sits next to a pair of units along x and a pair along y.
    /// </summary>
    private IEnumerator testMatch1() {
        float amount = 2;
        
        Vector3[] points = new Vector3[] {
            new Vector3(3, 2),
            new Vector3(4, 2),
            new Vector3(2, 3),
            new Vector3(2, 4),
        };
        
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2, 4, 4).toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData(2, 4, 4).toJson();
        
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData(2, 4, 4).toJson();

        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultData(2, 4, 4).toJson();
        
        resetBattlefield(startData);
        
        List<ChessmanData> cards = new List<ChessmanData>();
        cards.Add(defaultData(0, 2, 2));
        
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(leaderData());
        leaders.Add(leaderData());
        
        resetHeroHand(cards, leaders);
        
        yield return pass("heroIdle");
        
        gm.hero.hand[0].addComponent(supplyData(amount));
        yield return playHandChessmanOn(0, new Vector3(2, 2));
        
        // The expected total is 2 + 2 = 4, meaning both leaders each received the full amount.
        test(gm.hero.leader[0].sp + gm.hero.leader[1].sp, amount + amount, "Should add SP for all leader");
    }
    
    /// <summary>
    /// Uses the same layout and play point as testMatch1, but with a single leader. This checks
    /// that the grant still works when leader index 1 does not exist.
    /// </summary>
    private IEnumerator testMatch2() {
        float amount = 2;
        
        Vector3[] points = new Vector3[] {
            new Vector3(3, 2),
            new Vector3(4, 2),
            new Vector3(2, 3),
            new Vector3(2, 4),
        };
        
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2, 4, 4).toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData(2, 4, 4).toJson();
        
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData(2, 4, 4).toJson();

        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultData(2, 4, 4).toJson();
        
        resetBattlefield(startData);
        
        List<ChessmanData> cards = new List<ChessmanData>();
        cards.Add(defaultData(0, 2, 2));
        
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(leaderData());
        
        resetHeroHand(cards, leaders);
        
        yield return pass("heroIdle");
        
        gm.hero.hand[0].addComponent(supplyData(amount));
        yield return playHandChessmanOn(0, new Vector3(2, 2));
        
        test(gm.hero.leader[0].sp, amount, "Should be ok if there is only one leader");
    }
    
    /// <summary>
    /// Builds a unit card with the given power, hp and max hp. Its one ChessmanAction component,
    /// MoveToBattlefield with id "0", is what lets playHandChessmanOn place it. power and
    /// originalPower are set together so the unit starts unmodified.
    /// </summary>
    private ChessmanData defaultData(float power, float hp, float maxHp){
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
        cm.components[0].param = new Dictionary<string, string>();
        cm.components[0].param["id"] = "0";

        return cm;
    }

    /// <summary>
    /// Builds a leader with 0 SP and a max of 99. That cap is well above the largest expected total
    /// of 4.
    /// </summary>
    private ChessmanData leaderData() {
        ChessmanData ld = new ChessmanData();
        ld.type = Chessman.ChessmanType.Leader;
        ld.atlas = "chessman atlas 0";
        ld.sprite = "head hero mage";
        ld.type = Chessman.ChessmanType.Leader;
        ld.sp = 0;
        ld.maxSp = 99;
        return ld;
    }

    /// <summary>
    /// Builds a DidEnterBattlefield component named SPSupply. Its amount is stored as text in the
    /// param dictionary, so 2 becomes "2".
    /// </summary>
    private ChessmanComponentData supplyData(float amount)
    {
        ChessmanComponentData supply = new ChessmanComponentData();
        supply.type = ChessmanComponent.Type.DidEnterBattlefield;
        supply.name = "SPSupply";
        supply.param = new Dictionary<string, string>();
        supply.param["amount"] = amount.ToString();
        
        return supply;
    }
}

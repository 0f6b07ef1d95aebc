/*
 * Checks how FirstAttack and LastAttack conditions reorder two hero chessmen placed side by side
 * at (2,2) and (3,2). startTest waits for heroIdle, then runs four coroutines in sequence, each
 * inside its own test case group, and each coroutine rebuilds the battlefield before asserting.
 * Unit data comes from chessmanData and is serialized into each start entry's customize JSON. The
 * two condition objects are created lazily and then reused by every case. Orders are zero-based;
 * the failure messages add one to show them as first or second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestFirstLastAttack : GamePlayTestScript 
{
    /// <summary>
    /// Both fields start null and are filled on first use by their getters; the same instances then
    /// go into serialized start data and addCondition calls alike.
    /// </summary>
    private ConditionData _firstAttackData;
    private ConditionData _lastAttackData;
    
    public override IEnumerator startTest()
    {
        // Blocks until heroIdle, so the first case builds its battlefield only after that state is
        // reached.
        yield return waitForState("heroIdle");
        
        startTestCaseGroup("Test first attack");
        yield return StartCoroutine( testFirstAttack() );
        endTestCaseGroup();
        
        startTestCaseGroup("Test last attack");
        yield return StartCoroutine( testLastAttack() );
        endTestCaseGroup();
        
        startTestCaseGroup("Test merge");
        yield return StartCoroutine( testMerge() );
        endTestCaseGroup();
        
        startTestCaseGroup("Test color");
        yield return StartCoroutine( testColor() );
        endTestCaseGroup();
    }
    
    private IEnumerator testFirstAttack()
    {
        // Only the second chessman starts with FirstAttack, so it is expected at order 0 and the
        // plain one at order 1; giving FirstAttack to the first chessman later is expected to swap
        // them.
        Vector3 []points = { new Vector3(2, 2), new Vector3(3, 2) };
        DungeonChessmanStartData []startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData(2, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        ChessmanData cd = chessmanData(2, 4);
        cd.conditions = new ConditionData[1];
        cd.conditions[0] = getFirstAttackData();
        startData[1].customize = cd.toJson();
        resetBattlefield(startData);
        
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        // test compares the raw zero-based order, while the message shows it one-based, so order 1
        // is reported as 2.
        test(c1.order, 1, string.Format("Order of Chessman 1 should be {0}, current {1}", 2, c1.order + 1));
        test(c2.order, 0, string.Format("Order of Chessman 2 should be {0}, current {1}", 1, c2.order + 1));
        
        // The runtime addCondition happens only after heroIdle is passed, so the swap is checked
        // against the order that setup produced.
        yield return pass("heroIdle");
        
        c1.cm.addCondition(getFirstAttackData());
        test(c1.order, 0, string.Format("Order of Chessman 1 should be {0}, current {1}", 1, c1.order + 1));
        test(c2.order, 1, string.Format("Order of Chessman 2 should be {0}, current {1}", 2, c2.order + 1));
        
        yield return null;
    }
    
    private IEnumerator testLastAttack()
    {
        // Mirror case: the first chessman starts with LastAttack and sits behind the plain one;
        // when the second also gains LastAttack, the two are expected to swap again.
        Vector3 []points = { new Vector3(2, 2), new Vector3(3, 2) };
        DungeonChessmanStartData []startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        ChessmanData cd = chessmanData(2, 4);
        cd.conditions = new ConditionData[1];
        cd.conditions[0] = getLastAttackData();
        startData[0].customize = cd.toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = chessmanData(2, 4).toJson();
        resetBattlefield(startData);
        
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        test(c1.order, 1, string.Format("Order of Chessman 1 should be {0}, current {1}", 2, c1.order + 1));
        test(c2.order, 0, string.Format("Order of Chessman 2 should be {0}, current {1}", 1, c2.order + 1));

        yield return pass("heroIdle");
        
        c2.cm.addCondition(getLastAttackData());
        test(c1.order, 0, string.Format("Order of Chessman 1 should be {0}, current {1}", 1, c1.order + 1));
        test(c2.order, 1, string.Format("Order of Chessman 2 should be {0}, current {1}", 2, c2.order + 1));
        
        yield return null;
    }
    
    private IEnumerator testMerge()
    {
        // Start data carries no conditions; all three are added at runtime, with the same cached
        // LastAttack instance given to both units. Holding both LastAttack and FirstAttack, c2 is
        // expected at order 0.
        Vector3 []points = { new Vector3(2, 2), new Vector3(3, 2) };
        DungeonChessmanStartData []startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData(2, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = chessmanData(2, 4).toJson();
        resetBattlefield(startData);
        
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        c1.cm.addCondition(getLastAttackData());
        c2.cm.addCondition(getLastAttackData());
        c2.cm.addCondition(getFirstAttackData());
        
        test(c2.order, 0, "Order of Chessman 2 should be 1 after merge first into last attack " + c2.order);
        
        yield return null;
    }

    private IEnumerator testColor()
    {
        // The order label color follows the conditions: LastAttack from start data gives
        // NegativeColor, adding FirstAttack gives PositiveColor, and clearing conditions gives
        // NormalColor, with one-second waits between checks.
        Vector3 []points = { new Vector3(2, 2), new Vector3(3, 2) };
        DungeonChessmanStartData []startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        ChessmanData cd = chessmanData(2, 4);
        cd.conditions = new ConditionData[1];
        cd.conditions[0] = getLastAttackData();
        startData[0].customize = cd.toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = chessmanData(2, 4).toJson();
        resetBattlefield(startData);
        
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        test(c1.orderLabel.color, Constants.NegativeColor, "Order color should be negative color");
        yield return new UnityEngine.WaitForSeconds(1);
        
        c1.cm.addCondition(getFirstAttackData());
        test(c1.orderLabel.color, Constants.PositiveColor, "Order color should be positive");
        yield return new UnityEngine.WaitForSeconds(1);
        
        c1.cm.clearConditions(false);
        test(c1.orderLabel.color, Constants.NormalColor, "Order color should be normal");
    }
    
    /// <summary>
    /// Builds a basic unit with a fixed id, atlas and sprite. With power above zero it gets one
    /// UnitCombat component named AttackNearOne; with power 0 or below, components is left unset.
    /// Every case here uses power 2 and hp 4.
    /// </summary>
    private ChessmanData chessmanData(float power = 2, float hp = 4) 
    {
        ChessmanData chessmanData = new ChessmanData();
        chessmanData.id = "0";
        chessmanData.atlas    = "chessman atlas 0";
        chessmanData.sprite   = "chessman 0";
        chessmanData.power    = power;
        chessmanData.hp       = hp;
        chessmanData.sp       = 0;
        chessmanData.type     = Chessman.ChessmanType.Unit;
        if (power > 0) {
            chessmanData.components = new ChessmanComponentData[1];
            chessmanData.components[0] = new ChessmanComponentData();
            chessmanData.components[0].type = ChessmanComponent.Type.UnitCombat;
            chessmanData.components[0].name = "AttackNearOne";
        }
        return chessmanData;
    }
    
    /// <summary>
    /// Returns one shared FirstAttack instance, so any change made to it would be seen by every
    /// later case.
    /// </summary>
    private ConditionData getFirstAttackData()
    {
        if (_firstAttackData == null) {
            _firstAttackData = new ConditionData();
            _firstAttackData.name = "FirstAttack";
        }
        return _firstAttackData;
    }
    
    /// <summary>
    /// Same lazy pattern for LastAttack.
    /// </summary>
    private ConditionData getLastAttackData()
    {
        if (_lastAttackData == null) {
            _lastAttackData = new ConditionData();
            _lastAttackData.name = "LastAttack";
        }
        return _lastAttackData;
    }
}

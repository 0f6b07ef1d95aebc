/*
 * Checks a leader skill that shuffles the hero's hand, using a leader with 99 SP whose action is
 * ImpShuffle costing 1 SP. One case counts "player shuffle" notifications through listener and
 * then checks that the first two hand slots are unmasked. The other plays a hand unit first and
 * expects the shuffle action to be unplayable. Both cases reset the battlefield and hand and draw
 * a full hand before acting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Nomads;

public class TestShuffle : GamePlayTestScript
{
    /// <summary>
    /// Written only by listener and reset to 0 just before the skill is used, so it counts the
    /// shuffles caused by that single skill use.
    /// </summary>
    private int shuffleCounter;
    #region implemented abstract members of GamePlayTestScript
    public TestShuffle()
    {
    }

    public override IEnumerator startTest ()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Base testing");
        yield return StartCoroutine(test2HandChesspieces());
        yield return StartCoroutine(test1HandChesspieces());
        endTestCaseGroup();
    }
    #endregion
    
    #region test methods
    /// <summary>
    /// The hand mixes two SacrificeAndMoveToBattlefield units and two MoveToBattlefield units.
    /// </summary>
    private IEnumerator test2HandChesspieces()
    {
        resetBattlefield(null);
        List<ChessmanData> handData = new List<ChessmanData>()
        {
            sacrificeData(),
            sacrificeData(),
            defaultData(),
            defaultData()
        };

        List<ChessmanData> leaderDataList = new List<ChessmanData>(){leaderData()};
        resetHeroHand(handData, leaderDataList);
        yield return heroDrawFullHand();
        shuffleCounter = 0;
        // The listener is registered after the hand is drawn and removed before the coroutine
        // ends, so notifications from other cases are not counted.
        NotificationCenter.DefaultCenter().onNotification("player shuffle", null, listener);
        yield return useLeaderSkillOn(0, Vector3.zero, 0);
        test(shuffleCounter > 0, true, "Should shuffle");
        // A disabled maskSprite is read here as the hand slot being available after the shuffle.
        test(gm.hero.hand[0].maskSprite.enabled, false, "Hand 0 should be available");
        test(gm.hero.hand[1].maskSprite.enabled, false, "Hand 1 should be available");
        NotificationCenter.DefaultCenter().offNotification("player shuffle", listener);
        yield return null;
    }

    private IEnumerator test1HandChesspieces()
    {
        resetBattlefield(null);
        List<ChessmanData> handData = new List<ChessmanData>()
        {
            defaultData(),
            defaultData(),
            defaultData(),
            defaultData()
        };

        List<ChessmanData> leaderDataList = new List<ChessmanData>(){leaderData()};
        resetHeroHand(handData, leaderDataList);
        yield return heroDrawFullHand();
        // One unit is played onto the origin before the shuffle action is checked; the assertion
        // message ties its unplayability to the hand holding fewer than 2 chessmen.
        yield return playHandChessmanOn(0, Vector3.zero, 0, null);
        // The leader's first IChessmanAction is the ImpShuffle action built by leaderData.
        List<IChessmanAction> actions = gm.hero.leader[0].getComponents<IChessmanAction>();
        test(actions[0].canPlay(), false, "Cannot use shuffle when hand chesspieces less than 2");
        yield return null;
    }
    #endregion

    #region private methods
    /// <summary>
    /// Counts each "player shuffle" notification; the arguments are ignored.
    /// </summary>
    private bool listener (string notification, object sender, Dictionary<string, object> moreInfo)
    {
        shuffleCounter++;
        return true;
    }
    
    /// <summary>
    /// A unit with 0 power and 1 hp whose only component is MoveToBattlefield.
    /// </summary>
    private ChessmanData defaultData()
    {
        ChessmanData chessmanData = new ChessmanData();
        chessmanData.id = "0";
        chessmanData.type = Chessman.ChessmanType.Unit;
        chessmanData.atlas = "chessman atlas 0";
        chessmanData.sprite = "chessman 0";
        chessmanData.power = chessmanData.originalPower = 0;
        chessmanData.hp = 1;
        chessmanData.maxHp = 1;
        chessmanData.components = new ChessmanComponentData[1];
        chessmanData.components[0] = new ChessmanComponentData();
        chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        chessmanData.components[0].name = "MoveToBattlefield";
        
        return chessmanData;
    }

    /// <summary>
    /// Same as defaultData except that the action is SacrificeAndMoveToBattlefield.
    /// </summary>
    private ChessmanData sacrificeData()
    {
        ChessmanData chessmanData = new ChessmanData();
        chessmanData.id = "0";
        chessmanData.type = Chessman.ChessmanType.Unit;
        chessmanData.atlas = "chessman atlas 0";
        chessmanData.sprite = "chessman 0";
        chessmanData.power = chessmanData.originalPower = 0;
        chessmanData.hp = 1;
        chessmanData.maxHp = 1;
        chessmanData.components = new ChessmanComponentData[1];
        chessmanData.components[0] = new ChessmanComponentData();
        chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        chessmanData.components[0].name = "SacrificeAndMoveToBattlefield";
        
        return chessmanData;
    }

    private ChessmanData leaderData()
    {
        ChessmanData leaderData = new ChessmanData();
        leaderData.type = Chessman.ChessmanType.Leader;
        leaderData.atlas = "chessman atlas 0";
        leaderData.sprite = "head hero mage";
        // SP and maxSp of 99 keep the 1-SP shuffle affordable in every case.
        leaderData.sp = leaderData.maxSp = 99;
        leaderData.components = new ChessmanComponentData[1];
        leaderData.components[0] = new ChessmanComponentData();
        leaderData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        leaderData.components[0].name = "ActionOnBattlefield";
        leaderData.components[0].param = new Dictionary<string, string>();
        leaderData.components[0].param["name"] = "ImpShuffle";
        leaderData.components[0].param["param"] = "{\"actionSP\": \"1\"}";
        
        return leaderData;
    }

    #endregion
}

/*
 * Tests the PuppetParty component. A hero piece at (0,0) carries a DidEnterBattlefield PuppetParty
 * component with additionPower and additionMaxHp of "1". Each case then plays two more pieces with
 * chosen tag arrays onto (2,2) and (4,4) and compares their power and hp with their originals.
 * Hero pieces with no tags or without tag_puppet must stay unchanged. Hero pieces with tag_puppet
 * anywhere in their tags must exceed their originals. Dungeon pieces with tag_puppet must stay
 * unchanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestPuppetParty : GamePlayTestScript
{
	
	public TestPuppetParty()
	{
	}


	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		
        startTestCaseGroup("Base test");
        yield return StartCoroutine(testNoTags());
        yield return StartCoroutine(testTags());
        yield return StartCoroutine(testEnemiesWithTags());
        endTestCaseGroup();
	}


	private IEnumerator testNoTags()
	{
		// Only points[0] is filled at reset. The other two cells stay empty until pieces are
		// played onto them.
		Vector3[] points = new Vector3[3] { new Vector3(0, 0), new Vector3(2, 2), new Vector3(4, 4) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = puppetPartyData().toJson();
        resetBattlefield(startData);

        // Covers the two non-matching cases: a null tag array and an array holding only another
        // tag.
        string[] tags1 = null;
        string[] tags2 = new string[] { "tag_goblin" };
        
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(defaultData(tags1));
        hand.Add(defaultData(tags2));
        // The unit list goes in the first argument and the leader argument is null. After
        // heroDrawFullHand, hand indices 0 and 1 follow the order of the Add calls.
        resetHeroHand(hand, null);

		yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, points[1]);
        yield return playHandChessmanOn(1, points[2]);

        Chessman cm1 = gm.bf.unitController.getChessman(points[1]);
        Chessman cm2 = gm.bf.unitController.getChessman(points[2]);
        // The three-argument test compares actual with expected. With power 0 and hp 1, any bonus
        // would make these differ.
        test(cm1.power, cm1.originalPower, "Should not apply to chesspieces who don't have tags");
        test(cm1.hp, cm1.originalHp, "Should not apply to chesspieces who don't have tags");
        test(cm2.power, cm2.originalPower, "Should not apply to chesspieces who don't contain the right tag");
        test(cm2.hp, cm2.originalHp, "Should not apply to chesspieces who don't contain the right tag");
    }

	private IEnumerator testTags()
	{
		Vector3[] points = new Vector3[3] { new Vector3(0, 0), new Vector3(2, 2), new Vector3(4, 4) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = puppetPartyData().toJson();
        resetBattlefield(startData);

        string[] tags1 = new string[] { "tag_puppet" };
        // tag_puppet sits second here, so a match must be found anywhere in the array, not just at
        // index 0.
        string[] tags2 = new string[] { "tag_goblin", "tag_puppet" };
        
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(defaultData(tags1));
        hand.Add(defaultData(tags2));
        resetHeroHand(hand, null);

		yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, points[1]);
        yield return playHandChessmanOn(1, points[2]);
        
        Chessman cm1 = gm.bf.unitController.getChessman(points[1]);
        Chessman cm2 = gm.bf.unitController.getChessman(points[2]);
        // Only "greater than" is checked, so a bonus of any size passes. The exact +1 from the
        // params is not verified.
        test(cm1.power > cm1.originalPower, true, "Should apply to chesspieces who have the right tag");
        test(cm1.hp > cm1.originalHp, true, "Should apply to chesspieces who have the right tag");
        test(cm2.power > cm2.originalPower, true, "Should apply to chesspieces who have the right tag");
        test(cm2.hp > cm2.originalHp, true, "Should apply to chesspieces who have the right tag");
    }

	private IEnumerator testEnemiesWithTags()
	{
		Vector3[] points = new Vector3[3] { new Vector3(0, 0), new Vector3(2, 2), new Vector3(4, 4) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = puppetPartyData().toJson();
        resetBattlefield(startData);

        string[] tags1 = new string[] { "tag_puppet" };
        string[] tags2 = new string[] { "tag_goblin", "tag_puppet" };
        
        List<ChessmanData> follower = new List<ChessmanData>();
        follower.Add(defaultData(tags1));
        follower.Add(defaultData(tags2));
        // The same tagged pieces go into the dungeon's list. The turn passes to heroIdle before
        // the dungeon plays them.
        resetDungeonHand(follower, null);
        
        yield return pass("heroIdle");
        yield return playDungeonHandOn(0, points[1]);
        yield return playDungeonHandOn(1, points[2]);

        Chessman cm1 = gm.bf.unitController.getChessman(points[1]);
        Chessman cm2 = gm.bf.unitController.getChessman(points[2]);
        test(cm1.power, cm1.originalPower, "Should not apply to enemies");
        test(cm1.hp, cm1.originalHp, "Should not apply to enemies");
        test(cm2.power, cm2.originalPower, "Should not apply to enemies");
        test(cm2.hp, cm2.originalHp, "Should not apply to enemies");
    }

    /// <summary>
    /// Baseline piece: power 0, hp and maxHp 1, and only a MoveToBattlefield action. Any change to
    /// power or hp after play must come from another piece.
    /// </summary>
    private ChessmanData defaultData(string[] tags)
    {
        ChessmanData data = new ChessmanData();
        
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";

        data.power = data.originalPower =  0;
        data.hp = data.maxHp = 1;
        data.tag = tags;

        data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";

        return data;
    }

    /// <summary>
    /// Its own tag is left unset.
    /// </summary>
    private ChessmanData puppetPartyData()
    {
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
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "PuppetParty";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["additionPower"] = "1";
        data.components[1].param["additionMaxHp"] = "1";

        return data;
    }
}

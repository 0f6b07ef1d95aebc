/*
 * Checks the DanceFlame effect, which a hero card triggers on entering the battlefield and which
 * is expected to hit some other unit, or the card itself when no valid target is present. Each
 * case resets the battlefield with DungeonChessmanStartData, puts one card from testData into the
 * hero hand, waits for heroIdle, plays the card onto a free cell, then reads units back by
 * position to see who lost hp. The other units are 0-power with max hp 4 and current hp of either
 * 4 or 1, so most scenarios run once with a full-hp unit and once with a 1-hp unit that a hit may
 * remove. Stealth, taunt and mascot conditions are attached through punchingData and
 * mascotChessmanData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 測試「舞動烈焰」
/// 注意 :
/// 1) 在 ChessmanData 中將「power」設為「0」表示該觙色為建築物
/// 2) 在 ChessmanData 中將「hp」及「maxHp」分別設為不同數值表示該角色非全滿血
/// </summary>
public class TestDanceFlame : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        // The cases start only once the game reports heroIdle, so each reset begins from the
        // hero's idle state.
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test dance flame with units on field");
        // Each scenario runs with the other unit at 4/4 hp and again at 1/4 hp; at 1 hp a hit may
        // remove the unit, which the null checks in the cases allow for.
        yield return StartCoroutine(testDanceFlameWithAllEnemies(4));
        yield return StartCoroutine(testDanceFlameWithAllEnemies(1));
        yield return StartCoroutine(testDanceFlameWithAllFriends(4));
        yield return StartCoroutine(testDanceFlameWithAllFriends(1));
        yield return StartCoroutine(testDanceFlameWithMixedUnits(4));
        yield return StartCoroutine(testDanceFlameWithMixedUnits(1));
        endTestCaseGroup();

        startTestCaseGroup("Test dance flame with stealth unit");
        yield return StartCoroutine(testDanceFlameWithStealthUnit(4));
        yield return StartCoroutine(testDanceFlameWithStealthUnit(1));
        endTestCaseGroup();

        startTestCaseGroup("Test dance flame with taunt unit");
        // This scenario takes no hp argument and is started three times in a row with the same
        // layout.
        yield return StartCoroutine(testDanceFlameWithTauntUnit());
        yield return StartCoroutine(testDanceFlameWithTauntUnit());
        yield return StartCoroutine(testDanceFlameWithTauntUnit());
        endTestCaseGroup();

        startTestCaseGroup("Test dance flame with no unit on field");
        // Here the argument is the card's own current hp, since with no other unit the card is
        // expected to hit itself.
        yield return StartCoroutine(testDanceFlameWithNoUnit(4));
        yield return StartCoroutine(testDanceFlameWithNoUnit(1));
        endTestCaseGroup();

        startTestCaseGroup("Test dance flame with Kuih");
        yield return StartCoroutine(testDanceFlameWithKuih(4));
        yield return StartCoroutine(testDanceFlameWithKuih(1));
        endTestCaseGroup();
    }

    /// <summary>
    /// 測試與敵方單位同時在場上時
    /// </summary>
    /// <param name="otherCurrentHp">敵方單位目前 HP</param>
    /// <returns></returns>
    IEnumerator testDanceFlameWithAllEnemies(int otherCurrentHp)
    {
        // The played card has power 0 and enters at (4,4), far from the enemy at (0,0), so any hp
        // loss on the enemy is laid to the DanceFlame entry effect.
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(4, 4) };
        // Only the enemy is placed; points[1] is kept free for the card played from hand.
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(0, otherCurrentHp, 4).toJson();

        resetBattlefield(startData);

        List<ChessmanData> heroHandList = new List<ChessmanData>();
        heroHandList.Add(testData(0, 4, 4));
        resetHeroHand(heroHandList);
        // The hand is reset before this yield, so the card is in slot 0 when the game is back in
        // heroIdle.
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[1]);

        // c1 may be null if a 1-hp enemy was removed by the hit, so the check below counts null as
        // attacked; otherwise its hp must be below maxHp.
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);

        test((c1 == null || c1.hp < c1.maxHp), true, "Should attack the enemy");
        // The card entered at 4/4 from testData, so any hp loss on c2 would mean the effect chose
        // the card itself.
        test(c2.hp, c2.maxHp, "Should not attack self");
    }

    /// <summary>
    /// 測試與己方單位同時在場上時
    /// </summary>
    /// <param name="otherCurrentHp">己方單位目前 HP</param>
    /// <returns></returns>
    IEnumerator testDanceFlameWithAllFriends(int otherCurrentHp)
    {
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(4, 4) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        // Same layout as the enemy case, but the other unit is on the hero side, so the effect is
        // expected to hit an ally when it is the only other unit.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(0, otherCurrentHp, 4).toJson();

        resetBattlefield(startData);

        List<ChessmanData> heroHandList = new List<ChessmanData>();
        heroHandList.Add(testData(0, 4, 4));
        resetHeroHand(heroHandList);
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[1]);

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);

        test((c1 == null || c1.hp < c1.maxHp), true, "Should attack the friend");
        test(c2.hp, c2.maxHp, "Should not attack self");
    }

    /// <summary>
    /// 測試與敵我混合單位同時在場上時
    /// </summary>
    /// <param name="otherCurrentHp">己方及敵方單位目前 HP</param>
    /// <returns></returns>
    IEnumerator testDanceFlameWithMixedUnits(int otherCurrentHp)
    {
        // Five points for four placed units: points[0] to points[3] hold two dungeon and two hero
        // units, and points[4] stays free for the card.
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(1, 1), new Vector3(2, 2), new Vector3(3, 3), new Vector3(4, 4) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[4];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(0, otherCurrentHp, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(0, otherCurrentHp, 4).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData(0, otherCurrentHp, 4).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultData(0, otherCurrentHp, 4).toJson();

        resetBattlefield(startData);

        List<ChessmanData> heroHandList = new List<ChessmanData>();
        heroHandList.Add(testData(0, 4, 4));
        resetHeroHand(heroHandList);
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[4]);

        // The full unit list is fetched and the played card is removed from it, so hpCount sums
        // only the four other units.
        List<Chessman> cList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        Chessman c = gm.bf.unitController.getChessman(points[points.Length - 1]);
        cList.Remove(c);
        float hpCount = 0;
        for (int i = 0; i < cList.Count; i++)
        {
            hpCount += cList[i].hp;
        }

        // With otherCurrentHp 4 the four units start with 4 * 4 = 16 hp in all; any damage, or a
        // unit removed from the list, brings the sum below 16.
        test((int)hpCount < (4 * startData.Length), true, "Should attack one of the units");
        test(c.hp, c.maxHp, "Should not attack self");
    }

    /// <summary>
    /// 測試與敵方隱身單位在場上時
    /// </summary>
    /// <param name="otherCurrentHp">敵方隱身單位目前 HP</param>
    /// <returns></returns>
    IEnumerator testDanceFlameWithStealthUnit(int otherCurrentHp)
    {
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(1, 1), new Vector3(2, 2) };
        // One stealth unit is placed on each side through punchingData, with the card entering at
        // points[2].
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = punchingData(0, otherCurrentHp, 4, false, true).toJson(); // enemy stealth
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = punchingData(0, otherCurrentHp, 4, false, true).toJson(); // ally stealth

        resetBattlefield(startData);

        List<ChessmanData> heroHandList = new List<ChessmanData>();
        heroHandList.Add(testData(0, 4, 4));
        resetHeroHand(heroHandList);
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[2]);

        List<Chessman> cList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        Chessman c = gm.bf.unitController.getChessman(points[points.Length - 1]);
        cList.Remove(c);
        float hpCount = 0;
        // The loop adds up the HP of every unit left in the list.
        for (int i = 0; i < cList.Count; i++)
        {
            hpCount += cList[i].hp;
        }

        // With otherCurrentHp 4 the two stealth units start with 4 * 2 = 8 hp in all, so a sum
        // below 8 means one of them was hit despite stealth.
        test((int)hpCount < (4 * startData.Length), true, "Should attack one of the stealth units");
        test(c.hp, c.maxHp, "Should not attack self");
    }
    
    /// <summary>
    /// 測試與敵方嘲諷單位及隱身單位在場上時
    /// </summary>
    /// <returns></returns>
    IEnumerator testDanceFlameWithTauntUnit()
    {
        // Layout: a taunt unit from punchingData at (0,0), a plain dungeon unit at (0,1) and two
        // hero units at (1,0) and (1,1), all at 4/4 hp, with the card entering at (2,2).
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(0, 1), new Vector3(1, 0), new Vector3(1, 1), new Vector3(2, 2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[4];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = punchingData(0, 4, 4, true, false).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(0, 4, 4).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData(0, 4, 4).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultData(0, 4, 4).toJson();

        resetBattlefield(startData);

        List<ChessmanData> heroHandList = new List<ChessmanData>();
        heroHandList.Add(testData(0, 4, 4));
        resetHeroHand(heroHandList);
        yield return pass("heroIdle");

        // The card is played at the last point, which no start data occupies.
        yield return playHandChessmanOn(0, points[points.Length - 1]);
    }

    /// <summary>
    /// 測試在場上無單位時
    /// </summary>
    /// <param name="selfCurrentHp">自己的目前 HP</param>
    /// <returns></returns>
    IEnumerator testDanceFlameWithNoUnit(int selfCurrentHp)
    {
        Vector3[] points = new Vector3[] { new Vector3(1, 0) };

        // Passing null starts this case with an empty battlefield, so the card is the only unit
        // when it enters.
        resetBattlefield(null);

        List<ChessmanData> heroHandList = new List<ChessmanData>();
        // The card's own hp is the parameter here; at 1 hp a self-hit may remove it, which the
        // null check below accepts.
        heroHandList.Add(testData(0, selfCurrentHp, 4));
        resetHeroHand(heroHandList);
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[0]);

        Chessman c = gm.bf.unitController.getChessman(points[0]);

        test((c == null || c.hp < c.maxHp), true, "Should attack self");
    }

    /// <summary>
    /// 測試與存在清心元素在場上時
    /// </summary>
    /// <param name="selfCurrentHp">自己的目前 HP</param>
    /// <returns></returns>
    IEnumerator testDanceFlameWithKuih(int selfCurrentHp)
    {
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(1, 0) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // The only other unit is a Mascot with 99 hp, so the effect is expected to skip it and
        // fall back to the card itself.
        startData[0].customize = mascotChessmanData().toJson();

        resetBattlefield(startData);

        List<ChessmanData> heroHandList = new List<ChessmanData>();
        heroHandList.Add(testData(0, selfCurrentHp, 4));
        resetHeroHand(heroHandList);
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[1]);

        Chessman c = gm.bf.unitController.getChessman(points[0]);

        // The mascot starts at 99/99, so any hit on it would leave hp below maxHp.
        test(c.hp, c.maxHp, "Should not attack mascot units");

        // c is reused for the second check, read again from points[1] where the card entered.
        c = gm.bf.unitController.getChessman(points[1]);

        test((c == null || c.hp < c.maxHp), true, "Should attack self");
    }

    /// <summary>
    /// 預設卡片
    /// </summary>
    /// <param name="power">攻擊力</param>
    /// <param name="hp">目前 HP</param>
    /// <param name="maxHp">HP 上限</param>
    ChessmanData defaultData(float power, float hp, float maxHp)
    {
        // hp and maxHp are set separately here, so callers can place a unit at 1/4 as well as at
        // 4/4.
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        return data;
    }

    /// <summary>
    /// 測試卡片
    /// </summary>
    /// <param name="power">攻擊力</param>
    /// <param name="hp">目前 HP</param>
    /// <param name="maxHp">HP 上限</param>
    ChessmanData testData(float power, float hp, float maxHp)
    {
        // Shares the base fields of defaultData and adds a second component for the entry effect.
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData(); // 加入進戰場技能「舞動烈焰」
        // Type DidEnterBattlefield ties DanceFlame to the card's entry, which happens inside
        // playHandChessmanOn, so the checks right after that call see its result.
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "DanceFlame";
        return data;
    }

    /// <summary>
    /// 清心元素卡片
    /// </summary>
    ChessmanData mascotChessmanData()
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        // The mascot has no components, only the Mascot condition.
        data.hp = data.maxHp = 99;
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Mascot";
        return data;
    }

    /// <summary>
    /// 含嘲諷或隱身的打擊卡片
    /// </summary>
    /// <param name="withTaunt">是否含嘲諷</param>
    /// <param name="withStealth">是否含隱身</param>
    /// <param name="power">攻擊力</param>
    /// <param name="hp">目前 HP</param>
    /// <param name="maxHp">HP 上限</param>
    ChessmanData punchingData(float power, float hp, float maxHp, bool withTaunt, bool withStealth)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
        // sp and maxSp are both 0 for these units.
        data.sp = data.maxSp = 0;
        // Conditions are collected in a list so that either, both or neither can be added; with
        // both flags true the order is Taunt then Stealth.
        List<ConditionData> conditionDataList = new List<ConditionData>();
        if (withTaunt)
        {
            conditionDataList.Add(new ConditionData());
            conditionDataList[conditionDataList.Count - 1].name = "Taunt";
        }
        if (withStealth)
        {
            conditionDataList.Add(new ConditionData());
            conditionDataList[conditionDataList.Count - 1].name = "Stealth";
        }
        // conditions is assigned only when at least one flag was set, so with both false it keeps
        // the value new ChessmanData gives it.
        if (conditionDataList.Count > 0)
        {
            data.conditions = conditionDataList.ToArray();
        }
        return data;
    }
}

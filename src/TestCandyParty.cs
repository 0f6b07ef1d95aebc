/*
 * Gameplay tests for the CandyParty battle-start component, which adds conditions to chessmen when
 * the battle starts. Each case builds a board from DungeonChessmanStartData whose customize field
 * carries a chessman's ChessmanData as JSON, then resets the battlefield and looks up the placed
 * chessmen by their points. It then passes to "endOfBattleStart" and checks which condition lists
 * each chessman holds. The capabilities string given to CandyParty is a JSON array whose elements
 * are themselves JSON objects stored as strings, each naming one condition and optionally its
 * parameters. Every case ends by waiting for "heroIdle" so the next case starts from the same
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each case rebuilds the whole field with resetBattlefield, so cases share no chessmen; only the
/// game state reached at the end of the previous case carries over.
/// </summary>
public class TestCandyParty : GamePlayTestScript
{
  public TestCandyParty() : base()
  { }

  /// <summary>
  /// Groups run strictly one after another, because each yield return StartCoroutine waits for the
  /// inner case to finish before the next group opens.
  /// </summary>
  public override IEnumerator startTest()
  {
    // Waiting for "heroIdle" first gives every case the same starting state the cases themselves
    // return to at their end.
    yield return waitForState("heroIdle");

    startTestCaseGroup("Test with allies and enemies on field");
    yield return StartCoroutine(testWithAlliesAndEnemiesOnField());
    endTestCaseGroup();

		startTestCaseGroup("Test with mascots");
		yield return StartCoroutine(testWithMascots());
		endTestCaseGroup();

    startTestCaseGroup("Test when dispelled");
    yield return StartCoroutine(testWhenDispelled());
    endTestCaseGroup();

    startTestCaseGroup("Test capabilities data");
    yield return StartCoroutine(testCapabilitiesData1());
    yield return StartCoroutine(testCapabilitiesData2());
    yield return StartCoroutine(testCapabilitiesData3());
    yield return StartCoroutine(testCapabilitiesData4());
    yield return StartCoroutine(testCapabilitiesData5());
    endTestCaseGroup();
  }

  /// <summary>
  /// Three hero-camp chessmen (the CandyParty holder and two plain allies) and two dungeon-camp
  /// chessmen check that only the holder's own camp is affected.
  /// </summary>
  private IEnumerator testWithAlliesAndEnemiesOnField()
  {
    Vector3[] points = new [] 
    { 
        new Vector3(0.0f, 0.0f), // 0
        new Vector3(0.0f, 1.0f), // 1
        new Vector3(3.0f, 3.0f), // 2
        new Vector3(1.0f, 0.0f), // 3
        new Vector3(0.0f, 4.0f)  // 4
    };
    // Once unescaped, the text reads as a JSON array of two strings, {"name" :
    // "DualStrikeOneTurn"} and {"name": "DefenseOneTurn"}, so the component has two capabilities
    // to choose from.
    var capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\", \"{\\\"name\\\": \\\"DefenseOneTurn\\\"}\"]";
    var startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero); // Should receive one of the conditions
    startData[0].customize = candyPartyChessmanData(0, 4, 4, capabilities).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero); // Should receive one of the conditions
    startData[1].customize = defaultData(0, 4, 4).toJson();
    startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero); // Should receive one of the conditions
    startData[2].customize = defaultData(0, 4, 4).toJson();
    startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon); // Shouldn't receive the conditions
    startData[3].customize = defaultData(0, 4, 4).toJson();
    startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon); // Shouldn't receive the conditions
    startData[4].customize = defaultData(0, 4, 4).toJson();
    // Chessmen are fetched only after this reset, since the reset is what places them at the given
    // points.
    resetBattlefield(startData);

    var c0 = gm.bf.unitController.getChessman(points[0]);
    var c1 = gm.bf.unitController.getChessman(points[1]);
    var c2 = gm.bf.unitController.getChessman(points[2]);
    var c3 = gm.bf.unitController.getChessman(points[3]);
    var c4 = gm.bf.unitController.getChessman(points[4]);

    // Conditions are asserted only after passing to "endOfBattleStart", the point at which the
    // BattleStart component's effect is expected to be visible.
    yield return pass("endOfBattleStart");
    
    // && binds tighter than ||, so this reads as (one ICanCombatAgain) or (one ILateModifyDamage);
    // the test accepts either capability and does not depend on which one was picked. The null
    // check comes first so Count is never read from a null list.
    test(c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1 ||
         c0.cm.getConditions<ILateModifyDamage>() != null && c0.cm.getConditions<ILateModifyDamage>().Count == 1, 
        true, "Chessman 0 should be added one of the 2 conditions");
    test(c1.cm.getConditions<ICanCombatAgain>() != null && c1.cm.getConditions<ICanCombatAgain>().Count == 1 ||
         c1.cm.getConditions<ILateModifyDamage>() != null && c1.cm.getConditions<ILateModifyDamage>().Count == 1,
        true, "Chessman 1 should be added one of the 2 conditions");
    test(c2.cm.getConditions<ICanCombatAgain>() != null && c2.cm.getConditions<ICanCombatAgain>().Count == 1 ||
         c2.cm.getConditions<ILateModifyDamage>() != null && c2.cm.getConditions<ILateModifyDamage>().Count == 1,
        true, "Chessman 2 should be added one of the 2 conditions");
    // An absent condition type is expected to come back as null rather than as an empty list, so
    // the enemy check compares both lookups with null.
    test(c3.cm.getConditions<ICanCombatAgain>() == null &&
         c3.cm.getConditions<ILateModifyDamage>() == null,
        true, "Chessman 3 shouldn't be added one of the 2 conditions");
    test(c4.cm.getConditions<ICanCombatAgain>() == null &&
         c4.cm.getConditions<ILateModifyDamage>() == null,
        true, "Chessman 4 shouldn't be added one of the 2 conditions");

    yield return waitForState("heroIdle");
  }

	/// <summary>
	/// A mascot on the hero side stands next to the CandyParty holder to check that it is left out
	/// even though it shares the camp.
	/// </summary>
	private IEnumerator testWithMascots()
	{
		Vector3[] points = new[]
		{
			new Vector3(0.0f, 0.0f), // 0
			new Vector3(2.0f, 2.0f), // 1
        };
		var capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\", \"{\\\"name\\\": \\\"DefenseOneTurn\\\"}\"]";
		var startData = new DungeonChessmanStartData[points.Length];
        // CandyParty chessman, should receive one of the conditions
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = candyPartyChessmanData(0, 4, 4, capabilities).toJson();
        // Mascot, shouldn't receive the conditions
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		// mascotData gives the chessman a "Mascot" condition, which is the only thing telling it
		// apart from a plain ally.
		startData[1].customize = mascotData().toJson();
		resetBattlefield(startData);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);

		yield return pass("endOfBattleStart");

		test(c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1 ||
		     c0.cm.getConditions<ILateModifyDamage>() != null && c0.cm.getConditions<ILateModifyDamage>().Count == 1, 
			true, "Chessman 0 should be added one of the 2 conditions");
		// Both lists must be null, so even one of the two conditions reaching the mascot fails the
		// case.
		test(c1.cm.getConditions<ICanCombatAgain>() == null &&
		     c1.cm.getConditions<ILateModifyDamage>() == null,
			true, "Mascot shouldn't be added one of the 2 conditions");

		yield return waitForState("heroIdle");
	}

  /// <summary>
  /// The CandyParty holder is dispelled before battle start, and afterwards neither it nor the
  /// plain ally may carry a condition. This contrasts with the first case, where plain allies did
  /// receive one.
  /// </summary>
  private IEnumerator testWhenDispelled()
  {
    Vector3[] points = new[]
    {
			new Vector3(0.0f, 0.0f), // 0
			new Vector3(2.0f, 2.0f), // 1
    };
    var capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\", \"{\\\"name\\\": \\\"DefenseOneTurn\\\"}\"]";
    var startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData[0].customize = candyPartyChessmanData(0, 4, 4, capabilities).toJson();
    startData[1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero); // Shouldn't receive the conditions
    startData[1].customize = defaultData(0, 4, 4).toJson();
    resetBattlefield(startData);
    // The hero hand is replaced by a single leader whose action is the dispel, so index 0 in
    // useLeaderSkillOn refers to it.
    List<ChessmanData> list = new List<ChessmanData>();
    list.Add(dispelLeaderData());
    resetHeroHand(null, list);

    var c0 = gm.bf.unitController.getChessman(points[0]);
    var c1 = gm.bf.unitController.getChessman(points[1]);

    // The skill is used on the CandyParty holder's point before "endOfBattleStart", so the
    // component is already dispelled when battle start would apply it.
    yield return useLeaderSkillOn(0, points[0], 0);
    yield return pass("endOfBattleStart");

    test(c0.cm.getConditions<ICanCombatAgain>() == null &&
         c0.cm.getConditions<ILateModifyDamage>() == null,
      true, "Chessman 0 shouldn't be added one of the 2 conditions");
    // Chessman 1 never had the component; checking it shows the holder's dispelled component gives
    // nothing to allies either.
    test(c1.cm.getConditions<ICanCombatAgain>() == null &&
         c1.cm.getConditions<ILateModifyDamage>() == null,
      true, "Chessman 1 shouldn't be added one of the 2 conditions");

    yield return waitForState("heroIdle");
  }

  /// <summary>
  /// With a single capability there is no choice to make, so the case asserts that exactly one
  /// ICanCombatAgain is present and that its runtime type is DualStrikeOneTurn.
  /// </summary>
  private IEnumerator testCapabilitiesData1()
  {
    Vector3[] points = new [] 
    { 
      new Vector3(2.0f, 2.0f), // 0
    };
    var capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\"]";
    var startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero); // Should receive one of the conditions
    startData[0].customize = candyPartyChessmanData (0, 4, 4, capabilities).toJson();
    resetBattlefield (startData);

    var c0 = gm.bf.unitController.getChessman(points[0]);

    yield return pass("endOfBattleStart");

    test(c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1, 
      true, "Chessman 0 should be added the condition");
    test(c0.cm.getConditions<ICanCombatAgain>()[0].GetType(), typeof(DualStrikeOneTurn), "Chessman 0 is added DualStrikeOneTurn");

    yield return waitForState("heroIdle");
  }

  /// <summary>
  /// The two capabilities land in different interfaces (ICanCombatAgain and IModifyPower), so
  /// whichever list holds the condition decides which concrete type to check.
  /// </summary>
  private IEnumerator testCapabilitiesData2()
  {
    Vector3[] points = new [] 
    { 
      new Vector3(2.0f, 2.0f), // 0
    };
    var capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\", \"{\\\"name\\\": \\\"PowerUpOneTurn\\\"}\"]";
    var startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero); // Should receive one of the conditions
    startData[0].customize = candyPartyChessmanData (0, 4, 4, capabilities).toJson();
    resetBattlefield (startData);

    var c0 = gm.bf.unitController.getChessman(points[0]);

    yield return pass("endOfBattleStart");

    test(c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1 ||
         c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1, 
      true, "Chessman 0 should be added one of the 2 conditions");
    // Only the branch matching the list that was filled runs; if the disjunction above failed,
    // neither branch asserts anything further.
    if (c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1)
    {
      test(c0.cm.getConditions<ICanCombatAgain>()[0].GetType(), typeof(DualStrikeOneTurn), "Chessman 0 is added DualStrikeOneTurn");
    }
    else if (c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1)
    {
      test(c0.cm.getConditions<IModifyPower>()[0].GetType(), typeof(PowerUpOneTurn), "Chessman 0 is added PowerUpOneTurn");
    }

    yield return waitForState("heroIdle");
  }

  /// <summary>
  /// Parameters pass through the capability JSON: additionPower 5 should raise power from the start
  /// value 0 to 5 once the condition is applied.
  /// </summary>
  private IEnumerator testCapabilitiesData3()
  {
    Vector3[] points = new [] 
    { 
      new Vector3(2.0f, 2.0f), // 0
    };
    var additionPower = 5.0f;
    // The float is concatenated into the text, so 5.0f is written as "5" and the parameter arrives
    // as a quoted string, the same form as the other param values in this file.
    var capabilities = "[\"{\\\"name\\\": \\\"PowerUpOneTurn\\\", \\\"param\\\": {\\\"additionPower\\\": \\\"" + additionPower + "\\\"}}\"]";
    var startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero); // Should receive one of the conditions
    startData[0].customize = candyPartyChessmanData (0, 4, 4, capabilities).toJson();
    resetBattlefield (startData);

    var c0 = gm.bf.unitController.getChessman(points[0]);
    // Power is read before the pass so the comparison measures only the change made at battle
    // start.
    var oldPower = c0.power;

    yield return pass("endOfBattleStart");

    test(c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1,
      true, "Chessman 0 should be added the condition");
    test(c0.cm.getConditions<IModifyPower>()[0].GetType(), typeof(PowerUpOneTurn), "Chessman 0 is added PowerUpOneTurn");
    // The start data sets power 0, so with additionPower 5 the expected value is 0 + 5 = 5.
    test(c0.power, oldPower + additionPower, "Chessman 0's power should be increased");

    yield return waitForState("heroIdle");
  }

  private IEnumerator testCapabilitiesData4()
  {
    Vector3[] points = new [] 
    { 
      new Vector3(2.0f, 2.0f), // 0
    };
    // Both capabilities carry parameters, so the case checks that each one's parameter is applied,
    // whichever is chosen.
    var additionPower = 5.0f;
    var additionMaxHp = 5.0f;
    var capabilities = "[\"{\\\"name\\\": \\\"PowerUpOneTurn\\\", \\\"param\\\": {\\\"additionPower\\\": \\\"" + additionPower 
      + "\\\"}}\", \"{\\\"name\\\": \\\"HpUpOneTurn\\\", \\\"param\\\": {\\\"additionMaxHp\\\": \\\"" + additionMaxHp + "\\\"}}\"]";
    var startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero); // Should receive one of the conditions
    startData[0].customize = candyPartyChessmanData (0, 4, 4, capabilities).toJson();
    resetBattlefield (startData);

    var c0 = gm.bf.unitController.getChessman(points[0]);
    var oldPower = c0.power;
    // Max HP and current HP are both captured, because the HpUpOneTurn branch expects both to rise
    // by additionMaxHp.
    var oldMaxHp = c0.maxHp;
    var oldHp = c0.hp;

    yield return pass("endOfBattleStart");

    test(c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1 ||
         c0.cm.getConditions<IModifyMaxHp>() != null && c0.cm.getConditions<IModifyMaxHp>().Count == 1, 
      true, "Chessman 0 should be added one of the 2 conditions");
    if (c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1)
    {
      test(c0.cm.getConditions<IModifyPower>()[0].GetType(), typeof(PowerUpOneTurn), "Chessman 0 is added PowerUpOneTurn");
      test(c0.power, oldPower + additionPower, "Chessman 0's power should be increased");
    }
    else if (c0.cm.getConditions<IModifyMaxHp>() != null && c0.cm.getConditions<IModifyMaxHp>().Count == 1)
    {
      test(c0.cm.getConditions<IModifyMaxHp>()[0].GetType(), typeof(HpUpOneTurn), "Chessman 0 is added HpUpOneTurn");
      test(c0.maxHp, oldMaxHp + additionMaxHp, "Chessman 0's max HP should be increased");
      // From the start data (hp 4, maxHp 4) and additionMaxHp 5, both values are expected to
      // become 9, so the current HP rises along with the maximum.
      test(c0.hp, oldHp + additionMaxHp, "Chessman 0's HP should be increased");
    }

    yield return waitForState("heroIdle");
  }

  private IEnumerator testCapabilitiesData5()
  {
    Vector3[] points = new [] 
    { 
      new Vector3(2.0f, 2.0f), // 0
    };
    var additionPower = 5.0f;
    // One capability without parameters and one with them are mixed in the same array, checking
    // that the optional "param" object can be left out of some entries.
    var capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\", \"{\\\"name\\\": \\\"PowerUpOneTurn\\\", \\\"param\\\": {\\\"additionPower\\\": \\\"" + additionPower + "\\\"}}\"]";
    var startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero); // Should receive one of the conditions
    startData[0].customize = candyPartyChessmanData (0, 4, 4, capabilities).toJson();
    resetBattlefield (startData);

    var c0 = gm.bf.unitController.getChessman(points[0]);
    var oldPower = c0.power;

    yield return pass("endOfBattleStart");

    test(c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1 ||
         c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1, 
      true, "Chessman 0 should be added one of the 2 conditions");
    if (c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1)
    {
      test(c0.cm.getConditions<ICanCombatAgain>()[0].GetType(), typeof(DualStrikeOneTurn), "Chessman 0 is added DualStrikeOneTurn");
    }
    else if (c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1)
    {
      test(c0.cm.getConditions<IModifyPower>()[0].GetType(), typeof(PowerUpOneTurn), "Chessman 0 is added PowerUpOneTurn");
      // The power check runs only in the PowerUpOneTurn branch, because a DualStrikeOneTurn pick
      // makes no claim about power.
      test(c0.power, oldPower + additionPower, "Chessman 0's power should be increased");
    }

    yield return waitForState("heroIdle");
  }

  /// <summary>
  /// Builds a plain unit with no components or conditions; power also sets originalPower so the two
  /// start out equal.
  /// </summary>
  private ChessmanData defaultData(float power, float hp, float maxHp)
  {
    var data = new ChessmanData();
    data.id = "0";
    data.type = Chessman.ChessmanType.Unit;
    data.atlas = "chessman atlas 0";
    data.sprite = "chessman 0";
    data.power = data.originalPower = power;
    data.hp = hp;
    data.maxHp = maxHp;

    return data;
  }

  /// <summary>
  /// Same unit as defaultData plus one BattleStart component named "CandyParty"; its "capabilities"
  /// parameter receives the capability array text unchanged.
  /// </summary>
  private ChessmanData candyPartyChessmanData(float power, float hp, float maxHp, string capabilityData)
  {
    var data = new ChessmanData();
    data.id = "0";
    data.type = Chessman.ChessmanType.Unit;
    data.atlas = "chessman atlas 0";
    data.sprite = "chessman 0";
    data.power = data.originalPower = power;
    data.hp = hp;
    data.maxHp = maxHp;
    // The array has exactly one slot, so the CandyParty component is the chessman's only
    // component.
    data.components = new ChessmanComponentData[1];
    data.components[0] = new ChessmanComponentData();
    data.components[0].type = ChessmanComponent.Type.BattleStart;
    data.components[0].name = "CandyParty";
    data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
    data.components[0].param["capabilities"] = capabilityData;

    return data;
  }

	/// <summary>
	/// A plain unit with power 0 and 99 HP whose only distinguishing feature is the "Mascot"
	/// condition set on it from the start.
	/// </summary>
	private ChessmanData mascotData()
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0.0f;
		data.hp = 99.0f;
		data.maxHp = 99.0f;
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Mascot";

		return data;
	}

  /// <summary>
  /// Builds a leader with 99 SP whose single ChessmanAction component, "ActionOnPoint", carries out
  /// "ImpDispel" on a chosen point.
  /// </summary>
  private ChessmanData dispelLeaderData()
  {
    var data = new ChessmanData();
    data.type = Chessman.ChessmanType.Leader;
    data.atlas = "chessman atlas 0";
    data.sprite = "head hero mage";
    data.type = Chessman.ChessmanType.Leader;
    data.sp = data.maxSp = 99;
    data.components = new ChessmanComponentData[1];
    data.components[0] = new ChessmanComponentData();
    data.components[0].type = ChessmanComponent.Type.ChessmanAction;
    data.components[0].name = "ActionOnPoint";
    data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
    data.components[0].param["name"] = "ImpDispel";
    // The nested JSON sets actionSP to "1"; the leader's 99 SP covers that cost.
    data.components[0].param["param"] = "{\"actionSP\": \"1\"}";

    return data;
  }
}

/*
 * Runs gameplay test scripts by class name, one at a time, on the same GameObject. Start takes the
 * shared GamePlayManager and applies the phase-animation and speed settings. It then runs either
 * currentTestName alone or each name in testNameList in order. For each name, test swaps in a
 * fresh GamePlayTestScript component, drives its setup, startTest and leaveTest calls, and stores
 * its error count in errorNumber. Start reads that count to log the result and, in All mode, to
 * stop at the first failing test.
 */
using UnityEngine;
using System.Collections;

public class TestingChain : DCBase {
	public GamePlayManager gm;
	
	/// <summary>
	/// In Single mode this names the test to run. In All mode it is overwritten with each list
	/// entry as the loop advances.
	/// </summary>
	public string currentTestName;
	/// <summary>
	/// Set to 0 at the start of each test and filled from the script's error count when it
	/// finishes.
	/// </summary>
	private int errorNumber;
	
	public enum TestMode {
		Single,
		All
	}
	public TestMode testMode = TestMode.All;
	/// <summary>
	/// Applied to Time.timeScale once resources are ready; the default of 4 runs the game four
	/// times faster than normal.
	/// </summary>
	public float speed = 4f;
	public bool ignorePhaseAnimation = true;
	public bool autoStop = true;
	
	/// <summary>
	/// Run order for All mode. Each entry is resolved through System.Type.GetType, so it has to
	/// match a class name exactly.
	/// </summary>
	public string[] testNameList = new string[]{
		"TestContend",
		"TestAccumulate",
		"TestPioneer",
		"TestAbsoluteProtection",
		"TestAcutePoison",
		"TestAcutePoisonedWeapon",
		"TestAlert",
		"TestAssault",
		"TestAbsorb",
		"TestBackfire",
		"TestBless",
		"TestCandyParty",
		"TestChaos",
		"TestChargingStrike",
		"TestChronicPoison",
		"TestCleanUp",
		"TestConsecration",
		"TestCounterAttack",
		"TestDanceFlame",
		"TestBuildCastles",
		"TestNetherSwap",
		"TestDefense",
		"TestDodging",
		"TestDiffusion",
		"TestDualStrike",
		"TestElite",
		"TestEnergyWeapon",
		"TestEnrage",
		"TestExtraHp",
		"TestExtraPower",
		"TestPartner",
		"TestCover",
		"TestPowerReduction",
		"TestFirstLastAttack",
		"TestFrostNova",
		"TestFuneralBless",
		"TestJustice",
		"TestAlter",
		"TestUnitTransform",
		"TestManaAddiction",
		"TestMassacreAddiction",
		"TestHeal",
		"TestHealingTent",
		"TestHealingWind",
		"TestHpEnhancer",
		"TestHunt",
		"TestImmuneLeaderSkill",
		"TestIntermittent",
		"TestIntimidate",
		"TestLoseMorale",
		"TestMagicHeal",
		"TestMascot",
		"TestMeekBless",
		"TestPuppetParty",
		"TestGoblinSavior",
		"TestNoMorale",
		"TestPenetration",
		"TestPincerAttack",
		"TestPlunder",
		"TestProtectingMagic",
		"TestPoisonedWeapon",
		"TestPowerAura",
		"TestFearAura",
		"TestCurseAura",
		"TestPowerEnhancer",
		"TestRemoteAttack",
		"TestResonance",
		"TestScienceInvention",
		"TestSearch",
		"TestFlameHell",
		"TestSerene",
		"TestShackle",
		"TestSneakAttack",
		"TestShooter",
		"TestCriticalStrike",
		"TestSickGame",
		"TestSlam",
		"TestSPSupply",
		"TestStunned",
		"TestSummonRetinue",
		"TestTauntStealth",
		"TestTrample",
		"TestCharm",
		"TestSuperCharm",
		"TestSleepingEarth",
		"TestProductionLine",
		"TestBloodToSoul",
		"TestInsane",
		"TestFuneralSongs",
		"TestChemistryResearch",
		"TestDetonation",
		"TestDescendant",
		"TestMiasma",
		"TestHeritage",
		"TestMagicMissile",
		"TestKeelungLovePower",
		"TestKeelungFirestorm",
		"TestKeelungHeal",
		"TestKeelungLove",
		"TestWildRoar",
		"TestWounded",
		"TestAmazingStrike",
		"TestArcaneStorm",
		"TestCastDefense",
		"TestDispel",
		"TestEncourage",
		"TestFairyBless",
		"TestHolyBeam",
		"TestMianasHug",
		"TestPowerUp",
		"TestRushToBattlefield",
		"TestTurnedStrike",
		"TestChainLightning",
		"TestThunderstorm",
		"TestShuffle",
		"TestDualSummon",
		"TestPointMakeLine"
	};
	
	/// <summary>
	/// Unity runs this Start as a coroutine, so the speed setup finishes before any test begins.
	/// </summary>
	IEnumerator Start () {
		gm = GamePlayManager.instance;
		gm.uiController.ignorePhaseAnimation = ignorePhaseAnimation;
		yield return StartCoroutine(setTestSpeed());
		
		if (testMode == TestMode.Single) {
			yield return StartCoroutine(test(currentTestName));
			Debug.Log(string.Format("{0} : {1} error(s)", currentTestName, errorNumber));
		}
		else {
			if (testNameList != null && testNameList.Length > 0) {
				for (int i = 0; i < testNameList.Length; i++) {
					currentTestName = testNameList[i];
					if (string.IsNullOrEmpty(currentTestName)) continue;
					
					Debug.LogWarning("** " + currentTestName + " **");
					yield return StartCoroutine(test(currentTestName));
					if (errorNumber == 0) Debug.Log(string.Format("{0} PASS", currentTestName));
					else {
						Debug.LogError(string.Format("{0} : {1} error(s)", currentTestName, errorNumber));
						// The chain stops at the first test that reports errors, and the names
						// after it are not run.
						break;
					}
				}
			}
			else Debug.LogError("[TestingChain] Test name list is empty");
		}
		
		// This wait uses scaled time, so at the default speed of 4 it lasts about a quarter of a
		// real second.
		yield return new WaitForSeconds(1f);
	}
	
	/// <summary>
	/// Waits until the resource pool reports ready, then one more frame, before changing the time
	/// scale.
	/// </summary>
	private IEnumerator setTestSpeed () {
		while (!gm.resourcePool.isReady) yield return null;
		yield return null;
		Time.timeScale = speed;
	}
	
	private IEnumerator test (string testName) {
		errorNumber = 0;
		
		if (string.IsNullOrEmpty(testName)) {
			Debug.LogError("[TestingChain] Test name cannot be empty");
			yield break;
		}
		
		GamePlayTestScript previousScript = gameObject.GetComponent<GamePlayTestScript>();
		// Unity removes the component at the end of the frame, so the following yield lets it go
		// before the next script is added.
		Destroy(previousScript);
		yield return null;
			
		GamePlayTestScript testScript = null;
		try {
			// If resolving or adding the type throws, the exception is logged and the coroutine
			// ends with errorNumber still at the 0 set above.
			testScript = gameObject.AddComponent(System.Type.GetType(testName)) as GamePlayTestScript;
		}
		catch (System.Exception e) {
			Debug.LogWarning(e.Message);
			Debug.LogError("[TestingChain] Incorrect test name : " + testName);
			yield break;
		}
		
		// The new script receives the shared manager before resetAll and beforeTest run. leaveTest
		// runs only after the startTest coroutine has completed.
		testScript.gm = gm;
		testScript.resetAll();
		testScript.beforeTest();
		
		yield return StartCoroutine(testScript.startTest());
		testScript.leaveTest();
		
		errorNumber = testScript.getErrorNumber();
	}
}

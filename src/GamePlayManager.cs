/*
 * Runs one match scene. Start restores the saved game speed and loads the dungeon data, going back
 * to the lobby if there is none. It then binds the detail notification, sets the UI idle and puts
 * the main state machine into "init". Three FSMProxy machines share this object: _fsm for match
 * phases, _turnFsm for the current turn and _uiFsm for whether input is idle or busy. endTurn
 * walks the gameFlow cycle and checks camp HP so that a defeated side ends the match. Battlefield
 * progress is stored under one persistent key, and its status is rewritten during play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DragonCrystalLib;
using JsonFx.Json;
using Nomads;

public class GamePlayManager : DCBase
{
	/// <summary>
	/// Cached scene instance, filled lazily by the instance getter and cleared in OnDestroy when it
	/// points at this object.
	/// </summary>
	private static GamePlayManager mInstance;
	public AudioSource bgm;
	public AudioClip audioClipConfirm;
	public AudioClip audioClipReconfirm;
	public AudioClip audioClipCancel;
	public AudioClip audioClipAlert;
	public AudioClip audioChestOpen;
	public AudioClip audioVictory;
	public AudioClip audioFailure;
	public DungeonDataPostman dungeonDataPostman;
	public GamePlayUIController uiController;
	public StepController stepController;
	public GamePlayPrefabCenter prefabCenter;
	public DCResourcePool resourcePool;
	public Battlefield bf;
	public GamePlayEventCenter eventCenter;
	public DeadFlow deadFlow;
	public SummonFlow summonFlow;
	public UILabel turnNumberText;
	public UISprite playerName;
	public UISprite playerNameGlow;
	public UISprite dungeonName;
	public UISprite dungeonNameGlow;

	public DCPlayer hero;
	public DCPlayer dungeon;
	public GameObject heroStack;
	public GameObject heroGraveyardStack;
	public GameObject outside;
	public GameObject dungeonStack;
	public GameObject dungeonGraveyardStack;

	public enum Turn
	{
		Hero,
		Dungeon,
		Battle,
	}
	/// <summary>
	/// Turn order that endTurn cycles through by index modulo its length; reaching index 0 again
	/// starts a new round number.
	/// </summary>
	public Turn[] gameFlow = new Turn[]
	{ 
		Turn.Hero,
		Turn.Dungeon,
		Turn.Battle
	};


	private DungeonData _dungeonData;
	private FSMProxy<GamePlayManager> _fsm;
	private FSMProxy<GamePlayManager> _uiFsm;
	private FSMProxy<GamePlayManager> _turnFsm;
	private int _holdUINum;

	/// <summary>
	/// Stays at -1 until the first endTurn call, which sets it to 0 because the turn number is
	/// still 0.
	/// </summary>
	private int _currentFlowIndex = -1;
	private int _currentTurnNumber;

	/// <summary>
	/// Names must match the _fsm states registered in OnEnable, since endTurn looks them up here.
	/// </summary>
	Dictionary<Turn, string> _turnNameMapping = new Dictionary<Turn, string> {
		{ Turn.Hero, "heroStart" },
		{ Turn.Dungeon, "dungeonStart" },
		{ Turn.Battle, "battleStart" }};

	/// <summary>
	/// Names must match the _turnFsm states registered in OnEnable.
	/// </summary>
	Dictionary<Turn, string> _turnStateMapping = new Dictionary<Turn, string> {
		{ Turn.Hero, "heroTurn" },
		{ Turn.Dungeon, "dungeonTurn" },
		{ Turn.Battle, "battleTurn" }};


	/// <summary>
	/// Returns null if no GamePlayManager exists in the loaded scene.
	/// </summary>
	public static GamePlayManager instance {
		get {
			if (mInstance == null) {
				mInstance = FindObjectOfType (typeof(GamePlayManager)) as GamePlayManager;
			}
			return mInstance;
		}
	}

	void OnDestroy ()
	{
		// setGameSpeed changes the global Time.timeScale, which would otherwise carry over into
		// the next scene.
		Time.timeScale = 1;
		if (mInstance == this) { 
			mInstance = null;
		}
		_fsm = null;
		_uiFsm = null;
		_turnFsm = null;
		NotificationCenter.DefaultCenter ().offNotifications ();
	}


	public void playConfirmSound() {
		NGUITools.PlaySound (audioClipConfirm);
	}
	public void playReConfirmSound() {
		NGUITools.PlaySound (audioClipReconfirm);
	}
	public void playCancelSound() {
		NGUITools.PlaySound (audioClipCancel);
	}
	public void playAlertSound() {
		NGUITools.PlaySound (audioClipAlert);
	}

	public DungeonData dungeonData {
		get {
			return _dungeonData;
		}
	}

	public FSMProxy<GamePlayManager> fsm {
		get {
			return _fsm;
		}
	}
	public FSMProxy<GamePlayManager> turnFsm {
		get {
			return _turnFsm;
		}
	}

	public int currentTurnNumber {
		get {
			return _currentTurnNumber;
		}
		// Besides storing the value, shows the dungeon leader's morale countdown instead of the
		// turn number when that skill exists, then plays a scale tween on the label; with no such
		// skill, assigning 3 shows "3".
		set {
			_currentTurnNumber = value;
			MoraleCountDown countDownSkill = getCountDownSkill ();
			if (countDownSkill == null) {
				turnNumberText.text = _currentTurnNumber.ToString ();
			} else {
				turnNumberText.text = countDownSkill.getCountDown ().ToString();
			}
			TweenScale ts = DCTweenScale.Begin (turnNumberText.gameObject, 0.5f, Vector3.one * 2);
			ts.animationCurve = uiController.buttonScaleCurve;
		}
	}

	/// <summary>
	/// Looks only at the first dungeon leader and returns its first IStageStart component that is a
	/// MoraleCountDown; returns null if there is no leader or no such component.
	/// </summary>
	MoraleCountDown getCountDownSkill() {
		if (dungeon.leader != null && dungeon.leader.Count > 0) {
			Chessman leader = dungeon.leader [0];
			List<IStageStart> components = leader.getComponents<IStageStart> ();
			if (components != null) {
				MoraleCountDown countDown = null;
				for (int i = 0; i < components.Count; i++) {
					countDown = components [i] as MoraleCountDown;
					if (countDown != null) {
						return countDown;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Any camp other than Hero resolves to the dungeon player.
	/// </summary>
	public DCPlayer getPlayer(DCPlayer.Camp camp) {
		if (camp == DCPlayer.Camp.Hero) {
			return hero;
		} else {
			return dungeon;
		}
	}

	/// <summary>
	/// Reference-counted, so only the first hold switches to "busy" and only the release that
	/// brings the count back to zero switches to "idle"; hold, hold, release leaves the count at 1
	/// and the UI busy, so calls must be paired.
	/// </summary>
	public void holdUI() {
		if (_holdUINum == 0) {
			_uiFsm.changeState ("busy");	
		} 
		_holdUINum++;
	}

	public void releaseUI() {
		_holdUINum--;
		if (_holdUINum == 0) {
			_uiFsm.changeState ("idle");
		}
	}

	public void endTurn() {
		// The first call starts round 1 with the hero turn and skips the HP check.
		if (_currentTurnNumber == 0) {
			_currentFlowIndex = 0;
			currentTurnNumber = 1;
			_turnFsm.changeState (_turnStateMapping [gameFlow [_currentFlowIndex]]);
			_fsm.changeState (_turnNameMapping [gameFlow [_currentFlowIndex]]);
		} else {
			// After the Battle turn at index 2, (2 + 1) % 3 wraps to the Hero turn at index 0,
			// which also raises the turn number.
			_currentFlowIndex = (_currentFlowIndex + 1) % gameFlow.Length;
			Turn nextTurn = gameFlow [_currentFlowIndex];
			// The old turn state is left before the HP check, so a finished match leaves _turnFsm
			// with no state and no new turn is entered.
			_turnFsm.changeStateToNil ();
			if (checkCampHp ()) {
				if (_currentFlowIndex == 0) {
					currentTurnNumber++;
				}
				string turnState = _turnStateMapping [nextTurn];
				string turnName = _turnNameMapping [nextTurn];
				_turnFsm.changeState (turnState);
				_fsm.changeState (turnName);
			}
		}
	}

	/// <summary>
	/// Hero HP is checked first, so if both camps are at or below zero the hero loses; a false
	/// return means _fsm has already moved to an end state.
	/// </summary>
	public bool checkCampHp() {
		if (hero.campHp <= 0) {
			_turnFsm.changeStateToNil ();
			_fsm.changeState ("heroLose"); 
			return false;
		} else if (dungeon.campHp <= 0) {
			_turnFsm.changeStateToNil ();
			_fsm.changeState ("heroWin");
			return false;
		}
		return true;
	}

	public BattlefieldData getBattlefieldData() {
		// Returns null when nothing has been saved under this key; otherwise attaches the current
		// dungeon data to the loaded record.
		BattlefieldData battlefieldData = DCIo.instance.readPersistentData<BattlefieldData> ("d_2");
		if (battlefieldData != null) {
			battlefieldData.dungeonData = dungeonData;
		}
		return battlefieldData;
	}

	public void saveBattlefieldData() {
		saveBattlefieldData (getBattlefieldData ());
	}

	public void saveBattlefieldData(BattlefieldData battlefieldData) {
		if (battlefieldData != null) {
			// Every save through this method marks the battle as ongoing, whatever status the
			// record held; a null record is ignored.
			battlefieldData.status = BattlefieldData.BattleStatus.Ongoing;
			DCIo.instance.writePersistentData<BattlefieldData> ("d_2", battlefieldData);
		}
	}

	public void updateBattlefieldStatus(BattlefieldData.BattleStatus status) {
		// Rereads the stored record and writes it back with only the status changed; does nothing
		// if no record exists.
		BattlefieldData battlefieldData = getBattlefieldData ();
		if (battlefieldData != null) {
			battlefieldData.status = status;
			DCIo.instance.writePersistentData<BattlefieldData> ("d_2", battlefieldData);
		}
	}


	public void handleError(ServerConnection.ErrorCode errorCode, string code, string errorMessage, EventDelegate.Callback onRetry = null, EventDelegate.Callback onCancel = null) {
		uiController.dialogController.showErrorMessage (errorCode, code, errorMessage, onRetry, onCancel);
	}

	/// <summary>
	/// Runs before Start, so the machines exist when Start changes their states; re-enabling the
	/// object builds new machines and drops the current states.
	/// </summary>
	void OnEnable ()
	{
		_fsm = new FSMProxy<GamePlayManager> (this);
		_fsm.addState ("init", new GPInitState ());
		_fsm.addState ("initMarch", new GPInitMarchState ());
		_fsm.addState ("heroStart", new GPHeroStartState ());
		_fsm.addState ("heroIdle", new GPHeroIdleState ());
		_fsm.addState ("dungeonStart", new GPDungeonStartState ());
		_fsm.addState ("battleStart", new GPBattleStartState ());
		_fsm.addState ("heroWin", new GPHeroWinState ());
		_fsm.addState ("heroLose", new GPHeroLoseState ());

		_uiFsm = new FSMProxy<GamePlayManager> (this);
		_uiFsm.addState ("idle", new GPUIEnableState ());
		_uiFsm.addState ("busy", new GPUIDisableState ());

		_turnFsm = new FSMProxy<GamePlayManager> (this);
		_turnFsm.addState ("heroTurn", new GPTurnHero ());
		_turnFsm.addState ("dungeonTurn", new GPTurnDungeon ());
		_turnFsm.addState ("battleTurn", new GPTurnBattle ());
	}

	void eventBinding(){
		NotificationCenter.DefaultCenter ().onNotification (@"show detail info", null, onNotifyShowDetail);
	}

	bool onNotifyShowDetail(string n, object sender, Dictionary<string, object> info){
		// Expects the notification info to carry the chessman under the "chessmanData" key.
		ChessmanData chessmanData = info ["chessmanData"] as ChessmanData;
		uiController.detailPanel.showDetail (chessmanData);
		return true;
	}


	IEnumerator Start ()
	{
		// Speed is restored before the first yield, so the asset unload and everything after it
		// already run at the saved time scale.
		loadGameSpeed ();
		yield return Resources.UnloadUnusedAssets ();

		_dungeonData = dungeonDataPostman.getDungeonData ();

		// Without dungeon data the scene goes back to the lobby, and neither the UI nor the match
		// state machine is started.
		if (_dungeonData == null) {
			Debug.LogError ("[GamePlayManager][Start] Get dungeon data failed");
			Application.LoadLevel ("lobby");
			yield break;
		}

		eventBinding ();
		uiController.initActionButton ();

		_uiFsm.changeState ("idle");
		_fsm.changeState ("init");
	}

	void Update ()
	{
		_fsm.update ();
		_turnFsm.update ();
	}

	/// <summary>
	/// A value of 1 gives double speed and any other value gives 1.7; the raw value is saved so
	/// loadGameSpeed can restore it.
	/// </summary>
	public void setGameSpeed(int speedUp){
		float scale = 1.7f;

		if (speedUp == 1){
			scale = 2;
		}
		PlayerPrefs.SetInt ("game speed", speedUp);
		Time.timeScale = scale;
	}

	public void loadGameSpeed(){
		int speedUp = PlayerPrefs.GetInt ("game speed", 0);
		setGameSpeed(speedUp);
	}

	public void playMusic(){
		string bgmName = null;
		string backupBGMName = null;

		// The fallback track comes from the mission type and is chosen only when saved battlefield
		// data exists.
		BattlefieldData battlefieldData = getBattlefieldData ();
		if (battlefieldData != null) {
			if( battlefieldData.missionType == MissionPostman.MissionType.puzzle ){
				backupBGMName = "puzzle";
			}
			else{
				backupBGMName = "battle 2";
			}
		}

		bgmName = _dungeonData.bgmName;
		// The dungeon's own track takes priority; with no track name, or no clip under
		// Resources/Audio, the method returns without changing the music.
		if (string.IsNullOrEmpty (bgmName)) {
			if (string.IsNullOrEmpty (backupBGMName)) {
				return;
			} else {
				bgmName = backupBGMName;
			}
		} 

		AudioClip clip = Resources.Load ("Audio/" + bgmName) as AudioClip;
		if (clip == null)
			return;

		bgm.clip = clip;
		DCAudioController.playMusic (bgm, 3);
	}
}

/*
 * Runs the battle screen's NGUI layer: the top buttons and their menu dialogs, the intro slide of
 * the frames, chessmen moving between stack anchor objects, falling chessmen and castles, morale
 * effects flying to the HP bars, the pass button and its tip, the skill dialog, the phase banners
 * and UI focus through UICamera.selectedObject. Most movement is built from NGUI tweens grouped in
 * a TweenSet, whose onFinished carries the follow-up step. Three pieces of state are cached on
 * first use: the stack dictionary, the battlefield centre position and the pass-button sprite.
 * initActionButton must run before the other pass-button methods. The morale flight finishes
 * through an iTween callback that reaches onMoralePathComplete by name.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GamePlayUIController : DCBase
{
	/// <summary>
	/// The chest and menu buttons are enabled and disabled together by disableTopButton and
	/// enableTopButton; Start binds their clicks.
	/// </summary>
	public UIButton chestButton;
	public UIButton menuButton;
	public UISprite whiteMask;
	public UltimateController ultimateController;

	public UIPanel gameplayPanel;
	public UIPanel framePanel;

	public GameObject topFrame;
	public GameObject bottomFrame;
	public GameObject battlefieldFrame;

	/// <summary>
	/// The TActive objects are empty anchors whose localPosition is the end point of the frame
	/// slide in showFrames.
	/// </summary>
	public GameObject TActiveTopFrame;
	public GameObject THideTopFrame;
	public GameObject TActiveBottomFrame;
	public GameObject THideBottomFrame;

	/// <summary>
	/// Each of these loses its UIAnchor once the frame intro ends, so the anchor no longer
	/// repositions it.
	/// </summary>
	public GameObject[] disableAnchorAfterFrameAnimation;


	/// <summary>
	/// Anchor transforms for the stack slots, looked up by StackIndex through getStackDictionary.
	/// </summary>
	public GameObject TChessman0; 
	public GameObject TChessman1; 
	public GameObject TChessman2; 
	public GameObject TChessman3; 
	public GameObject THide; 
	public GameObject THero0; 
	public GameObject THero1;

	/// <summary>
	/// Built once on first use and never rebuilt, so reassigning the T fields later does not change
	/// where chessmen move.
	/// </summary>
	Dictionary<StackIndex, GameObject> _stackDictionary;

	public GameObject passButton;
	public GameObject passTip;
	public UIButton startButton;
	/// <summary>
	/// Assigned only by initActionButton and null until then.
	/// </summary>
	UISprite _passButton;

	public DetailPanel detailPanel;

	public DCDialogController dialogController;
	public WinAnimation winAnimation;
	public LoseAnimation loseAnimation;

	public UISprite skillDialog;
	public SkillIcon[] skillIcons;
	/// <summary>
	/// Anchors for the skill dialog, chosen by the point argument of showSkillDialog.
	/// </summary>
	public GameObject TChessmanDialog0; 
	public GameObject TChessmanDialog1; 
	public GameObject THeroDialog0; 
	public GameObject THeroDialog1; 

	/// <summary>
	/// When true, all three phase coroutines end at once without showing anything.
	/// </summary>
	public bool ignorePhaseAnimation;
	public UISprite phaseBackground;
	public UISprite phaseCombat;
	public UISprite phaseCombatGlow;
	public UISprite phaseCombatWord;
	public UISprite phaseCombatWordGlow;
	public UISprite phasePhaseWord;
	public UISprite phasePhaseWordGlow;
	public UISprite phasePlayer;
	public UISprite phaseEnemy;

	public DCUIEventHandler tempFocus;
	/// <summary>
	/// Cached by getFallingStartPosition, where Vector3.zero means not yet computed.
	/// </summary>
	Vector3 _centerPosition;

	/// <summary>
	/// Chessman3 is treated as the way back into the stack, and Hide is the hidden stack that
	/// chessmen come from and return to.
	/// </summary>
	public enum StackIndex {
		Chessman0 = 0,
		Chessman1 = 1,
		Chessman2 = 2,
		Chessman3 = 3,
		Hero0 = 4,
		Hero1 = 5,
		Hide = 6,
	}

	/// <summary>
	/// Each getter builds a new curve on every read, so a caller can edit the result without
	/// affecting other users; this one ramps from 0 to 1 with flat ends.
	/// </summary>
	public AnimationCurve playChessmanPositionCurve {
		get {
			return new AnimationCurve(
				new Keyframe(0f, 0f, 0f, 0f),
				new Keyframe(1f, 1f, 0f, 0f)
			);
		}
	}
	/// <summary>
	/// Rises to 1 by 30% of the time, then falls back to 0 at the end.
	/// </summary>
	public AnimationCurve playChessmanScaleCurve {
		get {
			return new AnimationCurve(
				new Keyframe(0f, 0f, 0f, 2.5f),
				new Keyframe(0.3f, 1f, 0f, 0f),
				new Keyframe(1f, 0f, -2.5f, 0f)
			);
		}
	}
	/// <summary>
	/// Same rise as the chessman scale curve, but it settles at 0.5 instead of 0.
	/// </summary>
	public AnimationCurve playItemScalCurve {
		get {
			return new AnimationCurve(
				new Keyframe(0f, 0f, 0f, 2.5f),
				new Keyframe(0.3f, 1f, 0f, 0f),
				new Keyframe(1f, 0.5f, -2.5f, 0f)
			);
		}
	}


	
	void Start()
	{
		bindMenuButton();
	}
	
	public void disableTopButton() {
		this.chestButton.isEnabled = false;
		this.menuButton.isEnabled = false;
	}
	
	public void enableTopButton() {
		this.chestButton.isEnabled = true;
		this.menuButton.isEnabled = true;
	}

	/// <summary>
	/// EventDelegate.Set replaces any delegates already present, so binding again does not stack
	/// handlers.
	/// </summary>
	public void bindMenuButton()
	{
		EventDelegate.Set(this.menuButton.onClick, onClickMenuButton);
		EventDelegate.Set(this.chestButton.onClick, onClickChestButton);
	}
	void onClickMenuButton()
	{
		// The mission name is localized from the battlefield data, or falls back to a fixed label
		// when there is none.
		var l10n = DCLocalization.instance;
		string missionName;
		var bd = GamePlayManager.instance.getBattlefieldData();
		if (bd != null) {
			missionName = l10n.Get(bd.missionName, true);
		}
		else {
			missionName = "Test Mission";
		}
		var dialog = dialogController.showBattleMenu( missionName );
		
		// The menu dialog is rebuilt on every click, and its toggles are rebound each time; Set
		// replaces the previous handler.
		EventDelegate.Set( dialog.speedUpToggle.onChange, ()=>{
			if (dialog.speedUpToggle.value) {
				// Toggle on passes 1 to setGameSpeed, off passes 0.
				GamePlayManager.instance.setGameSpeed(1);
			}
			else {
				GamePlayManager.instance.setGameSpeed(0);
			}
		} );

		EventDelegate.Set( dialog.passWarningToggle.onChange, ()=>{
			if (dialog.passWarningToggle.value) {
				// Stores the pass-warning choice as 1 or 0 under the "warn pass" preference key.
				PlayerPrefs.SetInt("warn pass", 1);
			}
			else {
				PlayerPrefs.SetInt("warn pass", 0);
			}
		} );

		
		EventDelegate.Set( dialog.continueBattleButton.onClick, dialogController.hideTopDialog);
		
		// Retreat opens a second dialog: the red confirm button calls quitBattle, and the blue
		// cancel button only closes this top dialog.
		EventDelegate.Set (dialog.retreatButton.onClick, ()=>{
			var confirmRetreat = new ButtonInfo();
			confirmRetreat.buttonColor = Dialog.ButtonColor.Red;
			confirmRetreat.buttonText = l10n.Get("dialog_btn_confirm_quit_battle_command");
			confirmRetreat.callback = quitBattle;
			
			var cancelRetreat = new ButtonInfo();
			cancelRetreat.buttonColor = Dialog.ButtonColor.Blue;
			cancelRetreat.buttonText = l10n.Get("dialog_btn_cancel_quit_battle_command");
			cancelRetreat.callback = dialogController.hideTopDialog;
			
			var buttonInfoList = new List<ButtonInfo>();
			buttonInfoList.Add( confirmRetreat );
			buttonInfoList.Add( cancelRetreat );
			
			dialogController.showMediumDialog(null, l10n.Get("dialog_label_quit_battle_message"), buttonInfoList, false);
		});
	}
	
	/// <summary>
	/// Collects the chessId of every drop chest whose got flag is set, then every such special
	/// chest. A null array is skipped, and the dialog still opens with an empty list.
	/// </summary>
	void onClickChestButton()
	{
		List<string> chests = new List<string>();
		
		var gm = GamePlayManager.instance;
		if (gm.dungeonData.dropChest!=null)
		{
			for(int i=0; i<gm.dungeonData.dropChest.Length; i++)
			{
				if (gm.dungeonData.dropChest[i].got)
				{ chests.Add(gm.dungeonData.dropChest[i].chessId); }
			}
		}
		if (gm.dungeonData.specialChest!=null)
		{
			for(int i=0; i<gm.dungeonData.specialChest.Length; i++)
			{
				if (gm.dungeonData.specialChest[i].got)
				{ chests.Add(gm.dungeonData.specialChest[i].chessId); }
			}
		}
		
		List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
		buttonInfoList.Add( gm.uiController.dialogController.okThenCloseButton(null) );
		gm.uiController.dialogController.showLargeDialogWithChest( chests, buttonInfoList );
	}

	void quitBattle()
	{
		var gm = GamePlayManager.instance;
		
		// The battle is recorded as lost before the lobby scene loads, so a retreat counts as a
		// defeat.
		gm.updateBattlefieldStatus(BattlefieldData.BattleStatus.Lose);
		
		Application.LoadLevel("lobby");
	}

	public IEnumerator showFrames()
	{
		// The top and bottom frames slide to their active anchors over 1s, while the battlefield
		// frame scales and fades in after a 0.5s delay.
		var topTween = DCTweenPosition.Begin(this.topFrame, 1.0f, TActiveTopFrame.transform.localPosition);
		topTween.method = UITweener.Method.EaseOut;
		var bottomTween = DCTweenPosition.Begin(this.bottomFrame, 1.0f, TActiveBottomFrame.transform.localPosition);
		bottomTween.method = UITweener.Method.EaseOut;

		var battlefieldScale = DCTweenScale.Begin(this.battlefieldFrame, 1f, Vector3.one);
		battlefieldScale.delay = 0.5f;
		battlefieldScale.method = UITweener.Method.EaseInOut;

		var battlefieldAlpha = DCTweenAlpha.Begin(this.battlefieldFrame, 1.200f, 1);
		battlefieldAlpha.delay = 0.5f;
		battlefieldAlpha.from = 0f;
		battlefieldAlpha.method = UITweener.Method.EaseIn;

		// The scale ends at 1.5s and the alpha at 1.7s, so waiting 1.75s lets every tween finish
		// before the frame is re-parented.
		yield return new WaitForSeconds(1.75f);
		// Moves the battlefield frame to depth -50 inside framePanel, so it draws below that
		// panel's other widgets.
		this.battlefieldFrame.GetComponent<UIWidget>().depth = -50;
		this.battlefieldFrame.transform.parent = this.framePanel.transform;
		
		if (disableAnchorAfterFrameAnimation != null) {
			for (int i=0; i<disableAnchorAfterFrameAnimation.Length; ++i) {
				GameObject o = disableAnchorAfterFrameAnimation[i];
				Destroy(o.GetComponent<UIAnchor>());
			}
		}
		
		// Set after the anchors are removed, which marks the panel's widgets as no longer moving.
		this.framePanel.widgetsAreStatic = true;

		yield return null;
	}

	Dictionary<StackIndex, GameObject> getStackDictionary() {
		if (_stackDictionary == null) {
			_stackDictionary = new Dictionary<StackIndex, GameObject>();
			_stackDictionary.Add(StackIndex.Chessman0, TChessman0);
			_stackDictionary.Add(StackIndex.Chessman1, TChessman1);
			_stackDictionary.Add(StackIndex.Chessman2, TChessman2);
			_stackDictionary.Add(StackIndex.Chessman3, TChessman3);
			_stackDictionary.Add(StackIndex.Hero0, THero0);
			_stackDictionary.Add(StackIndex.Hero1, THero1);
			_stackDictionary.Add(StackIndex.Hide, THide);
		}
		return _stackDictionary;
	}

	/// <summary>
	/// Turns off the chessman's layout, then tweens its whole transform to the anchor's transform.
	/// With fromHide it first takes the Hide anchor's scale, so the tween grows from the hidden
	/// size. A Chessman3 target keeps chessman3Depth after arrival; any other target flies at
	/// movingDepth and gets resetDepth on finish. done may be null.
	/// </summary>
	public void moveStackChessman(Chessman chessman, bool fromHide, StackIndex toIndex, System.Action done, float duration, float delay) {
		chessman.disabledLayout();
		if(fromHide) { // from chessman stack
			GameObject tHide = getStackDictionary()[StackIndex.Hide];
			chessman.transform.localScale = tHide.transform.localScale;
		}

		GameObject tTarget = getStackDictionary()[toIndex];
		
		if(toIndex == StackIndex.Chessman3) { // back to stack
			chessman.chessman3Depth();
		}
		else {
			chessman.movingDepth();
		}
		var tTrans = TweenTransform.Begin(chessman.gameObject, duration, chessman.transform, tTarget.transform);
		tTrans.delay = delay;
		tTrans.method = UITweener.Method.EaseInOut;
		
		var tTweenSet = TweenSet.create();
		tTweenSet.addTween(tTrans);
		tTweenSet.onFinished += () => {
			if(toIndex != StackIndex.Chessman3) {
				chessman.resetDepth();
			}
			if(done != null) {
				done();
			}
		};
	}

	/// <summary>
	/// The reverse trip always ends at the Hide anchor. The flight depth depends on the source
	/// slot, depth is always reset on arrival, and the chessman is passed to done.
	/// </summary>
	public void chessmanMoveBackToStack(Chessman chessman, StackIndex fromIndex, Action<Chessman> done, float duration, float delay) {
		chessman.disabledLayout();
		if(fromIndex == StackIndex.Chessman3) { // from chessman stack
			chessman.chessman3Depth();
		}
		else {
			chessman.movingDepth();
		}

		var target = getStackDictionary()[StackIndex.Hide].transform;
		var tTrans = TweenTransform.Begin(chessman.gameObject, duration, chessman.transform, target);
		tTrans.delay = delay;
		tTrans.method = UITweener.Method.EaseInOut;
		
		var tTweenSet = TweenSet.create();
		tTweenSet.addTween(tTrans);
		tTweenSet.onFinished += () => {
			chessman.resetDepth();
			if(done != null) {
				done(chessman);
			}
		};
	}

	/// <summary>
	/// Duration grows with distance and is clamped. Hero: 600 gives 1.0s, 300 gives 0.5, clamped to
	/// 0.7, and 1000 gives 1.67, clamped to 1.4. Enemy: 800 gives 1.0s, and 200 gives 0.25, clamped
	/// to 0.5.
	/// </summary>
	public float handChessmanPlayDuration(float distance, DCPlayer.Camp camp) {
		if(camp == DCPlayer.Camp.Hero) { // hand
			return Mathf.Clamp(distance / 600, 0.7f, 1.4f);
		}
		else {
			return Mathf.Clamp(distance / 800, 0.5f, 1.2f);
		}
	}
	

	/// <summary>
	/// Converts the battlefield point to a local position and drops the chessman there with
	/// fallObject. On landing it marks the chessman as entered and places a pooled "drop" effect at
	/// that spot. The TweenSet is returned so callers can add their own handlers.
	/// </summary>
	public TweenSet fallingChessman(Chessman chessman, Vector3 endPoint) {
		var gm = GamePlayManager.instance;
		
		chessman.movingDepth();
		chessman.handLayout();

		var endPosition = gm.bf.pointToLocalPosition(endPoint, 0);
		var o = chessman.gameObject;

		var ts = fallObject(o, endPosition);
		ts.onFinished += () => {
			chessman.didEnterBattlefield();

			var drop = gm.resourcePool.getNextObject("drop");
			drop.placeIn(gm.bf.effectFolder, endPosition);
		};
		return ts;
	}

	public IEnumerator shakePosition(GameObject target, float duration) {
		Hashtable tParam = new Hashtable();
		tParam.Add( "amount", new Vector3(0.015f, 0.015f) );
		tParam.Add( "time", duration );
		iTween.ShakePosition(target, tParam);
		
		// Waits 0.05s past the shake time, so the shake has ended when the coroutine resumes.
		yield return new WaitForSeconds(duration+0.05f);
	}
	
	public IEnumerator shakeScreen(float duration) {
		Hashtable cameraArg = new Hashtable();
		cameraArg["amount"] = new Vector3(-0.02f, -0.02f);
		cameraArg["time"] = duration;
		// Shakes the whole gameplay panel by a fixed negative amount; the overload below takes a
		// custom amount.
		iTween.ShakePosition(this.gameplayPanel.gameObject, cameraArg);
		
		yield return new WaitForSeconds(duration);
	}
	
	public IEnumerator shakeScreen(float duration, Vector3 amount) {
		Hashtable cameraArg = new Hashtable();
		cameraArg["amount"] = amount;
		cameraArg["time"] = duration;
		iTween.ShakePosition(this.gameplayPanel.gameObject, cameraArg);
		
		yield return new WaitForSeconds(duration);
	}

	/// <summary>
	/// Walks every chessman at the All filter level and switches it to battlefield input; a null
	/// list does nothing.
	/// </summary>
	public void enableBattlefieldUIEvent() {
		var gm = GamePlayManager.instance;
		
		var list = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);
		if (list != null) {
			for (int i=0, iCount=list.Count; i<iCount; ++i) {
				var c = list[i];
				c.uiEventBattlefield();
			}
		}
	}
	public void disableBattlefieldUIEvent() {
		var gm = GamePlayManager.instance;

		var list = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);
		if (list != null) {
			for (int i=0, iCount=list.Count; i<iCount; ++i) {
				var c = list[i];
				c.uiEventDisabled();
			}
		}
	}

	public void showActionFlag(GameObject o, Vector3 fromPosition, Vector3 toPosition) {
		float duration = 0.2f;

		// Pops the object from zero scale at fromPosition to full scale at toPosition over 0.2s.
		o.transform.localPosition = fromPosition;
		o.transform.localScale = Vector3.zero;
		
		DCTweenPosition.Begin(o, duration, toPosition);
		DCTweenScale.Begin(o, duration, Vector3.one);
	}

	/// <summary>
	/// A castle with a style falls like a chessman and gets a drop effect. The coroutine polls
	/// until the TweenSet's finish sets done. A castle with style None is only snapped into place.
	/// </summary>
	public IEnumerator summonCastle(GamePlayCastle castle, Vector3 point) {
		var gm = GamePlayManager.instance;

		var endPosition = gm.bf.pointToLocalPosition(point, 0);
		if(castle.getStyle() != GamePlayCastle.Style.None) {
			castle.movingDepth();
			var tSet = fallObject(castle.gameObject, endPosition);
			var done = false;
			tSet.onFinished += () => {
				var drop = gm.resourcePool.getNextObject("drop");
				drop.placeIn(gm.bf.effectFolder, endPosition);
				castle.resetDepth();
				done = true;
			};
			// The do-while yields at least one frame, even if the tweens report done at once.
			do { yield return null; } while(!done);
		}
		else {
			castle.transform.localPosition = endPosition;
			yield return null;
		}
	}

	public void animateMoraleEffect(GamePlayManager gm, MoraleData data, GameObject effect, int index, float delay, Action<int> done) {
		// The coroutine runs on the manager's component, not on this one.
		gm.StartCoroutine(_animateMoraleEffect(gm, data, effect, index, delay, done));
	}

	IEnumerator _animateMoraleEffect(GamePlayManager gm, MoraleData data, GameObject effect, int index, float delay, Action<int> done) {
		yield return new WaitForSeconds(delay);

		var callbackParam = new Hashtable();
		callbackParam.Add("effect", effect);
		callbackParam.Add("index", index);
		callbackParam.Add("done", done);

		// The target is the current fill edge of an HP bar. Hero bar: x = barX + w/2 - w*value, so
		// width 200 and value 0.25 give barX+50. The enemy bar is mirrored, giving barX-50. Both
		// use the hero bar's background width. The point then goes through the bar's parent into
		// world space and into effectFolder space.
		var fromPosition = gm.bf.pointToLocalPosition( data.fromPoint, 0);
		var toPosition = new Vector3();
		var width = gm.hero.hpBar.backgroundWidget.width;
		if(data.targetCamp == DCPlayer.Camp.Hero) {
			var bar = gm.hero.hpBar;
			var x = bar.transform.localPosition.x + width/2 - width * bar.value;
			toPosition = new Vector3(x, bar.transform.localPosition.y);
			toPosition = bar.transform.parent.TransformPoint (toPosition);
			toPosition = gm.bf.effectFolder.InverseTransformPoint (toPosition);
		} 
		else {
			var bar = gm.dungeon.hpBar;
			var x = bar.transform.localPosition.x - width/2 + width * bar.value;
			toPosition = new Vector3(x, bar.transform.localPosition.y);
			toPosition = bar.transform.parent.TransformPoint (toPosition);
			toPosition = gm.bf.effectFolder.InverseTransformPoint (toPosition);
		}

		
		// Unit vector perpendicular to the flight in the XY plane, scaled by the distance. Column
		// 0 bends one way, column 4 the other, and other columns pick a side at random.
		var cross = Vector3.Cross(toPosition - fromPosition, Vector3.forward).normalized;
		var distance = Vector3.Distance(toPosition, fromPosition);

		var curveFactor = 0.2f;
		if(data.fromPoint.x == 0) {
			cross *= distance;
		}
		else if(data.fromPoint.x == 4) {
			cross = cross*distance*(-1);
		}
		else {
			cross = cross*distance* (UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1);
		}

		// The two inner control points sit at 25% and 66% of the way and are pushed sideways by
		// 0.2 of the distance. A 500-unit flight bows by 100 units.
		var path = new Vector3[] {
			fromPosition,
			Vector3.Lerp(fromPosition, toPosition, 0.25f) + cross * curveFactor,
			Vector3.Lerp(fromPosition, toPosition, 0.66f) + cross * curveFactor,
			toPosition
		};


		// iTween follows the path in local coordinates over 0.9s, scaled by timescale. It then
		// calls onMoralePathComplete by name on this gameObject with callbackParam.
		Hashtable iTweenParam = new Hashtable();
		iTweenParam.Add("islocal", true );
		iTweenParam.Add("time", 0.9f);
		iTweenParam.Add("ignoretimescale", false);
		iTweenParam.Add("path", path);
		iTweenParam.Add("movetopath", false);
		iTweenParam.Add("easetype", iTween.EaseType.easeInSine);
		iTweenParam.Add("oncompletetarget", this.gameObject);
		iTweenParam.Add("oncomplete", "onMoralePathComplete");
		iTweenParam.Add("oncompleteparams", callbackParam);
		iTween.MoveTo(effect, iTweenParam);

		// While it flies, the effect fades in and shrinks to 0.6 scale over 0.3s.
		DCTweenAlpha.Begin(effect, 0.3f, 1);
		DCTweenScale.Begin(effect, 0.3f, Vector3.one * 0.6f);
	}

	/// <summary>
	/// Expects the Hashtable built by _animateMoraleEffect. It reports the index to done first,
	/// then grows the effect to 2x while fading it out over 0.6s, and deactivates it when both
	/// tweens finish.
	/// </summary>
	public void onMoralePathComplete(object param) {
		var hash = param as Hashtable;
		var effect = hash["effect"] as GameObject;
		var done = hash["done"] as Action<int>;
		done((int)hash["index"]);

		var d = 0.6f;
		var tScale = TweenScale.Begin(effect, d, Vector3.one*2f);
		tScale.ignoreTimeScale = false;
		tScale.delay = 0f;
		var tAlpha = TweenAlpha.Begin(effect, d, 0f);
		tAlpha.ignoreTimeScale = false;
		tAlpha.delay = 0f;

		var tSet = TweenSet.create();
		tSet.addTween(tScale);
		tSet.addTween(tAlpha);

		tSet.onFinished += () => {
			NGUITools.SetActiveSelf(effect, false);
		};
	}


	public void initActionButton() {
		_passButton = this.passButton.GetComponent<UISprite>();
		// The collider is a fixed 128 square. Depth -20 is the resting depth, which
		// _inactivatePassTip also restores.
		_passButton.GetComponent<BoxCollider>().size = new Vector3(128f, 128f, 0);
		_passButton.depth = -20;
		_passButton.GetComponent<DCUIEventHandler>().setHandler( new UEHPassButton() );
	}

	public void disableActionButton() {
		// Turning off the collider makes the button ignore touches while it shows the disabled
		// sprite.
		_passButton.GetComponent<Collider>().enabled = false;
		_passButton.spriteName = "btn pass disable";
	}

	public void enableActionButton() {
		_passButton.GetComponent<Collider>().enabled = true;
		_passButton.spriteName = "btn pass";
	}

	/// <summary>
	/// Lifts the button to depth 30 while the tip is shown, and pops the tip from zero with a curve
	/// that overshoots to 1.5 at half time.
	/// </summary>
	public void showPassTip() {
		_passButton.depth = 30;
		passTip.transform.localScale = Vector3.zero;
		NGUITools.SetActiveSelf(passTip, true);
		var t = TweenScale.Begin(passTip, 0.5f, Vector3.one);
		t.animationCurve = new AnimationCurve(
			new Keyframe(0f, 0f, 0f, 1f),
			new Keyframe(0.5f, 1.5f, 0f, 0f),
			new Keyframe(1f, 1f, 0f, 0f)
		);

		// TweenScale.Begin reuses the tweener already on passTip, so a hide callback left by
		// hidePassTip would otherwise fire when this pop-in finishes.
		EventDelegate.Remove(t.onFinished, _inactivatePassTip);
	}

	public void hidePassTip() {
		// Shrinks the tip with the same curve used by showPassTip; it is deactivated and the
		// button depth restored only when the tween finishes.
		var t = TweenScale.Begin(passTip, 0.5f, Vector3.zero);
		t.animationCurve = new AnimationCurve(
			new Keyframe(0f, 0f, 0f, 1f),
			new Keyframe(0.5f, 1.5f, 0f, 0f),
			new Keyframe(1f, 1f, 0f, 0f)
		);
		EventDelegate.Set(t.onFinished, _inactivatePassTip);
	}

	void _inactivatePassTip() {
		_passButton.depth = -20;
		NGUITools.SetActiveSelf(passTip, false);
	}

	/// <summary>
	/// point 0–3 picks an anchor, and any other value falls back to TChessmanDialog0. The
	/// background sprite name comes from the number of types. Icons are filled in reverse: with 2
	/// entries and 3 icons, icon0 shows entry 1, icon1 shows entry 0, and icon2 is hidden. The four
	/// arrays are read at the same index.
	/// </summary>
	public void showSkillDialog(int point, SkillIcon.SkillType[] typeArray, string[] spriteNameArray, int[] spArray, IUIEventHandler[] handlerArray) {
		switch(point) {
		case 0:
			this.skillDialog.transform.localPosition = this.TChessmanDialog0.transform.localPosition;
			break;
		case 1:
			this.skillDialog.transform.localPosition = this.TChessmanDialog1.transform.localPosition;
			break;
		case 2:
			this.skillDialog.transform.localPosition = this.THeroDialog0.transform.localPosition;
			break;
		case 3:
			this.skillDialog.transform.localPosition = this.THeroDialog1.transform.localPosition;
			break;
		default:
			this.skillDialog.transform.localPosition = this.TChessmanDialog0.transform.localPosition;
			break;
		}
		NGUITools.SetActiveSelf(this.skillDialog.gameObject, true);
		var skillDialogString = string.Format("skill dialog {0}", typeArray.Length);
		this.skillDialog.spriteName = skillDialogString;
		this.skillDialog.MakePixelPerfect ();

		for(int i = 0; i < this.skillIcons.Length; i++) {
			int realSpriteIndex = spriteNameArray.Length - 1 - i;
			if(realSpriteIndex < 0 || realSpriteIndex >= spriteNameArray.Length) {
				NGUITools.SetActiveSelf(this.skillIcons[i].gameObject, false);
			}
			else {
				this.skillIcons[i].changeLayout(typeArray[realSpriteIndex], spriteNameArray[realSpriteIndex], spArray[realSpriteIndex], handlerArray[realSpriteIndex]);
				NGUITools.SetActiveSelf(this.skillIcons[i].gameObject, true);
			}		
		}

	}

	public void hideSkillDialog() {
		// Deactivates only when the dialog is active, so calling it twice is harmless.
		if(NGUITools.GetActive(this.skillDialog.gameObject)) {
			NGUITools.SetActiveSelf(this.skillDialog.gameObject, false);
		}
	}

	/// <summary>
	/// The player banner fades in while sliding from y -121 up to 84 over 0.3s, holds 0.5s, then
	/// fades 0.3s and deactivates, 1.1s in total.
	/// </summary>
	public IEnumerator playerPhaseAnimation() {
		if(this.ignorePhaseAnimation) {
			yield break;
		}
		var duration = 0.3f;
		var stayDuration = 0.5f;
		var tAlpha = TweenAlpha.Begin(this.phasePlayer.gameObject, duration, 1);
		tAlpha.from = 0;
		tAlpha.ignoreTimeScale = false;

		var tPos = TweenPosition.Begin(this.phasePlayer.gameObject, duration, new Vector3(0, 84) );
		tPos.from = new Vector3(0, -121);
		tPos.ignoreTimeScale = false;

		NGUITools.SetActiveSelf(this.phasePlayer.gameObject, true);

		yield return new WaitForSeconds(stayDuration+duration);
		tAlpha = TweenAlpha.Begin(this.phasePlayer.gameObject, duration, 0);

		yield return new WaitForSeconds(duration);
		NGUITools.SetActiveSelf(this.phasePlayer.gameObject, false);
	}

	/// <summary>
	/// Same shape as the player banner, but it slides down from y 175 and holds 0.4s, 1.0s in
	/// total.
	/// </summary>
	public IEnumerator enemyPhaseAnimation() {
		if(this.ignorePhaseAnimation) {
			yield break;
		}
		var duration = 0.3f;
		var stayDuration = 0.4f;
		var tAlpha = TweenAlpha.Begin(this.phaseEnemy.gameObject, duration, 1);
		tAlpha.from = 0;
		tAlpha.ignoreTimeScale = false;

		var tPos = TweenPosition.Begin(this.phaseEnemy.gameObject, duration, new Vector3(0, 84) );
		tPos.from = new Vector3(0, 175);
		tPos.ignoreTimeScale = false;

		NGUITools.SetActiveSelf(this.phaseEnemy.gameObject, true);

		yield return new WaitForSeconds(stayDuration+duration);
		tAlpha = TweenAlpha.Begin(this.phaseEnemy.gameObject, duration, 0);
		
		yield return new WaitForSeconds(duration);
		NGUITools.SetActiveSelf(this.phaseEnemy.gameObject, false);
	}

	/// <summary>
	/// The background and three parts come in over 0.3s and hold 0.4s. Then the background fades
	/// over 0.5s while the glow layers fade in with buttonScaleCurve. The base parts hide halfway
	/// through, the glows and background at the end, followed by a 0.2s pause, 1.4s in total.
	/// </summary>
	public IEnumerator combatPhaseAnimation() {
		if(this.ignorePhaseAnimation) {
			yield break;
		}
		NGUITools.SetActiveSelf(this.phaseBackground.gameObject, true);
		this.phaseBackground.alpha = 1;
		
		var inDuration = 0.3f;
		var stayDuration = 0.4f;
		var outDuration = 0.5f;

		this.phaseCombat.alpha = 0;
		var centerAlpha = TweenAlpha.Begin(this.phaseCombat.gameObject, inDuration, 1f);
		centerAlpha.ignoreTimeScale = false;
		NGUITools.SetActiveSelf(this.phaseCombat.gameObject, true);

		var leftPos = TweenPosition.Begin(this.phaseCombatWord.gameObject, inDuration, new Vector3(-320, 62) );
		leftPos.from = new Vector3(-718, 62);
		leftPos.ignoreTimeScale = false;
		NGUITools.SetActiveSelf(this.phaseCombatWord.gameObject, true);

		var rightPos = TweenPosition.Begin(this.phasePhaseWord.gameObject, inDuration, new Vector3(320, -35) );
		rightPos.from = new Vector3(634, -35);
		rightPos.ignoreTimeScale = false;
		NGUITools.SetActiveSelf(this.phasePhaseWord.gameObject, true);

		yield return new WaitForSeconds(inDuration+stayDuration);
		var tA1 = TweenAlpha.Begin(this.phaseBackground.gameObject, outDuration, 0f);
		tA1.from = 1;
		tA1.ignoreTimeScale = false;

		this.phaseCombatGlow.alpha = 0;
		var tA2 = TweenAlpha.Begin(this.phaseCombatGlow.gameObject, outDuration, 1f);
		tA2.ignoreTimeScale = false;
		tA2.animationCurve = this.buttonScaleCurve;
		NGUITools.SetActiveSelf(this.phaseCombatGlow.gameObject, true);

		this.phaseCombatWordGlow.alpha = 0;
		var tA3 = TweenAlpha.Begin(this.phaseCombatWordGlow.gameObject, outDuration, 1f);
		tA3.ignoreTimeScale = false;
		tA3.animationCurve = this.buttonScaleCurve;
		NGUITools.SetActiveSelf(this.phaseCombatWordGlow.gameObject, true);

		this.phasePhaseWordGlow.alpha = 0;
		var tA4 = TweenAlpha.Begin(this.phasePhaseWordGlow.gameObject, outDuration, 1f);
		tA4.ignoreTimeScale = false;
		tA4.animationCurve = this.buttonScaleCurve;
		NGUITools.SetActiveSelf(this.phasePhaseWordGlow.gameObject, true);

		yield return new WaitForSeconds(outDuration*0.5f);
		NGUITools.SetActiveSelf(this.phaseCombat.gameObject, false);
		NGUITools.SetActiveSelf(this.phaseCombatWord.gameObject, false);
		NGUITools.SetActiveSelf(this.phasePhaseWord.gameObject, false);

		yield return new WaitForSeconds(outDuration*0.5f);
		NGUITools.SetActiveSelf(this.phaseBackground.gameObject, false);
		NGUITools.SetActiveSelf(this.phaseCombatGlow.gameObject, false);
		NGUITools.SetActiveSelf(this.phaseCombatWordGlow.gameObject, false);
		NGUITools.SetActiveSelf(this.phasePhaseWordGlow.gameObject, false);

		yield return new WaitForSeconds(0.2f);
	}

	/// <summary>
	/// Hands the UI selection to the tempFocus object, with an optional callback reporting whether
	/// it took.
	/// </summary>
	public void setTempFocus()
	{
		cameraFocusOn(this.tempFocus.gameObject, null);
	}
	public void setTempFocus(Action<bool> done)
	{
		cameraFocusOn (this.tempFocus.gameObject, done);
	}
	/// <summary>
	/// Makes sure tempFocus has a UEHLoseFocusSensor handler, replacing any other handler, then
	/// registers the callback. unregisterLoseFocusEvent passes null, and getLoseFocsHandler returns
	/// null when the sensor is absent.
	/// </summary>
	public void registerLoseFocusEvent(Action onFocusOther) {
		var handler = this.tempFocus.getHandler() as UEHLoseFocusSensor;
		if(handler == null) {
			this.tempFocus.setHandler(ScriptableObject.CreateInstance<UEHLoseFocusSensor>());
			handler = this.tempFocus.getHandler() as UEHLoseFocusSensor;
		}
		handler.onLoseFocus(onFocusOther);
	}
	public Action getLoseFocsHandler() {
		var handler = this.tempFocus.getHandler() as UEHLoseFocusSensor;
		if(handler == null) {
			return null;
		}
		else {
			return handler.getLoseFocusHandler();
		}

	}
	public void unregisterLoseFocusEvent() {
		var handler = this.tempFocus.getHandler() as UEHLoseFocusSensor;
		if(handler != null) {
			handler.onLoseFocus(null);
		}
	}

	public void cameraFocusOn(GameObject o)
	{
		StartCoroutine(delayFocus(o, null));
	}
	public void cameraFocusOn(GameObject o, Action<bool> done)
	{
		StartCoroutine(delayFocus(o, done));
	}
	/// <summary>
	/// Starts the object at 3x scale above and outward from the battlefield centre, then eases it
	/// to endPosition and scale 1 over 0.6s. Both tweens go into one TweenSet.
	/// </summary>
	TweenSet fallObject(GameObject o, Vector3 endPosition) {
		var gm = GamePlayManager.instance;

		var startPosition = getFallingStartPosition(gm, endPosition);
		var startScale = Vector3.one * 3f;
		var duration = 0.6f;
		
		o.transform.localPosition = startPosition;
		var tPosition = TweenPosition.Begin(o, duration, endPosition);
		tPosition.from = startPosition;
		tPosition.method = UITweener.Method.EaseOut;
		
		o.transform.localScale = startScale;
		var tScale = TweenScale.Begin(o, duration, Vector3.one);
		tScale.from = startScale;
		tScale.method = UITweener.Method.EaseOut;
		
		var ts = ScriptableObject.CreateInstance<TweenSet>();
		ts.addTween(tPosition);
		ts.addTween(tScale);
		return ts;
	}

	/// <summary>
	/// start = end - 0.3*(centre - end) + 192 up. With centre (0,0) and end (100,-50), the
	/// direction is (-100,50), giving a start of (130,127). The centre is battlefield point (2,2);
	/// a centre at the exact origin would be recomputed on every call.
	/// </summary>
	Vector3 getFallingStartPosition(GamePlayManager gm, Vector3 endPosition) {
		if(this._centerPosition == Vector3.zero) {
			this._centerPosition = gm.bf.pointToLocalPosition(new Vector3(2,2), 0);
		}
		var direction = this._centerPosition-endPosition;
		return endPosition-direction*0.3f + Vector3.up*192;
	}
	
	/// <summary>
	/// A null object reports true at once. Otherwise it waits a frame end, sets the selection,
	/// waits two more frame ends, then reports whether the selection is still this object, which is
	/// false if something else took it meanwhile.
	/// </summary>
	IEnumerator delayFocus(GameObject o, Action<bool> done)
	{
		if(o == null) {
			if(done != null) { done (true); }
			yield break;
		}

		yield return new WaitForEndOfFrame();
		UICamera.selectedObject = o;
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		var ok = false;
		if(UICamera.selectedObject == o) {
			ok = true;
		}
		else {
			ok = false;
		}
		
		if(done != null) { done (ok); }
	}




}

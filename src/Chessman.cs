/*
 * Represents one game piece: it copies its stats from ChessmanData in init, shows them on NGUI
 * labels, and runs its battle actions as coroutines. init builds the piece's components, grouped
 * by type, and its conditions in the ConditionManager, which later supplies power, max hp, order
 * offset and combat permissions. It then sets up two FSMProxy state machines, one for input
 * handling and one for which widgets are visible, and hides the object. getCombatComponent or
 * getCounterComponent picks a combat component and writes its "targetList" into the hashtable that
 * combatFlow later reads. The damage, death, sacrifice and leave flows move the object, update the
 * battlefield and push events through GamePlayManager's event center.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Nomads;
using Nomads.Extension;

public partial class Chessman : DCBase, IAddonSender, IChessmanLayout {
	public const string TagPuppet = "tag_puppet";
	public const string TagGoblin = "tag_goblin";

	public GameObject spriteFolder;

	public UISprite sprite;
	public UISprite border;
	public UISprite addonIcon;

	public UILabel orderLabel;
	public UILabel hpLabel;
	public UILabel powerLabel;

	public UISprite effectSprite;
	public UISprite maskSprite;

	public GameObject componentFolder;
	public GameObject tempFolder;

	public bool hasCombat;

	/// <summary>
	/// Kept as passed to init and returned as is; the stat fields below are separate copies, so
	/// changing hp, sp or power never writes back into it.
	/// </summary>
	private ChessmanData _chessmanData;

	#region Property
	#region State
	private DCPlayer.Camp _camp;
	/// <summary>
	/// The setter only acts on Unit pieces; other types keep the camp given to init. In battle,
	/// going to the nil layout state first makes battlefieldLayout enter the battlefield state
	/// again, and that state's enter builds the border sprite name from the new camp. Passing false
	/// skips the order-label jump.
	/// </summary>
	public DCPlayer.Camp camp {
		get { return _camp; }
		set {
			if (type == ChessmanType.Unit) {
				_camp = value;
				if (inBattle) {
					layoutFsm.changeStateToNil();
					battlefieldLayout(false);
				}
			}
		}
	}

	private Vector3 _point;
	public Vector3 point {
		get { return _point; }
		set { _point = value; }
	}

	private bool _inBattle = false;
	/// <summary>
	/// Acts only when the value changes. Entering battle activates non-innate components and
	/// conditions. Leaving resets both order fields to -1, so the next order assignment sets the
	/// label without a jump.
	/// </summary>
	public bool inBattle {
		get { return _inBattle; }
		set {
			if (_inBattle != value) {
				_inBattle = value;
				if (_inBattle) {
					activateBattleComponents();
				} else {
					_order = -1;
					_orderNumber = -1;
					deactivateBattleComponents();
				}
			}
		}
	}

	/// <summary>
	/// Stored one higher than the public order, so -1 means unset and 0 means no visible number.
	/// </summary>
	private int _order;
	private int _orderNumber;

	/// <summary>
	/// The getter returns the zero-based order, so the unset value -1 reads as -2. Setting order =
	/// 0 stores 1 and shows "1". Setting order = -1 stores 0 and clears the label. The jump
	/// animation only runs when the previous stored value was not negative, which skips the first
	/// assignment after init or after leaving battle.
	/// </summary>
	public int order {
		get { return _order - 1; }
		set {
			int x = value + 1;
			if (x != _order) {
				bool needJump = _order < 0 ? false : true;
				if (_order == x)
					needJump = false;
				_order = x;

				if (_order > 0) {
					orderLabel.text = string.Format("{0}", _order);
					if (needJump)
						jumpOrder(0f);
				} else
					orderLabel.text = string.Empty;
			}
		}
	}

	private int _oldOffset = 0;
	/// <summary>
	/// The getter has side effects. It adds the condition manager's battle order offset and
	/// recolours the label only when that offset differs from the last read. A positive offset gets
	/// NegativeColor and a negative one gets PositiveColor. Example: _orderNumber 3 with offset 2
	/// returns 5 and turns the label NegativeColor. Because _oldOffset starts at 0, a zero offset
	/// never recolours the label.
	/// </summary>
	public int orderNumber {
		get {
			int newOffset = cm.getBattleOrderOffset();
			if (newOffset != _oldOffset) {
				_oldOffset = newOffset;
				if (newOffset > 0)
					orderLabel.color = Constants.NegativeColor;
				else if (newOffset < 0)
					orderLabel.color = Constants.PositiveColor;
				else orderLabel.color = Constants.NormalColor;
			}
			return _orderNumber + newOffset;
		}
		set { _orderNumber = value; }
	}

	private float _power;
	public float power {
		get { return _power; }
	}
	/// <summary>
	/// Reads the power that the conditions compute and updates the label only on a change. The
	/// colour compares against _originalPower: above it gets PositiveColor, below it gets
	/// NegativeColor. Every change plays the jump on the power label.
	/// </summary>
	public void updatePower() {
		float pw = cm.getPower();
		if (_power != pw) {
			_power = pw;
			powerLabel.text = string.Format("{0}", _power);
			if (_power > _originalPower)
				powerLabel.color = Constants.PositiveColor;
			else if (_power < _originalPower)
				powerLabel.color = Constants.NegativeColor;
			else powerLabel.color = Constants.NormalColor;
			jumpObject(powerLabel.gameObject, 0f);
		}
	}

	private float _originalPower;
	public float originalPower { get { return _originalPower; } }

	private float _hp;
	public float hp {
		get { return _hp; }
		set {
			// Clamped to 0..maxHp, so overkill damage leaves 0, which is the value takeDamage
			// checks for death. The label is rewritten on every set, even without a change.
			_hp = Mathf.Clamp(value, 0, _maxHp);
			hpLabel.text = string.Format("{0}", _hp);
			if (_hp == _maxHp)
				hpLabel.color = Constants.NormalColor;
			else hpLabel.color = Constants.NegativeColor;
		}
	}

	private float _maxHp;
	public float maxHp { get { return _maxHp; } }
	/// <summary>
	/// Reconciles maxHp with the conditions. When max grows, current hp grows by the same amount
	/// (hp 3 of 5 with max raised to 7 becomes 5 of 7). When max shrinks, hp is lowered only if it
	/// now exceeds the new max. Each branch plays the hp label jump.
	/// </summary>
	public void updateMaxHp() {
		float mxHp = cm.getMaxHp();
		if (_maxHp != mxHp) {
			float offset = mxHp - _maxHp;
			_maxHp = mxHp;
			if (offset >= 0) {
				hp += offset;
				jumpObject(hpLabel.gameObject, 0f);
			} else if (_hp > _maxHp) {
				hp = _maxHp;
				jumpObject(hpLabel.gameObject, 0f);
			}
		}
	}

	private float _originalHp;
	public float originalHp { get { return _originalHp; } }

	private float _sp;
	public float sp {
		get { return _sp; }
		set {
			float oldSP = _sp;
			// Clamped to 0..maxSP. Leaders show sp in hpLabel, so this writes that label and jumps
			// it only when the value actually changed. The colour is set on every assignment:
			// FullSPColor at max, NormalColor otherwise.
			_sp = Mathf.Clamp(value, 0, _maxSp);
			if (_sp != oldSP) {
				hpLabel.text = string.Format("{0}", _sp);
				jumpSP();
			}

			if (_sp == _maxSp)
				hpLabel.color = Constants.FullSPColor;
			else hpLabel.color = Constants.NormalColor;
		}
	}

	private float _maxSp;
	public float maxSP { get { return _maxSp; } }
	#endregion State

	public ChessmanData getChessmanData() {
		return _chessmanData;
	}

	private string _id;
	public string id { get { return _id; } }

	private string _displayId;
	public string displayId { get { return _displayId; } }

	private string _nameKey;
	/// <summary>
	/// Falls back to "name" when init received a null name.
	/// </summary>
	public string nameKey {
		get {
			if (_nameKey == null)
				return "name";
			return _nameKey;
		}
	}

	private int _limit;
	public int limit { get { return _limit; } }
	private int _rankLimit;
	public int rankLimit { get { return _rankLimit; } }

	private int _rarity;
	public int rarity { get { return _rarity; } }

	private string[] _tag;
	public string[] tags { get { return _tag; } }
	/// <summary>
	/// Returns false when there is no tag array; otherwise it needs an exact string match.
	/// </summary>
	public bool hasTag(string targetTag) {
		if (_tag == null) return false;
		return System.Array.IndexOf(_tag, targetTag) >= 0;
	}

	private string _atlas;
	public string atlas { get { return _atlas; } }
	private string _spriteName;
	public string spriteName { get { return _spriteName; } }

	private string _artist;
	public string artist { get { return _artist; } }

	private string _description;
	public string description { get { return _description; } }

	private string _avatarName;
	public string avatarName { get { return _avatarName; } }

	private string _ultimateName;
	public string ultimateName { get { return _ultimateName; } }

	private string _summonEffect;
	public string summonEffect { get { return _summonEffect; } }

	private ChessmanType _type;
	public ChessmanType type { get { return _type; } }

	private CombatIconType _combatIcontype;
	public CombatIconType combatType { get { return _combatIcontype; } }
	#endregion Property

	#region UI Event
	/// <summary>
	/// Added to the game object once, in init. The UI event states swap its handler in and out
	/// through setUIHandler.
	/// </summary>
	private DCUIEventHandler _uiEventDelegate;
	private FSMProxy<Chessman> uiEventFsm;
	#endregion UI Event

	#region Layout
	/// <summary>
	/// Created once in init and reused on later inits. Each layout method below switches it to a
	/// named state whose enter enables or disables widgets.
	/// </summary>
	private FSMProxy<Chessman> layoutFsm;
	#endregion Layout

	#region Sprite Folder Animation
	/// <summary>
	/// Keyed by direction vectors whose components are -1, 0 or 1, as built by
	/// offsetPointToOffsetVector. Dictionary lookup compares Vector3 values exactly, so callers
	/// must pass these whole-number vectors. The zero vector maps to the non-directional action
	/// clip.
	/// </summary>
	private Dictionary<Vector3, string> _animNameAttack = new Dictionary<Vector3, string>() {
		{ Vector3.zero,					"chessman action" },
		{ new Vector3( 1,  0, 0),	"attack right" },
		{ new Vector3( 1,  1, 0),	"attack top right" },
		{ new Vector3( 0,  1, 0),	"attack top" },
		{ new Vector3(-1,  1, 0),	"attack top left" },
		{ new Vector3(-1,  0, 0),	"attack left" },
		{ new Vector3(-1, -1, 0),	"attack bottom left" },
		{ new Vector3( 0, -1, 0),	"attack bottom" },
		{ new Vector3( 1, -1, 0),	"attack bottom right" }
	};
	/// <summary>
	/// Same keys as the attack table, as built by _getUnderAttackOffset. A hit with no direction
	/// (zero vector) uses the same clip as a hit from the top.
	/// </summary>
	private Dictionary<Vector3, string> _animNameUnderAttack = new Dictionary<Vector3, string>(){
		{ new Vector3( 0,  0, 0), "under attack top" },
		{ new Vector3( 1,  0, 0), "under attack right" },
		{ new Vector3( 1,  1, 0), "under attack top right" },
		{ new Vector3( 0,  1, 0), "under attack top" },
		{ new Vector3(-1,  1, 0), "under attack top left" },
		{ new Vector3(-1,  0, 0), "under attack left" },
		{ new Vector3(-1, -1, 0), "under attack bottom left" },
		{ new Vector3( 0, -1, 0), "under attack bottom" },
		{ new Vector3( 1, -1, 0), "under attack bottom right" }
	};

	/// <summary>
	/// Name of the clip that the last playSpriteFolderAnimation started. It is null when nothing is
	/// tracked. Pause and resume need it to reach the clip's AnimationState.
	/// </summary>
	private string _currentAnimationName;
	private bool _animationPaused = false;
	#endregion Sprite Folder Animation

	#region Chessman Effect
	private float _effectTweenDuration = 0.3f;
	/// <summary>
	/// Parallel to _effectNames by index. Index 0 is the most recently added effect, whose colour
	/// the effect sprite shows. Both lists are created lazily by addEffect.
	/// </summary>
	private List<Color> _effectColors;
	private List<string> _effectNames;
	#endregion Chessman Effect

	#region Chessman FX Manager
	/// <summary>
	/// Looping effects currently parented under this chessman, so they move with it.
	/// </summary>
	private List<GameObject> fxList = new List<GameObject>();
	#endregion Chessman FX Manager

	#region State Icon
	private string _currentStateIcon;
	#endregion State Icon

	#region Chessman Component
	/// <summary>
	/// Store component instance by it type.
	/// </summary>
	private Dictionary<ChessmanComponent.Type, List<ChessmanComponent>> _componentDictionary = new Dictionary<ChessmanComponent.Type, List<ChessmanComponent>>();
	#endregion Chessman Component

	#region Condition Manager
	private ConditionManager _cm;
	public ConditionManager cm { get { return _cm; } }
	#endregion Condition Manager

	#region Magic Method
	/// <summary>
	/// Creates the ConditionManager at construction, so cm is non-null before init binds it to this
	/// chessman with cm.init.
	/// </summary>
	public Chessman() {
		_cm = ScriptableObject.CreateInstance<ConditionManager>();
	}
	#endregion Magic Method

	#region Function - Depth
	/// <summary>
	/// Every depth preset keeps the same stacking inside the piece: sprite, then effect, border,
	/// addon icon, the three labels, and the mask on top. Only the base changes, here 11 to 16.
	/// </summary>
	public void resetDepth() {
		sprite.depth = 11;
		border.depth = 13;
		addonIcon.depth = 14;
		orderLabel.depth = hpLabel.depth = powerLabel.depth = 15;
		effectSprite.depth = 12;
		maskSprite.depth = 16;
	}
	/// <summary>
	/// Lowest preset, base 1.
	/// </summary>
	public void chessman3Depth  () {
		sprite.depth = 1; 
		border.depth = 3;
		addonIcon.depth = 4;
		orderLabel.depth = hpLabel.depth = powerLabel.depth = 5;
		effectSprite.depth = 2;
		maskSprite.depth = 6;
	}
	/// <summary>
	/// Base 21. takeDamage uses it so the under-attack animation draws above pieces at the default
	/// depth.
	/// </summary>
	public void movingDepth() {
		sprite.depth = 21;
		border.depth = 23;
		addonIcon.depth = 24;
		orderLabel.depth = hpLabel.depth = powerLabel.depth = 25;
		effectSprite.depth = 22;
		maskSprite.depth = 26;
	}
	/// <summary>
	/// Base 31. sacrificeFlow uses it and keeps it through the scale-up by not resetting depth
	/// after its animation.
	/// </summary>
	public void attackingDepth() {
		sprite.depth = 31;
		border.depth = 33;
		addonIcon.depth = 34;
		orderLabel.depth = hpLabel.depth = powerLabel.depth = 35;
		effectSprite.depth = 32;
		maskSprite.depth = 36;
	}
	/// <summary>
	/// Base 206, above every other preset.
	/// </summary>
	public void topDepth() {
		sprite.depth = 206;
		border.depth = 208;
		addonIcon.depth = 209;
		orderLabel.depth = hpLabel.depth = powerLabel.depth = 210;
		effectSprite.depth = 207;
		maskSprite.depth = 211;
	}
	#endregion Function - Depth

	#region Function - Animation
	/// <summary>
	/// Reduces the vector from fromPosition to toPosition to a direction with a 60-unit dead zone
	/// on each axis. Example: from (0,0) to (100,-30) gives (1,0,0), which maps to "attack right".
	/// Z stays 0.
	/// </summary>
	public Vector3 offsetPointToOffsetVector(Vector3 fromPosition, Vector3 toPosition) {
		float xThreshold = 60;
		float offsetX = toPosition.x > fromPosition.x + xThreshold  ? 1 :
		                toPosition.x < fromPosition.x - xThreshold  ? -1 :
		                                                             0 ;

		float yThreshold = 60;
		float offsetY = toPosition.y > fromPosition.y + yThreshold ? 1 :
		                toPosition.y < fromPosition.y - yThreshold ? -1 :
		                                                            0 ;

		return new Vector3(offsetX, offsetY);
	}

	/// <summary>
	/// An offset that is not in the table logs a warning and falls back to "attack right".
	/// </summary>
	public string attackAnimationName(Vector3 offset) {
		if (_animNameAttack.ContainsKey(offset))
			return _animNameAttack[offset];
		else {
			Debug.LogWarning("[Chessman][attackAnimationName] Incorrect offset: " + offset);
			return "attack right";
		}
	}
	/// <summary>
	/// An offset that is not in the table falls back to the zero entry, "under attack top".
	/// </summary>
	public string underAttackAnimationName(Vector3 offset) {
		if (_animNameUnderAttack.ContainsKey(offset))
			return _animNameUnderAttack[offset];
		else {
			Debug.LogWarning("[Chessman][attackAnimationName] Incorrect offset: " + offset);
			return _animNameUnderAttack[Vector3.zero];
		}
	}

	/// <summary>
	/// Uses a clip already registered on the sprite folder's Animation. Otherwise it loads
	/// "Animations/&lt;name&gt;" from Resources and registers it under that name, so later calls
	/// skip the load. If the load fails, it logs and returns before the wait coroutine starts, so
	/// done is not invoked. The coroutine calls done once the clip stops and it is not paused.
	/// </summary>
	public void playSpriteFolderAnimation(string animationName, Action done, bool bResetDepth = true) {
		AnimationClip clip = spriteFolder.GetComponent<Animation>().GetClip(animationName);
		if (clip == null) {
			clip = Resources.Load("Animations/{animation}".Replace("{animation}", animationName)) as AnimationClip;
			if (clip == null) {
				Debug.LogError("[Chessman][playAnimation] Load animation failed. " + animationName);
				return;
			}
			spriteFolder.GetComponent<Animation>().AddClip(clip, animationName);
		}
		_currentAnimationName = animationName;
		_animationPaused = false;
		spriteFolder.GetComponent<Animation>().Play(animationName);
		StartCoroutine(
			coWaitForSpriteAnimation(animationName, done, bResetDepth));
	}
	/// <summary>
	/// Coroutine form of the callback overload. It polls a flag set by done each frame, then waits
	/// one more frame before finishing.
	/// </summary>
	public IEnumerator playSpriteFolderAnimation(string animationName, bool bResetDepth = true) {
		bool isDone = false;
		playSpriteFolderAnimation(animationName, () => {
			isDone = true;
		}, bResetDepth);
		do {
			yield return null;
		} while (!isDone);
		yield return null;
	}
	/// <summary>
	/// Sets the clip's speed to 0 and raises the paused flag. The flag keeps
	/// coWaitForSpriteAnimation waiting even when the clip is no longer reported as playing.
	/// </summary>
	public void pauseSpriteFolderAnimation() {
		if (_currentAnimationName != null) {
			_animationPaused = true;
			spriteFolder.GetComponent<Animation>()[_currentAnimationName].speed = 0f;
		}
	}
	/// <summary>
	/// Only undoes a pause made by pauseSpriteFolderAnimation, putting the clip's speed back to 1.
	/// </summary>
	public void resumeSpriteFolderAnimation() {
		if (_currentAnimationName != null &&
			_animationPaused == true) {
			_animationPaused = false;
			spriteFolder.GetComponent<Animation>()[_currentAnimationName].speed = 1f;
		}
	}

	public void revertSpriteFolder() {
		revertSpriteFolder(0.1f, null);
	}
	public void revertSpriteFolder(float duration) {
		revertSpriteFolder(duration, null);
	}
	/// <summary>
	/// Resumes first, while _currentAnimationName still names the clip, so a paused clip gets its
	/// speed back to 1. Otherwise that speed would stay 0 on the clip's AnimationState. Stopping
	/// the clip and clearing the paused flag lets a pending wait coroutine finish. The three tweens
	/// then bring the sprite folder back to zero position, unit scale and no rotation over
	/// duration. done fires when the tween set finishes.
	/// </summary>
	public void revertSpriteFolder(float duration, Action done) {
		resumeSpriteFolderAnimation();
		_currentAnimationName = null;
		_animationPaused = false;
		if (spriteFolder.GetComponent<Animation>().isPlaying) {
			spriteFolder.GetComponent<Animation>().Rewind();
			spriteFolder.GetComponent<Animation>().Stop();
		}
		TweenSet set = TweenSet.create();
		set.addTween(TweenPosition.Begin(spriteFolder, duration, Vector3.zero));
		set.addTween(TweenScale.Begin(spriteFolder, duration, Vector3.one));
		set.addTween(TweenRotation.Begin(spriteFolder, duration, Quaternion.identity));
		if (done != null) {
			set.onFinished += () => {
				done();
			};
		}
	}

	/// <summary>
	/// Yields one frame before the first check, so the clip started just before is already playing.
	/// It then waits while the clip plays or is paused, clears the tracked name, calls done, and
	/// restores the default depths if asked.
	/// </summary>
	IEnumerator coWaitForSpriteAnimation(string animationName, Action done, bool bResetDepth) {
		Animation am = spriteFolder.GetComponent<Animation>();
		do {
			yield return null;
		} while (am.IsPlaying(animationName) || _animationPaused);
		_currentAnimationName = null;
		if (done != null)
			done();
		if (bResetDepth)
			resetDepth();
		yield return null;
	}
	#endregion Function - Animation

	#region Function - Order Jump
	void jumpOrder(float delay = 0f) {
		jumpObject(orderLabel.gameObject, delay);
	}
	#endregion Function - Order Jump

	#region Function - SP Jump
	void jumpSP() {
		jumpObject(hpLabel.gameObject, 0f);
	}
	#endregion Function - SP Jump

	#region Function - Jump
	/// <summary>
	/// Scales the target over 0.7 s from 1 toward 2, shaped by buttonScaleCurve, after delay
	/// seconds. Used for the order, hp/sp, power and addon icon labels.
	/// </summary>
	void jumpObject(GameObject target, float delay) {
		float duration = 0.7f;
		Vector3 to = Vector3.one * 2f;
		TweenScale ts = DCTweenScale.Begin(target, duration, to);
		ts.from = Vector3.one;
		ts.animationCurve = buttonScaleCurve;
		ts.delay = delay;
	}
	#endregion Function - Jump

	#region Function - Chessman Effect
	/// <summary>
	/// Same 60-unit dead-zone rule as offsetPointToOffsetVector, but it measures where the attacker
	/// stands relative to this chessman. Example: attacker at (0,100) and chessman at (0,0) give
	/// (0,1,0), which maps to "under attack top".
	/// </summary>
	Vector3 _getUnderAttackOffset(Vector3 attackerPosition, Vector3 chessmanPosition) {
		float xThreshold = 60;
		float offsetX = attackerPosition.x > chessmanPosition.x + xThreshold ? 1 :
		                attackerPosition.x < chessmanPosition.x - xThreshold ? -1 : 
		                                                                       0 ;

		float yThreshold = 60;
		float offsetY = attackerPosition.y > chessmanPosition.y + yThreshold ? 1 :
		                attackerPosition.y < chessmanPosition.y - yThreshold ? -1 :
		                                                                      0 ;

		return new Vector3(offsetX, offsetY, 0);
	}
	#endregion Function - Chessman Effect

	#region Function - Chessman Effect
	/// <summary>
	/// Empties both effect lists when they exist, and hides the effect sprite at zero alpha.
	/// </summary>
	public void noEffect() {
		if (_effectNames != null) {
			_effectNames.Clear();
			_effectColors.Clear();
		}
		effectSprite.alpha = 0f;
		effectSprite.enabled = false;
	}
	/// <summary>
	/// An effect that is already listed is moved to the front rather than listed twice, keeping
	/// names and colours aligned by index. The sprite tweens to the new front colour over
	/// _effectTweenDuration (0.3 s). With ignoreTimeScale false, the tween follows Time.timeScale.
	/// </summary>
	public void addEffect(string effectName, Color color) {
		if (_effectNames == null) {
			_effectNames = new List<string>();
			_effectColors = new List<Color>();
		}
		int index = _effectNames.IndexOf(effectName);
		if (index >= 0) {
			_effectNames.RemoveAt(index);
			_effectColors.RemoveAt(index);
		}
		_effectNames.Insert(0, effectName);
		_effectColors.Insert(0, color);

		effectSprite.enabled = true;
		TweenColor tc = TweenColor.Begin(effectSprite.gameObject, _effectTweenDuration, color);
		tc.ignoreTimeScale = false;
	}
	/// <summary>
	/// The shown colour only changes when the removed effect was at the front. If others remain,
	/// the sprite tweens to the new front colour. If none remain, it fades to transparent white and
	/// then calls noEffect. That callback checks the count again, so an effect added during the
	/// fade is not wiped. EventDelegate.Set replaces any earlier onFinished delegates on this
	/// tween.
	/// </summary>
	public void removeEffect(string effectName) {
		int index = -1;
		if (_effectNames != null &&
			(index = _effectNames.IndexOf(effectName)) >= 0) {
			_effectNames.RemoveAt(index);
			_effectColors.RemoveAt(index);

			if (index == 0) {
				Color color;
				bool needCallback = false;
				if (_effectNames.Count > 0) {
					color = _effectColors[0];
				} else {
					color = new Color(1f, 1f, 1f, 0f);
					needCallback = true;
				}
				TweenColor tc = TweenColor.Begin(effectSprite.gameObject, _effectTweenDuration, color);
				tc.ignoreTimeScale = false;
				if (needCallback) {
					EventDelegate.Set(tc.onFinished, 
					() => {
						if (_effectNames.Count == 0)
							noEffect();
					});
				}
			}
		}
	}
	#endregion Function - Chessman Effect

	#region Function - Chessman FX Manager
	/// <summary>
	/// Parents fx under this chessman and tracks it. Returns the same object for chaining.
	/// </summary>
	public GameObject addLoopingFx(GameObject fx) {
		fx.placeIn(transform);
		fxList.Add(fx);
		return fx;
	}
	/// <summary>
	/// Untracked objects are ignored. Tracked ones are moved back under the battlefield effect
	/// folder; they are not deactivated here.
	/// </summary>
	public void removeLoopingFx(GameObject fx) {
		if (fxList.Remove(fx)) {
			GamePlayManager gm = GamePlayManager.instance;
			fx.placeIn(gm.bf.effectFolder);
		}
	}
	#endregion Chessman FX Manager

	#region Function - Unit Combat
	/// <summary>
	/// combatData must hold a boolean "isCounter", because the unboxing cast throws when the key is
	/// missing. Counter and normal attacks run through separate coroutines, and both read
	/// "targetList".
	/// </summary>
	public IEnumerator combatFlow(IUnitCombat combat, Hashtable combatData) {
		if (((bool)combatData["isCounter"]) == true) {
			yield return StartCoroutine(coCounterFlow(combat, combatData));
		} else {
			yield return StartCoroutine(coCombatFlow(combat, combatData));
		}
		yield return null;
	}

	/// <summary>
	/// Returns null when the conditions disable combat or power is 0 or less. Each IUnitCombat's
	/// targets are filtered by modifyCombatTarget. Among the components that still have targets,
	/// one is chosen uniformly at random, and its list is written into data["targetList"]. Example:
	/// of three components, only #0 and #2 have targets, so combatIndexList is [0,2], and
	/// Random.Range(0,2) picks index 0 or 1, that is combats[0] or combats[2].
	/// </summary>
	public IUnitCombat getCombatComponent(Hashtable data) {
		if (cm.combatDisabled() || power <= 0f)
			return null;
		
		List<IUnitCombat> combats = getComponents<IUnitCombat>();

		if (combats != null && combats.Count > 0) {
			List<int> combatIndexList = new List<int>(combats.Count);
			List<List<Chessman>> possibleTargetListList = new List<List<Chessman>>(combats.Count);

			//get possible target list(for attack component, it's battlefield)
			List<Chessman> possibleTargetList;
			for (int i = 0, count = combats.Count; i < count; ++i) {
				possibleTargetList = combats[i].getTargetList(data);
				possibleTargetList = modifyCombatTarget(possibleTargetList);
				if (possibleTargetList != null && possibleTargetList.Count > 0) {
					combatIndexList.Add(i);
					possibleTargetListList.Add(possibleTargetList);
				}
			}

			if (combatIndexList.Count > 0) {
				int randomResult = UnityEngine.Random.Range(0, combatIndexList.Count);
				data["targetList"] = possibleTargetListList[randomResult];
				return combats[combatIndexList[randomResult]];
			}
		}
		return null;
	}

	/// <summary>
	/// Applies each target's wouldBeTarget result. A value of 1 collects the target as forced, -1
	/// removes it from the passed list in place, and any other value keeps it. If any target was
	/// collected, only those are returned, in reverse of their original order. The backward loop
	/// keeps RemoveAt from skipping entries. Example: results [0,1,-1] return just the second
	/// target.
	/// </summary>
	private List<Chessman> modifyCombatTarget(List<Chessman> targetList) {
		if (targetList == null || targetList.Count == 0)
			return targetList;

		List<Chessman> tauntTarget = new List<Chessman>();

		Chessman target;
		for (int i = targetList.Count - 1; i >= 0; --i) {
			target = targetList[i];
			switch (target.cm.wouldBeTarget()) {
				case 1:
				tauntTarget.Add(target);
				break;
				case -1:
				targetList.RemoveAt(i);
				break;
			}
		}

		if (tauntTarget.Count > 0)
			return tauntTarget;
		return targetList;
	}

	/// <summary>
	/// Choose counter attack component. It also provide count-attack targets
	/// </summary>
	/// <returns>
	/// Counter attack component. When no component can counter attack, It is null
	/// </returns>
	/// <param name="attacker">
	/// Attacker.
	/// </param>
	public IUnitCombat getCounterComponent(Hashtable data, Chessman attacker) {
		// getComponents returns a fresh list, so dropping non-counter components below does not
		// touch the component dictionary. Counter targets come straight from getCounterTargetList
		// and do not pass through modifyCombatTarget.
		if (cm.combatDisabled() || !cm.canCounterAttack())
			return null;

		List<IUnitCombat> combats = getComponents<IUnitCombat>();

		if (combats == null || combats.Count == 0)
			return null;

		//Remove used for attack component
		for (int i = combats.Count - 1; i >= 0; --i) {
			if (combats[i].isCounterCombat() == false) {
				combats.RemoveAt(i);
			}
		}


		//find counter targets
		List<int> combatIndexList = new List<int>(combats.Count);
		List<List<Chessman>> possibleTargetListList = new List<List<Chessman>>(combats.Count);

		List<Chessman> possibleTargetList;
		for (int i = 0, count = combats.Count; i < count; ++i) {
			possibleTargetList = combats[i].getCounterTargetList(attacker);
			if (possibleTargetList != null && possibleTargetList.Count > 0) {
				combatIndexList.Add(i);
				possibleTargetListList.Add(possibleTargetList);
			}
		}
		if (combatIndexList.Count > 0) {
			int randomResult =  UnityEngine.Random.Range(0, combatIndexList.Count);
			data["targetList"] = possibleTargetListList[randomResult];
			return combats[combatIndexList[randomResult]];
		}
		return null;
	}

	/// <summary>
	/// From targeted flow. When this chessman is target of combatFlow.
	/// </summary>
	/// <returns>The damage.</returns>
	/// <param name="attackerPosition">Attacker position.</param>
	/// <param name="damageData">Damage data.</param>
	public IEnumerator takeDamage(Vector3 attackerPosition, Hashtable damageData) {
		GamePlayManager gm = GamePlayManager.instance;

		Vector3 offset = Vector3.zero;
		if (attackerPosition != Vector3.zero)
			offset = _getUnderAttackOffset(attackerPosition, gm.bf.pointToLocalPosition(point));

		// The conditions may hand back another hashtable, and the rest of the method, including
		// the death queue and the event, uses the returned one.
		damageData = cm.lateModifyDamage(damageData);

		bool isMiss = (bool)damageData["isMiss"];
		float damage = (float)damageData["power"];
		float criticalDamage = (float)damageData["critical"];

		GamePlayNumber number;
		if (isMiss) {
			damage = 0f;
			number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Damage);
			number.label.text = "MISS";
		} else {
			number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Damage);
			number.label.text = string.Format("{0}", damage);
		}
		number.transform.localPosition = gm.bf.pointToLocalPosition(point);
		number.jump();

		if (criticalDamage > 0f) {
			damage += criticalDamage;
			number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Critical);
			number.label.text = string.Format("{0}", criticalDamage);
			number.transform.localPosition = gm.bf.pointToLocalPosition(point);
			number.jumpWithDelay(0.3f);
		}

		hp -= damage;

		//In combatFlow. Death flow should be in 'didDie' event.
		//since unit dead and generate another unit.
		//which making more difficult to skill to take damage
		if (hp == 0)
			gm.deadFlow.addDeadChessman(this, damageData);

		// A plain miss with no critical ends here, with no DidTakeDamage event and no hit
		// animation.
		if (isMiss && criticalDamage <= 0f)
			yield break;

		gm.eventCenter.pushEvent(ChessmanComponent.Type.DidTakeDamage, this, damageData);

		// Raised depth lasts until the animation's wait coroutine restores the default depths.
		movingDepth();
		yield return StartCoroutine(playSpriteFolderAnimation(underAttackAnimationName(offset)));
	}
	/// <summary>
	/// Not an iterator: it returns the other overload's coroutine directly. A null attacker, or one
	/// that is not in battle, gives no direction.
	/// </summary>
	public IEnumerator takeDamage(Chessman damageDirection, Hashtable damageData) {
		GamePlayManager gm = GamePlayManager.instance;
		if (damageDirection != null && damageDirection.inBattle) {
			return takeDamage(gm.bf.getLocalPositionByChessman(damageDirection), damageData);
		} else {
			return takeDamage(Vector3.zero, damageData);
		}
	}

	/// <summary>
	/// Order matters here. The piece shakes, the death effect spawns at its point, and it is parked
	/// at its camp's graveyard stack. DidDie data copies the attacker fields from the damage data.
	/// The piece then leaves the battlefield (hidden layout, castle released) before the unit
	/// controller drops it, LeaveBattlefield is pushed before DidDie, and the object is deactivated
	/// before the "death animation" notification.
	/// </summary>
	public IEnumerator deadFlow(Hashtable damageData) {
		GamePlayManager gm = GamePlayManager.instance;
		float duration = 0.5f;
		yield return StartCoroutine(gm.uiController.shakePosition(gameObject, duration));

		GameObject fx = gm.resourcePool.getNextObject("dead");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(point));
		
		Transform targetTransform;

		if (_camp == DCPlayer.Camp.Hero) {
			targetTransform = gm.heroGraveyardStack.transform;
		} else {
			targetTransform = gm.dungeonGraveyardStack.transform;
		}

		transform.parent = targetTransform;
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;
		
		Hashtable didDieData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidDie);
		
		didDieData["attacker"] = damageData["attacker"];
		didDieData["attackerAddon"] = damageData["attackerAddon"];
		didDieData["target"] = damageData["target"];
		didDieData["power"] = damageData["power"];
		didDieData["critical"] = damageData["critical"];
		didDieData["isMiss"] = damageData["isMiss"];
		didDieData["point"] = point;
		
		Hashtable leaveData = gm.eventCenter.defaultData(ChessmanComponent.Type.LeaveBattlefield);
		leaveData["chessman"] = this;
		leaveData["point"] = point;
		
		didLeaveBattlefield();
		gm.bf.unitController.removeUnit(point);
		
		gm.eventCenter.pushEvent(ChessmanComponent.Type.LeaveBattlefield, this, leaveData);
		gm.eventCenter.pushEvent(ChessmanComponent.Type.DidDie, this, didDieData);
		
		NGUITools.SetActiveSelf(gameObject, false);

		Dictionary<string, object> deathInfo = new Dictionary<string, object>();
		deathInfo.Add("target", this);
		deathInfo.Add("point", this.point);
		NotificationCenter.DefaultCenter().postNotification("death animation", null, deathInfo);
		yield return null;
	}

	/// <summary>
	/// The action animation runs with bResetDepth false, so the raised depth from attackingDepth
	/// holds through the 0.4 s ease-in scale to (3,3,2) and fade. The loop waits for the one-shot
	/// onFinished of the scale tween. The piece is then parked at its camp's graveyard with unit
	/// scale. Sprite folder alpha goes back to 1 so the piece is visible when shown again.
	/// LeaveBattlefield is pushed before the unit controller drops the piece.
	/// </summary>
	public IEnumerator sacrificeFlow() {
		GamePlayManager gm = GamePlayManager.instance;

		attackingDepth();
		GameObject fx = gm.resourcePool.getNextObject("sacrifice aura");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(point));

		yield return StartCoroutine(
			playSpriteFolderAnimation(attackAnimationName(Vector3.zero), false));

		yield return new WaitForSeconds(0.2f);

		float duration = 0.4f;
		bool animationDone = false;
		TweenScale tweenScale = DCTweenScale.Begin(gameObject, duration, new Vector3(3f, 3f, 2f));
		tweenScale.method = UITweener.Method.EaseIn;
		DCTweenAlpha.Begin(spriteFolder, duration, 0f);
		EventDelegate.Add(tweenScale.onFinished,
						  () => { animationDone = true; },
						  true);
		do {
			yield return null;
		}while (!animationDone);
			
		Transform targetTransform;
		
		if (_camp == DCPlayer.Camp.Hero) {
			targetTransform = gm.heroGraveyardStack.transform;
		} else {
			targetTransform = gm.dungeonGraveyardStack.transform;
		}
		
		transform.parent = targetTransform;
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;

		spriteFolder.GetComponent<UIWidget>().alpha = 1f;
		
		Hashtable leaveData = gm.eventCenter.defaultData(ChessmanComponent.Type.LeaveBattlefield);
		leaveData["chessman"] = this;
		leaveData["point"] = point;
		
		didLeaveBattlefield();
		
		gm.eventCenter.pushEvent(ChessmanComponent.Type.LeaveBattlefield, this, leaveData);
		gm.bf.unitController.removeUnit(point);
		
		NGUITools.SetActiveSelf(gameObject, false);

		yield return null;
	}

	/// <summary>
	/// Moves the piece outside the board with no effect and no events. Among the leave paths here
	/// it is the only one that sets inBattle false, which deactivates components and conditions and
	/// resets the order.
	/// </summary>
	public IEnumerator forceLeaveFlow() {
		GamePlayManager gm = GamePlayManager.instance;
		transform.parent = gm.outside.transform;
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;

		didLeaveBattlefield();
		gm.bf.unitController.removeUnit(point);
		inBattle = false;
		NGUITools.SetActiveSelf(gameObject, false);
		yield return null;
	}

	/// <summary>
	/// Runs only for a counter component that has a non-empty "targetList". For attack components
	/// with damage data, each entry passes through updateDamageData. An "alert" marker then shows
	/// 32 units up and right of the piece for 1 s before the action animation starts. After
	/// willActionDelay, continueAction gets the targets and damage data.
	/// </summary>
	IEnumerator coCounterFlow(IUnitCombat combat, Hashtable combatData) {
		if (combat.isCounterCombat() == false ||
			combatData["targetList"] == null)
			yield break;

		List<Chessman> combatTargets = combatData["targetList"] as List<Chessman>;

		if (combatTargets == null || combatTargets.Count == 0)
			yield break;

		GamePlayManager gm = GamePlayManager.instance;

		List<Hashtable> attackData
		= combat.getDamageData(combatTargets);

		if (combat.isAttackCombat() == true 
			&& attackData != null) {

			for (int i = 0, count = attackData.Count; i < count; ++i) {
				updateDamageData(attackData[i]);
			}

			GameObject exclamation = gm.resourcePool.getNextObject("alert");
			exclamation.placeIn(
				gm.bf.effectFolder, 
				gm.bf.pointToLocalPosition(point) + new Vector3(32, 32));
			exclamation.GetComponent<Animation>().Play("alert");
			yield return new WaitForSeconds(1f);
			NGUITools.SetActiveSelf(exclamation, false);

			combat.startActionAnimation(combatTargets);

			yield return new WaitForSeconds(combat.willActionDelay());
		} else {
			combat.startActionAnimation(combatTargets);
			yield return new WaitForSeconds(combat.willActionDelay());
		}

		yield return StartCoroutine(
			combat.continueAction(combatTargets, attackData)
		);
	}

	/// <summary>
	/// The component narrows the possible targets in "targetList" to its actual targets. For attack
	/// components, after the action delay, each target whose damage entry has a non-null "attacker"
	/// is asked for a counter component. A counter that exists is queued as a UnitCombat event with
	/// isCounter true, not run inline. attackData is indexed by target position, so it needs at
	/// least one entry per target, in the same order.
	/// </summary>
	IEnumerator coCombatFlow(IUnitCombat combat, Hashtable combatData) {
		//Find target
		List<Chessman> possibleTargetList = combatData["targetList"] as List<Chessman>;
		List<Chessman> combatTargets = combat.getCombatTargetList(possibleTargetList);

		if (combatTargets == null || combatTargets.Count == 0)
			yield break;

		GamePlayManager gm = GamePlayManager.instance;
		List<Hashtable> attackData
		= combat.getDamageData(combatTargets);

		if (combat.isAttackCombat() == true 
			&& attackData != null) {

			for (int i = 0, count = attackData.Count; i < count; ++i) {
				updateDamageData(attackData[i]);
			}

			combat.startActionAnimation(combatTargets);

			yield return new WaitForSeconds(combat.willActionDelay());

			for (int i = 0, count = combatTargets.Count; i < count; ++i) {
				if (attackData[i]["attacker"] != null) {
					Hashtable counterData = gm.eventCenter.defaultData(ChessmanComponent.Type.UnitCombat);
					counterData["isCounter"] = true;
					IUnitCombat counterCombat = combatTargets[i].getCounterComponent(counterData, this);
					if (counterCombat != null)
						gm.eventCenter.pushEvent(ChessmanComponent.Type.UnitCombat, counterCombat, counterData);
				}
			}
		} else {
			combat.startActionAnimation(combatTargets);
			yield return new WaitForSeconds(combat.willActionDelay());
		} 

		yield return StartCoroutine(
			combat.continueAction(combatTargets, attackData));
	}
	#endregion Function - Unit Combat

	#region Function - Skill
	/// <summary>
	/// Runs one outgoing damage entry through the condition manager's modifyDamage. The assignment
	/// only rebinds the parameter, so the caller keeps the hashtable object it passed in.
	/// </summary>
	private void updateDamageData(Hashtable attackData) {
		attackData = cm.modifyDamage(attackData);
	}
	#endregion Function - Skill

	#region Function - Battlefield
	/// <summary>
	/// Resets depth, switches to the battlefield layout with an order jump, refreshes the addon
	/// icon, and takes any castle at the piece's point.
	/// </summary>
	public void didEnterBattlefield() {
		GamePlayManager gm = GamePlayManager.instance;

		resetDepth();
		battlefieldLayout(true);
		updateAddonIcon();
		GamePlayCastle attackingCastle = null;
		if (gm.bf.castleController.tryGetCastle(point, out attackingCastle))
			attackingCastle.taken(this);
	}

	/// <summary>
	/// Hides the piece and releases any castle at its point. The death and sacrifice flows call it
	/// before the unit controller drops the point.
	/// </summary>
	public void didLeaveBattlefield() {
		GamePlayManager gm = GamePlayManager.instance;

		hiddenLayout();
		GamePlayCastle attackingCastle = null;
		if (gm.bf.castleController.tryGetCastle(point, out attackingCastle))
			attackingCastle.release();
	}
	#endregion Function - Battlefield

	#region Function - Battle
	/// <summary>
	/// A null piece is never an enemy; otherwise pieces with different camps are enemies.
	/// </summary>
	public bool isEnemy(Chessman otherChessman) {
		if (otherChessman == null)
			return false;
		return camp != otherChessman.camp;
	}
	#endregion Function - Battle

	#region Function - Chessman Core
	public void init(ChessmanData data, DCPlayer.Camp camp) {
		init(data, camp, null);
	}

	public void init(ChessmanData data, DCPlayer.Camp camp, IAddonSender sender) {
		//keep origin data for deck editting
		_chessmanData = data;

		// Writes the field directly, bypassing the property's Unit-only rule, so every type gets
		// its camp.
		_camp = camp;

		_id = data.id;
		_displayId = data.displayId;
		_nameKey = data.name;
		_atlas = data.atlas;
		_spriteName = data.sprite;
		_artist = data.artist;
		_description = data.description;
		_avatarName = data.avatarName;
		_ultimateName = data.ultimateName;
		// An empty or missing summon effect falls back to "drop".
		_summonEffect = (string.IsNullOrEmpty(data.summonEffect)) ? "drop" : data.summonEffect;

		_type = data.type;
		_hp = data.hp;
		_maxHp = data.maxHp;
		// The original hp is taken from maxHp, not from the current hp.
		_originalHp = data.maxHp;

		_power = data.power;
		_originalPower = data.originalPower;

		_sp = data.sp;
		_maxSp = data.maxSp;

		_limit = data.limit;
		_rankLimit = data.rankLimit;
		_rarity = data.rarity;
		_combatIcontype = data.combatIconType;
		_tag = data.tag;

		_order = -1;
		_orderNumber = -1;
		// Leaders show sp in hpLabel and other types show hp. Assigning through the setter applies
		// clamping and label colour. For sp the value is unchanged, so no jump plays.
		if (_type == ChessmanType.Leader) {
			hpLabel.text = string.Format("{0}", _sp);
			sp = _sp;
		} else {
			hpLabel.text = string.Format("{0}", _hp);
			hp = _hp;
		}
		powerLabel.text = string.Format("{0}", _power);

		// addComponent appends to the existing lists, so components from an earlier init stay
		// unless clearComponents ran first.
		if (data.components != null) {
			for (int i = 0; i < data.components.Length; i++) {
				addComponent(data.components[i], sender);
			}
		}
		
		_cm.init(this);
		if (data.conditions != null) {
			for (int i = 0, count = data.conditions.Length; i < count; ++i) {
				_cm.addCondition(data.conditions[i], sender);
			}
		}

		// Once the conditions are in, power and max hp are recomputed from the condition manager
		// and may differ from the data values.
		updatePower();
		updateMaxHp();

		if (_uiEventDelegate == null)
			_uiEventDelegate = gameObject.AddComponent<DCUIEventHandler>();

		resetDepth();
		noEffect();

		// Both state machines are built once and reused by later inits. Each init resets them to
		// nil and hidden, and the object ends inactive until a caller shows it.
		if (uiEventFsm == null) {
			uiEventFsm = new FSMProxy<Chessman>(this);

			uiEventFsm.addState("hand", new UIEventHandState());
			uiEventFsm.addState("detailOnly", new UIEventDetailOnlyState());
			uiEventFsm.addState("battlefield", new UIEventBattlefieldState());
		}
		uiEventFsm.changeStateToNil();
			
		if (layoutFsm == null) {
			layoutFsm = new FSMProxy<Chessman>(this);

			layoutFsm.addState("hidden", new HiddenLayoutState());
			layoutFsm.addState("battlefield", new BattlefieldLayoutState());
			layoutFsm.addState("willSacrifice", new BattlefieldWillSacrificeLayoutState());
			layoutFsm.addState("hand", new HandLayoutState());
			layoutFsm.addState("selected", new SelectedLayoutState());
			layoutFsm.addState("disabled", new DisabledLayoutState());
		}
		hiddenLayout();
		NGUITools.SetActiveSelf(gameObject, false);
	}

	/// <summary>
	/// Valid only after init has added the event handler component.
	/// </summary>
	public void setUIHandler(IUIEventHandler handler) {
		_uiEventDelegate.setHandler(handler);
	}
	#endregion Function - Chessman Core

	#region Function - Chessman Component
	/// <summary>
	/// data.name must name a ChessmanComponent subclass that Type.GetType can resolve. The list for
	/// a type is created on its first use. A component added in battle is activated at once unless
	/// it is Innate, and the addon icon is refreshed.
	/// </summary>
	public ChessmanComponent addComponent(ChessmanComponentData data, IAddonSender sender = null) {
		if (!_componentDictionary.ContainsKey(data.type) ||
			_componentDictionary[data.type] == null) {
			_componentDictionary.Add(data.type, new List<ChessmanComponent>());
		}

		ChessmanComponent cp = componentFolder.AddComponent(Type.GetType(data.name)) as ChessmanComponent;

		_componentDictionary[data.type].Add(cp);
		cp.onAdd(this, data, sender);
		if (_inBattle && data.type != ChessmanComponent.Type.Innate) {
			cp.activateComponent();
			updateAddonIcon();
		}
		return cp;
	}

	public bool removeComponent(ChessmanComponent component) {
		return removeComponent(component.getComponentType(), component, false);
	}

	public bool removeComponent(ChessmanComponent component, bool force) {
		return removeComponent(component.getComponentType(), component, force);
	}
	
	/// <summary>
	/// Returns false when the type has no list, the component is not in it, or it cannot be
	/// dispelled and force is false. It is deactivated only while in battle, then removed from the
	/// list and destroyed.
	/// </summary>
	public bool removeComponent(ChessmanComponent.Type componentType, ChessmanComponent component, bool force) {
		if (_componentDictionary.ContainsKey(componentType)) {
			int index = _componentDictionary[componentType].IndexOf(component);
			if (index < 0)
				return false;
			
			if (!force &&
				component.canBeDispelled() == false)
				return false;
			
			if (_inBattle) {
				component.deactivateComponent();
				updateAddonIcon();
			}

			_componentDictionary[componentType].RemoveAt(index);
			Destroy(component);
			return true;
		}
		return false;
	}

	public void clearComponents() {
		clearComponents(false);
	}

	/// <summary>
	/// The forced path deactivates and destroys every component, Innate ones included, whether or
	/// not the piece is in battle. The other path goes through removeComponent, so components that
	/// cannot be dispelled stay. It walks each list backward because removeComponent shrinks that
	/// same list.
	/// </summary>
	public void clearComponents(bool force) {
		if (force) {
			foreach (KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> kp in _componentDictionary) {
				for (int i = 0; i < kp.Value.Count; ++i) {
					kp.Value[i].deactivateComponent();
					Destroy(kp.Value[i]);
				}
				kp.Value.Clear();
			}
		} else {
			foreach (KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> kp in _componentDictionary) {
				for (int i = kp.Value.Count - 1; i >= 0 ; --i) {
					removeComponent(kp.Value[i], false);
				}
			}
		}
		updateAddonIcon();
	}

	/// <summary>
	/// Lists components first, grouped by type, and conditions after.
	/// </summary>
	public List<IAddon> getAllAddons() {
		List<IAddon> addOnList = new List<IAddon>();

		foreach (KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> kp in _componentDictionary) {
			addOnList.AddRange(kp.Value.ConvertAll<IAddon>(input => input));
		}

		List<Condition> cmList = _cm.getConditions();

		if (cmList != null)
			addOnList.AddRange(cmList.ConvertAll<IAddon>(input => input));

		return addOnList;
	}

	/// <summary>
	/// Maps T to a component type through ChessmanComponent.TypeMapping. Returns null when T is
	/// unmapped or no list exists for that type. Otherwise it returns a new list the caller may
	/// change freely. The cast throws if a stored component does not implement T.
	/// </summary>
	public List<T> getComponents<T>() {
		Type type = typeof(T);
		if (ChessmanComponent.TypeMapping.ContainsKey(type)) {
			ChessmanComponent.Type checkType = ChessmanComponent.TypeMapping[type];
			if (_componentDictionary.ContainsKey(checkType)) {
				int count = _componentDictionary[checkType].Count;
				List<T> retList = new List<T>(count);
				for (int i = 0; i < count; ++i) {
					retList.Add((T)((object)_componentDictionary[checkType][i]));
				}
				return retList;
			}
		}
		return null;
	}
	#endregion Function - Chessman Component

	#region Function - Battle
	/// <summary>
	/// Innate components are skipped here and in deactivateBattleComponents, so only addComponent's
	/// caller decides anything about them.
	/// </summary>
	private void activateBattleComponents() {
		foreach (KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> kp in _componentDictionary) {
			if (kp.Key == ChessmanComponent.Type.Innate)
				continue;
			for (int i = 0, count = kp.Value.Count; i < count; ++i) {
				kp.Value[i].activateComponent();
			}
		}
		_cm.activateConditions();
	}

	private void deactivateBattleComponents() {
		foreach (KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> kp in _componentDictionary) {
			if (kp.Key == ChessmanComponent.Type.Innate)
				continue;
			for (int i = 0, count = kp.Value.Count; i < count; ++i) {
				kp.Value[i].deactivateComponent();
			}
		}
		_cm.deactivateCondition();
	}
	#endregion Function - Battle

	#region Function - State Icon
	public void updateAddonIcon() {
		updateAddonIcon(0f, false);
	}

	/// <summary>
	/// Collects distinct non-empty icon names from components, then conditions, so two addons with
	/// the same icon count once. No names hides the icon. One name shows that icon. Two or more
	/// show "state multiple". The jump only plays when the chosen icon changes or force is set.
	/// </summary>
	public void updateAddonIcon(float iconJumpDelay, bool force) {
		List<string> addonNameList = new List<string>();
		string addonName;

		foreach (KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> kp in _componentDictionary) {
			for (int i = 0, count = kp.Value.Count; i < count; ++i) {
				addonName = kp.Value[i].getAddonIconName();
				if (!string.IsNullOrEmpty(addonName) && !addonNameList.Contains(addonName))
					addonNameList.Add(addonName);
			}
		}

		List<Condition> cmList = _cm.getConditions();
		if (cmList != null) {
			for (int i = 0, count = cmList.Count; i < count; ++i) {
				addonName = cmList[i].getAddonIconName();
				if (!string.IsNullOrEmpty(addonName) && !addonNameList.Contains(addonName))
					addonNameList.Add(addonName);
			}
		}

		string updateTargetIcon = null;

		if (addonNameList.Count == 0) {
			_currentStateIcon = null;
			NGUITools.SetActiveSelf(addonIcon.gameObject, false);
			addonIcon.enabled = false;
			return;
		} else if (addonNameList.Count == 1) {
			updateTargetIcon = addonNameList[0];
		} else {
			updateTargetIcon = "state multiple";
		}
		
		if (force || updateTargetIcon != _currentStateIcon) {
			_currentStateIcon = updateTargetIcon;
			addonIcon.spriteName = _currentStateIcon;
			jumpObject(addonIcon.gameObject, iconJumpDelay);
		}
		NGUITools.SetActiveSelf(addonIcon.gameObject, true);
		addonIcon.enabled = true;
	}
	#endregion State Icon

	#region Function - Temp Folder
	/// <summary>
	/// Destroys every ChessmanComponent on the temp folder object.
	/// </summary>
	public void clearTempFolder() {
		ChessmanComponent[] cpArray = tempFolder.GetComponents<ChessmanComponent>();
		if (cpArray != null) {
			for (int i = cpArray.Length - 1; i >= 0; --i) {
				Destroy(cpArray[i]);
			}
			Array.Clear(cpArray, 0, cpArray.Length);
		}
	}
	#endregion Function - Temp Folder

	#region UI Function
	/// <summary>
	/// Leaves every UI event state, so no state's handler stays installed.
	/// </summary>
	public void uiEventDisabled() {
		uiEventFsm.changeStateToNil();
	}

	public void uiEventHand() {
		uiEventFsm.changeState("hand");
	}

	public void uiEventDetailOnly() {
		uiEventFsm.changeState("detailOnly");
	}

	public void uiEventBattlefield() {
		uiEventFsm.changeState("battlefield");
	}
	#endregion UI Function

	#region Layout Function
	public void hiddenLayout() {
		layoutFsm.changeState("hidden");
	}

	public void handLayout() {
		layoutFsm.changeState("hand");
	}

	/// <summary>
	/// Callers that only refresh the layout, such as the camp setter, pass false to skip the order
	/// jump.
	/// </summary>
	public void battlefieldLayout(bool shouldJumpOrder = true) {
		layoutFsm.changeState("battlefield");
		if (shouldJumpOrder)
			jumpOrder(0f);
	}

	public void willSacrificeLayout() {
		layoutFsm.changeState("willSacrifice");
	}

	public void selectedLayout() {
		layoutFsm.changeState("selected");
	}

	public void disabledLayout() {
		layoutFsm.changeState("disabled");
	}

	/// <summary>
	/// Same frame sizes and label places as DisplayChessman: 128 pixels by default, 64 and 88 in
	/// lists and dialogs.
	/// </summary>
	public void resizeDefault() {
		resize(128, 115, -39, -40, 43, -40, 30);
	}

	public void resize64() {
		resize(64, 56, -20, -21, 22, -21, 15);
	}

	public void resize88() {
		resize(88, 78, -27, -28, 30, -28, 20);
	}

	/// <summary>
	/// The order label carries the text, as DisplayChessman's mask label does.
	/// </summary>
	public void setLabel(string label, Color color) {
		// Reuses the order label, so the order setter or the orderNumber getter may later
		// overwrite this text or colour.
		orderLabel.text = label;
		orderLabel.color = color;
		orderLabel.enabled = true;
	}

	public void clearLabel() {
		orderLabel.enabled = false;
	}

	/// <summary>
	/// Border and mask follow the frame size; the sprite is smaller to sit inside the border.
	/// </summary>
	private void resize(int size, int spriteSize, int leftX, int leftY, int rightX, int rightY, int fontSize) {
		sprite.width = sprite.height = spriteSize;
		border.width = border.height = size;
		maskSprite.width = maskSprite.height = size;
		powerLabel.fontSize = hpLabel.fontSize = fontSize;
		// The power label takes the left position and the hp label the right. resizeDefault, for
		// example, puts power at (-39,-40) and hp at (43,-40) with font size 30.
		powerLabel.transform.localPosition = new Vector3(leftX, leftY);
		hpLabel.transform.localPosition = new Vector3(rightX, rightY);
	}
	#endregion Layout Function

	#region State Class
	#region UIEventHandState
	/// <summary>
	/// Installs a hand-piece handler on enter and clears the handler on exit, as do the other two
	/// UI event states with their own handlers.
	/// </summary>
	private class UIEventHandState : FSMState<Chessman> {
		public void enter(Chessman owner) {
			owner.setUIHandler(new UEHHandChessman(owner));
		}
		
		public void update(Chessman owner) { }
		
		public void exit(Chessman owner) {
			owner.setUIHandler(null);
		}
	}
	#endregion UIEventHandState
	#region UIEventDetailOnlyState
	private class UIEventDetailOnlyState : FSMState<Chessman> {
		public void enter(Chessman owner) {
			owner.setUIHandler(new UEHHandDetailOnly(owner));
		}
		
		public void update(Chessman owner) { }
		
		public void exit(Chessman owner) {
			owner.setUIHandler(null);
		}
	}
	#endregion UIEventDetailOnlyState
	#region UIEventBattlefieldState
	private class UIEventBattlefieldState : FSMState<Chessman> {
		public void enter(Chessman owner) {
			owner.setUIHandler(new UEHBattlefieldChessman(owner));
		}
		
		public void update(Chessman owner) { }
		
		public void exit(Chessman owner) {
			owner.setUIHandler(null);
		}
	}
	#endregion UIEventBattlefieldState

	#region HiddenLayoutState
	/// <summary>
	/// Disables every widget and deactivates the sprite folder. Exit reactivates the folder, so the
	/// next layout state can show it.
	/// </summary>
	private class HiddenLayoutState : FSMState<Chessman> {
		public void enter(Chessman owner) {
			owner.sprite.enabled = false;
			owner.border.enabled = false;
			owner.addonIcon.enabled = false;
			owner.orderLabel.enabled = false;
			owner.powerLabel.enabled = false;
			owner.hpLabel.enabled = false;
			owner.effectSprite.enabled = false;
			owner.maskSprite.enabled = false;
			NGUITools.SetActiveSelf(owner.spriteFolder, false);
		}

		public void update(Chessman owner) { }

		public void exit(Chessman owner) {
			NGUITools.SetActiveSelf(owner.spriteFolder, true);
		}
	}
	#endregion HiddenLayoutState
	#region BattlefieldLayoutState
	/// <summary>
	/// Leaders get the "Leader sp" border with only hpLabel, which holds sp. Other types get the
	/// full unit border with order, power and hp. The addon icon is left to updateAddonIcon.
	/// </summary>
	private class BattlefieldLayoutState : FSMState<Chessman> {
		public void enter(Chessman owner) {
			owner.sprite.enabled = true;
			owner.border.enabled = true;
			if (owner.type == ChessmanType.Leader) {
				owner.border.spriteName = "border "+ owner.camp +" Leader sp";
				owner.orderLabel.enabled = false;
				owner.powerLabel.enabled = false;
				owner.hpLabel.enabled = true;
			} else {
				owner.border.spriteName = "border "+ owner.camp +" Unit power hp order";
				owner.orderLabel.enabled = true;
				owner.powerLabel.enabled = true;
				owner.hpLabel.enabled = true;
			}
			owner.effectSprite.enabled = true;
			owner.maskSprite.enabled = false;
		}

		public void update(Chessman owner) { }

		public void exit(Chessman owner) { }
	}
	#endregion BattlefieldLayoutState
	#region BattlefieldWillSacrificeLayoutState
	/// <summary>
	/// Always uses the unit border, turns the mask on, and plays the "will sacrifice chessman"
	/// animation. Exit restores the default depths and tweens the sprite folder back over 0.1 s,
	/// which also stops the animation.
	/// </summary>
	private class BattlefieldWillSacrificeLayoutState : FSMState<Chessman> {
		public void enter(Chessman owner) {
			owner.sprite.enabled = true;
			owner.border.spriteName = "border "+ owner.camp +" Unit power hp order";
			owner.border.enabled = true;
			owner.orderLabel.enabled = true;
			owner.powerLabel.enabled = true;
			owner.hpLabel.enabled = true;
			owner.effectSprite.enabled = true;
			owner.maskSprite.enabled = true;

			owner.playSpriteFolderAnimation("will sacrifice chessman", null);
		}

		public void update(Chessman owner) { }

		public void exit(Chessman owner) {
			owner.resetDepth();
			owner.revertSpriteFolder(0.1f);
		}
	}
	#endregion BattlefieldWillSacrificeLayoutState
	#region HandLayoutState
	/// <summary>
	/// No labels for leaders and items, power and hp for units. The addon icon is turned off for
	/// units and items but left as it was for leaders.
	/// </summary>
	private class HandLayoutState : FSMState<Chessman> {
		public void enter(Chessman owner) {
			owner.sprite.enabled = true;
			owner.border.enabled = true;
			owner.orderLabel.enabled = false;
			if (owner.type == ChessmanType.Leader) {
				owner.border.spriteName = "border "+ owner.camp +" Leader";
				owner.powerLabel.enabled = false;
				owner.hpLabel.enabled = false;
			} else if (owner.type == ChessmanType.Unit) {
				owner.border.spriteName = "border "+ owner.camp +" Unit power hp";
				owner.addonIcon.enabled = false;
				owner.powerLabel.enabled = true;
				owner.hpLabel.enabled = true;
			} else {
				owner.border.spriteName = "border "+ owner.camp +" Item";
				owner.addonIcon.enabled = false;
				owner.powerLabel.enabled = false;
				owner.hpLabel.enabled = false;
			}
			owner.effectSprite.enabled = false;
			owner.maskSprite.enabled = false;
		}

		public void update (Chessman owner) { }

		public void exit(Chessman owner) { }
	}
	#endregion HandLayoutState
	#region SelectedLayoutState
	/// <summary>
	/// Same widget choices as the hand layout except that leaders show sp. The "selected" animation
	/// is undone on exit, as in the sacrifice state.
	/// </summary>
	private class SelectedLayoutState : FSMState<Chessman> {
		public void enter(Chessman owner) {
			owner.sprite.enabled = true;
			owner.border.enabled = true;
			owner.orderLabel.enabled = false;
			if (owner.type == ChessmanType.Leader) {
				owner.border.spriteName = "border "+ owner.camp +" Leader sp";
				owner.powerLabel.enabled = false;
				owner.hpLabel.enabled = true;
			} else if (owner.type == ChessmanType.Unit) {
				owner.border.spriteName = "border "+ owner.camp +" Unit power hp";
				owner.addonIcon.enabled = false;
				owner.powerLabel.enabled = true;
				owner.hpLabel.enabled = true;
			} else {
				owner.border.spriteName = "border "+ owner.camp +" Item";
				owner.addonIcon.enabled = false;
				owner.powerLabel.enabled = false;
				owner.hpLabel.enabled = false;
			}
			owner.effectSprite.enabled = false;
			owner.maskSprite.enabled = false;

			owner.playSpriteFolderAnimation("selected", null);
		}

		public void update (Chessman owner) { }

		public void exit(Chessman owner) {
			owner.resetDepth();
			owner.revertSpriteFolder(0.1f);
		}
	}
	#endregion SelectedLayoutState
	#region DisabledLayoutState
	/// <summary>
	/// Same widget choices as the selected layout, with no animation, plus the mask sprite set to
	/// "chessman disabled".
	/// </summary>
	private class DisabledLayoutState : FSMState<Chessman> {
		public void enter(Chessman owner) {
			owner.sprite.enabled = true;
			owner.border.enabled = true;
			owner.orderLabel.enabled = false;
			if (owner.type == ChessmanType.Leader) {
				owner.border.spriteName = "border "+ owner.camp +" Leader sp";
				owner.powerLabel.enabled = false;
				owner.hpLabel.enabled = true;
			} else if (owner.type == ChessmanType.Unit) {
				owner.border.spriteName = "border "+ owner.camp +" Unit power hp";
				owner.addonIcon.enabled = false;
				owner.powerLabel.enabled = true;
				owner.hpLabel.enabled = true;
			} else {
				owner.border.spriteName = "border "+ owner.camp +" Item";
				owner.addonIcon.enabled = false;
				owner.powerLabel.enabled = false;
				owner.hpLabel.enabled = false;
			}
			owner.effectSprite.enabled = false;
			owner.maskSprite.enabled = true;
			owner.maskSprite.spriteName = "chessman disabled";
		}

		public void update(Chessman owner) { }
		
		public void exit(Chessman owner) { }
	}
	#endregion DisabledLayoutState
	#endregion State Class
}

// Type
partial class Chessman {
	/// <summary>
	/// Only Unit pieces accept camp changes, only Leaders show sp, and every other type uses the
	/// item border in the hand, selected and disabled layouts.
	/// </summary>
	public enum ChessmanType {
		Unit,
		Item,
		Leader,
		
		Undefined
	}

	/// <summary>
	/// Copied from the data in init and exposed as combatType; nothing in this class reads it.
	/// </summary>
	public enum CombatIconType {
		Near,
		Cross1,
		Cross2,
		Cross4,
		Remote,
		Global,
		X1,
		X2,
		X4,
		Special,

		Undefined,
	}
}

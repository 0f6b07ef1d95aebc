/*
 * Represents a castle that a chessman can hold. It gives keep scores to the current holder and
 * lose scores to the camp that held it at the last saveHolderCamp call. taken and release play the
 * take castle clip forward or backward and raise or restore sprite depth, but only when the style
 * is not None. init places the sprite and sets the style, so it is needed before use.
 */
using UnityEngine;
using System.Collections;

public class GamePlayCastle : DCBase {
	public enum Style {
		None = 0,
		Castle0 = 1,
		Castle1 = 2,
		Castle2 = 3,
		Castle3 = 4,
	}

	public UISprite sprite;
	public float heroKeepScore = 0;
	public float heroLoseScore = 0;
	public float dungeonKeepScore = 0;
	public float dungeonLoseScore = 0;
	public Vector3 point;
	public Chessman takenBy = null;

	Style _style;
	/// <summary>
	/// _hasHolder and _holderCamp form a snapshot taken by saveHolderCamp, which getLoseScore
	/// compares against takenBy.
	/// </summary>
	bool _hasHolder = false;
	DCPlayer.Camp _holderCamp;

	public void resetDepth() {
		sprite.depth = 0;
	}
	
	public void movingDepth() {
		sprite.depth = 16;
	}
	
	public void takenDepth() {
		sprite.depth = 16;
	}

	public void taken(Chessman takingChessman) {
		// Repeated calls with the same chessman do nothing, so the clip does not restart.
		if (takenBy != takingChessman) {
			takenBy = takingChessman;
			if (_style != Style.None) {
				takenDepth();
				sprite.GetComponent<Animation>().Stop();
				sprite.GetComponent<Animation>()["take castle"].speed = 1;
				sprite.GetComponent<Animation>().CrossFade("take castle");
			}
		}
	}
	
	public void release() {
		takenBy = null;
		if (_style != Style.None) {
			StartCoroutine(coRelease());
		}
	}

	public void init(CastleData data) {
		init(data.heroKeepScore, data.heroLoseScore, data.dungeonKeepScore, data.dungeonLoseScore, data.style, data.point); 
	}

	public void saveHolderCamp() {
		if (takenBy != null) {
			_hasHolder = true;
			_holderCamp = takenBy.camp;
		} else {
			_hasHolder = false;
		}
	}
	
	public float getHeroKeepScore() {
		if (takenBy != null && takenBy.camp == DCPlayer.Camp.Hero) {
			// The score comes from the holder's cm.getKeepScore applied to heroKeepScore; it is 0
			// when the castle is empty or held by Dungeon.
			return takenBy.cm.getKeepScore(heroKeepScore);
		}
		return 0;
	}
	
	public float getDungeonKeepScore() {
		if (takenBy != null && takenBy.camp == DCPlayer.Camp.Dungeon) {
			return takenBy.cm.getKeepScore(dungeonKeepScore);
		}
		return 0;
	}

	public float[] getLoseScore() {
		// Null means no loss: either nobody held the castle at the snapshot or the same camp still
		// holds it. Otherwise index 0 is the hero loss and index 1 the dungeon loss; for example,
		// a saved Hero holder with the castle now empty gives [heroLoseScore, 0].
		if (!_hasHolder) {
			return null;
		}
		
		if (takenBy != null && takenBy.camp == _holderCamp) {
			return null;
		}
		
		float[] result = new float[2];
		if (_holderCamp == DCPlayer.Camp.Hero) {
			result[0] = heroLoseScore;
			result[1] = 0;
		} else {
			result[0] = 0;
			result[1] = dungeonLoseScore;
		}
		return result;
	}

	public void init(float hKeepScore, float hLoseScore, float dKeepScore, float dLoseScore, Style style, Vector3 p) {
		sprite.gameObject.placeIn(transform, Vector3.zero);
		heroKeepScore = hKeepScore;
		heroLoseScore = hLoseScore;
		dungeonKeepScore = dKeepScore;
		dungeonLoseScore = dLoseScore;
		point = p;
		setStyle(style);
		resetDepth();
	}
	
	public void setStyle(Style style) {
		switch (style) {
		case Style.Castle0:
			sprite.spriteName = "castle 0";
			sprite.enabled = true;
			break;
		case Style.Castle1:
			sprite.spriteName = "castle 1";
			sprite.enabled = true;
			break;
		case Style.Castle2:
			sprite.spriteName = "castle 2";
			sprite.enabled = true;
			break;
		case Style.Castle3:
			sprite.spriteName = "castle 3";
			sprite.enabled = true;
			break;
		// None and any unlisted value hide the sprite.
		default:
			sprite.spriteName = string.Empty;
			sprite.enabled = false;
			break;
		}
		
		_style = style;
	}
	
	public Style getStyle() {
		return _style;
	}

	IEnumerator coRelease() {
		// Starting at the clip's end with speed -1 plays take castle backwards, and depth returns
		// to 0 only after it finishes.
		sprite.GetComponent<Animation>()["take castle"].time = sprite.GetComponent<Animation>()["take castle"].length;
		sprite.GetComponent<Animation>()["take castle"].speed = -1;
		sprite.GetComponent<Animation>().Play("take castle");
		yield return waitForAnimation(sprite.GetComponent<Animation>());
		resetDepth();
	}
}

/*
 * Fires a volley of projectiles at enemies, both when its own chessman enters the battlefield
 * alive and, through SelfDieListener, when it dies. perform chooses targets with getBulletTargets.
 * performAnimation then fans the projectiles out into a ring, spins the unfired ones with
 * rotateBullets, and launches the closest free one at each target through shotBullet. fireFlag is
 * the state those coroutines share: an entry turns true when its projectile is launched, and
 * clearing and nulling the list ends the rotation loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagicMissile : SelfDieListener, IDidEnterBattlefield {
	/// <summary>
	/// Both values can be overridden by the "number" and "damage" params in onAdd. bulletNumber
	/// sets how many projectiles are requested from the pool and the upper limit on how many
	/// targets are picked.
	/// </summary>
	int bulletNumber = 10;
	float damage = 1;

	/// <summary>
	/// Holds one flag per projectile, set to true once that projectile is fired. It exists only
	/// while performAnimation runs.
	/// </summary>
	List<bool> fireFlag;

	public override bool canBeDispelled()
	{
		return true;
	}
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		if (_componentData.param != null) {
			var param = _componentData.param;
			if (param.ContainsKey("number"))
				bulletNumber = int.Parse(param["number"]);
			if (param.ContainsKey("damage"))
				damage = float.Parse(param["damage"]);
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_magic_missile_title").Replace("{num}", bulletNumber.ToString());
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_magic_missile_desc").Replace("{num}", bulletNumber.ToString())
			.Replace("{damage}", damage.ToString());
	}
	
	public override string getAddonIconName() {
		return null;
	}

	public override IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;
		if (e.type == ChessmanComponent.Type.DidEnterBattlefield) {
			Chessman c = e.sender as Chessman;
			if (c == _chessman && _chessman.hp > 0) {
				yield return StartCoroutine(perform(gm, e));
			} else {
				yield return null;
			}
		} else {
			// DidDie events go to SelfDieListener, which calls perform for this chessman's own
			// death.
			yield return gm.StartCoroutine(base.onReceiveEvent(e));
		}
	}

	protected override void _activate() {
		// Calling base keeps the DidDie and death-animation subscriptions alongside the
		// battlefield one.
		base._activate();
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
	}

	protected override void _deactivate() {
		base._deactivate();
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
	}
	
	protected override GameObject getDeadFx (GamePlayManager gm)
	{
		return null;
	}
	
	protected override IEnumerator perform(GamePlayManager gm, GPEvent e) {
		List<Chessman> targets = getBulletTargets(
			gm, gm.getPlayer(_chessman.camp).againstCamp, _chessman, this, bulletNumber, damage);
		if (targets == null || targets.Count <= 0) yield break;

		yield return new WaitForSeconds(.5f);
		List<GameObject> bullets = gm.resourcePool.getNextObject("plasma ball", bulletNumber);
		yield return gm.StartCoroutine(performAnimation(gm, bullets, targets));

		yield return null;
	}

	IEnumerator performAnimation(GamePlayManager gm, List<GameObject> bullets, List<Chessman> targets) {
		Vector3 initPosition = gm.bf.pointToLocalPosition(_chessman.point);
		Vector3 worldInitPosition;
		// When the chessman is inactive, a temporary object is placed at its local point under the
		// unit folder to supply the world position that rotation needs, and it is destroyed
		// straight away.
		if (NGUITools.GetActive(_chessman.gameObject))
			worldInitPosition = _chessman.transform.position;
		else {
			GameObject o = new GameObject();
			o.transform.parent = gm.bf.unitFolder;
			o.transform.localScale = Vector3.one;
			o.transform.localPosition = initPosition;
			worldInitPosition = o.transform.position;
			GameObject.Destroy(o);
		}

		for (int i = 0; i < bullets.Count; ++i) {
			bullets[i].placeIn(gm.bf.effectFolder, initPosition);
		}
		// Projectiles are spaced evenly on a circle of radius 100. With 10 projectiles, each sits
		// 2π/10 ≈ 0.63 radians, or 36 degrees, from the next.
		float avgDegree = 2 * Mathf.PI / bullets.Count;
		float radius = 100;
		float durationStep1 = .5f;
		for (int i = 0; i < bullets.Count; ++i) {
			Vector3 nextPosition = initPosition;
			float degree = avgDegree * i;
			nextPosition += new Vector3(Mathf.Cos(degree) * radius, Mathf.Sin(degree) * radius);
			DCTweenPosition.Begin(bullets[i], durationStep1, nextPosition);
		}
		yield return new WaitForSeconds(durationStep1 + .1f);
		fireFlag = new List<bool>(bullets.Count);
		for (int i = 0; i < bullets.Count; ++i) {
			fireFlag.Add(false);
		}
		// This coroutine is not awaited, so rotation runs alongside firing and stops once fireFlag
		// is cleared below.
		gm.StartCoroutine(rotateBullets(bullets, worldInitPosition));

		float delay = .1f;
		WaitForSeconds wait = new WaitForSeconds(delay);
		int index = 0;
		int nearIndex;
		// Every target except the last is fired without waiting, 0.1 seconds apart. Only the last
		// shot is awaited, so the method continues once that shot's damage resolves, while earlier
		// shots on longer flights may still be travelling.
		while (index < targets.Count - 1) {
			nearIndex = getClosestBullet(targets[index], bullets);
			fireFlag[nearIndex] = true;
			gm.StartCoroutine(shotBullet(gm, targets[index], bullets[nearIndex], initPosition));
			yield return wait;
			++index;
		}
		nearIndex = getClosestBullet(targets[index], bullets);
		fireFlag[nearIndex] = true;
		yield return gm.StartCoroutine(shotBullet(gm, targets[index], bullets[nearIndex], initPosition));

		fireFlag.Clear();
		fireFlag = null;
		for (int i = 0; i < bullets.Count; ++i) {
			if (NGUITools.GetActive(bullets[i]))
				bullets[i].GetComponent<ParticleSystem>().Stop();
		}
		bullets.Clear();
		targets.Clear();

		yield return null;
	}

	IEnumerator rotateBullets(List<GameObject> bullets, Vector3 center) {
		float rotateSpeed = 60;
		// Each unfired projectile orbits the caster's world position at 60 degrees per second
		// about Vector3.back.
		while (fireFlag != null && fireFlag.Count > 0) {
			for (int i = 0; i < bullets.Count; ++i) {
				if (!fireFlag[i]) {
					bullets[i].transform.RotateAround(center, Vector3.back, rotateSpeed * Time.deltaTime);
				}
			}
			yield return null;
		}
	}

	IEnumerator shotBullet(GamePlayManager gm, Chessman target, GameObject bullet, Vector3 initPosition) {
		Vector3 destination = gm.bf.pointToLocalPosition(target.point);
		float speed = 480;
		// At 480 units per second, a 240 unit straight-line gap gives a 0.5 second flight, and the
		// curved path uses that same time.
		float duration = Vector3.Distance(bullet.transform.localPosition, destination) / speed;
		Vector3[] path = new Vector3[3];
		path[0] = bullet.transform.localPosition;
		path[2] = destination;
		// The middle waypoint pushes outward from the caster by half the projectile's offset. For
		// example, a projectile at initPosition + (100, 0) curves through initPosition + (150, 0)
		// on its way to the target.
		Vector3 n = path[0] + (path[0] - initPosition) * .5f;
		path[1] = n;
		Hashtable param = new Hashtable();
		param["position"] = destination;
		param["path"] = path;
		param["time"] = duration;
		param["easetype"] = iTween.EaseType.linear;
		param["islocal"] = true;
		param["movetopath"] = false;
		iTween.MoveTo(bullet, param);
		yield return new WaitForSeconds(duration);
		bullet.GetComponent<ParticleSystem>().Stop();
		GameObject fx = gm.resourcePool.getNextObject("hit");
		fx.placeIn(gm.bf.effectFolder, destination);
		Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
		damageData["power"] = damage;
		yield return gm.StartCoroutine(target.takeDamage(bullet.transform.localPosition, damageData));
	}

	int getClosestBullet(Chessman target, List<GameObject> bullets) {
		Vector3 targetPosition = target.transform.localPosition;
		// Returns -1 when no active, unfired projectile remains.
		int ret = -1;
		float dist = float.MaxValue;
		for (int i = 0; i < bullets.Count; ++i) {
			if (NGUITools.GetActive(bullets[i]) && !fireFlag[i]) {
				float v = Vector3.Distance(bullets[i].transform.localPosition, targetPosition);
				if (v < dist) {
					ret = i;
					dist = v;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Simulates the volley ahead of time. filter holds the predicted hp of each enemy and stays
	/// index-aligned with list because entries are removed from both together. Each pick subtracts
	/// the precalculated damage (power unless the hit misses, plus critical) from the chosen
	/// enemy's prediction, and enemies predicted to be dead stop being chosen. For example, one
	/// enemy at 2 hp with damage 1 and number 10 gets two picks, then the loop breaks.
	/// </summary>
	public static List<Chessman> getBulletTargets(GamePlayManager gm, DCPlayer.Camp enemyCamp, Chessman attacker, IAddon attackerAddon, int number, float damage) {
		List<Chessman> list = gm.bf.unitController.getChessmanList(
			enemyCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if (list == null) return null;
		List<Chessman> ret = new List<Chessman>(number);
		List<float> filter = new List<float>(list.Count);
		for (int i = 0; i < list.Count; ++i) {
			filter.Add(list[i].hp);
		}
		// The do-while body runs at least once, so any live enemy yields at least one target.
		do {
			for (int i = filter.Count - 1; i >= 0; --i) {
				if (filter[i] <= 0) {
					filter.RemoveAt(i);
					list.RemoveAt(i);
				} 
			}
			if (list.Count <= 0) break;
			int randIndex = Random.Range(0, list.Count);
			Chessman target = list[randIndex];
			ret.Add(target);
			--number;
			Hashtable data = gm.eventCenter.getDefaultDamageData(attacker, attackerAddon, target);
			data["power"] = damage;
			data = target.cm.preCalculateDamage(data);

			float d = 0;
			if (!((bool)data["isMiss"])) {
				d += (float)data["power"];
			}
			d += (float)data["critical"];
			
			filter[randIndex] -= d;
		} while (number > 0);

		return ret;
	}
}

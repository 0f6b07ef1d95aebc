/*
 * When its own chessman enters the battlefield alive, it strikes enemies with lightning in one of
 * two ways. onReceiveEvent asks PointMakeLine for the points of a line of length 3 through the
 * chessman. If the result is null, globalFlow hits every living enemy of the opposing camp, in
 * shuffled order, with globalPower. Otherwise lineFlow hits the living enemies on those points
 * with linePower, working outward from the chessman. Both flows keep a looping lightning effect on
 * the caster and last at least atLeastPlay seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Justice : ChessmanComponent, IDidEnterBattlefield {
	
	/// <summary>
	/// Damage power for the case where no line is made. It defaults to 1 and can be replaced from
	/// the component data in onAdd.
	/// </summary>
	private float globalPower = 1.0f;
	/// <summary>
	/// Damage power used when a line is made. It defaults to 2, can be overridden in onAdd, and is
	/// shown in the title and description.
	/// </summary>
	private float linePower = 2.0f;
	/// <summary>
	/// Minimum number of seconds each flow lasts. The attack loops pad their time up to this value,
	/// and an empty target list simply waits this long.
	/// </summary>
	private float atLeastPlay = 1.5f;
	
	public override bool canBeDispelled ()
	{
		return true;
	}
	
	public override string getBattleTitle ()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_justice_title").Replace("{linePower}", linePower.ToString());
	}
	
	public override string getBattleDescription ()
	{
		DCLocalization loc = DCLocalization.instance;
		string s = loc.Get("battleinfo_justice_desc");
		s = s.Replace("{globalPower}", globalPower.ToString());
		s = s.Replace("{linePower}", linePower.ToString());
		return s;
	}
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
		// Only keys present in param override the defaults. A value that float.Parse cannot read
		// throws here.
		if (_componentData!=null && _componentData.param!=null){
			Dictionary<string, string> param = _componentData.param;
			if (param.ContainsKey("globalPower")){
				globalPower = float.Parse(param["globalPower"]);
			}
			if (param.ContainsKey("linePower")){
				linePower = float.Parse(param["linePower"]);
			}
		}
	}
	
	public override string getAddonIconName ()
	{
		return null;
	}

	public override ChessmanComponent.Type getComponentType ()
	{
		return Type.DidEnterBattlefield;
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		Chessman c = e.sender as Chessman;
		// Reacts only to its own chessman's entry event, and only while that chessman still has hp
		// above 0.
		if (c==_chessman && _chessman.hp>0){
			GamePlayManager gm = GamePlayManager.instance;
			yield return new WaitForSeconds(0.5f);
			int lineLength = 3;
			Hashtable param = new Hashtable();
			param.Add("length", lineLength);
			IBattlefieldCondition lineChecker = new PointMakeLine();
			List<Vector3> points = lineChecker.getAllMatchPoints(gm, _chessman.point, param);
			// A null point list means no line of three was made, so the global strike is used
			// instead.
			if (points==null){
				yield return StartCoroutine(globalFlow(gm));
			}else{
				yield return StartCoroutine(lineFlow(gm, points));
			}
		}
		yield return null;
	}
	
	protected override void _activate ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidEnterBattlefield, this);
	}
	
	protected override void _deactivate ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
	}
	
	private IEnumerator globalFlow(GamePlayManager gm){
		List<Chessman> enemies = gm.bf.unitController.getChessmanList(gm.getPlayer(_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		// Dead enemies are removed walking backwards, so RemoveAt does not shift entries that are
		// still to be checked.
		for (int i=enemies.Count-1; i>=0; --i){
			if (enemies[i].hp<=0){
				enemies.RemoveAt(i);
			}
		}
		// fx
		GameObject lightning = gm.resourcePool.getNextObject("lightning loop");
		lightning.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
		if (enemies.Count==0){
			yield return new WaitForSeconds(atLeastPlay);
		}else{
			// randomize list
			for (int i=0; i<enemies.Count; ++i){
				int index = Random.Range(0, enemies.Count);
				Chessman e = enemies[i];
				enemies[i] = enemies[index];
				enemies[index] = e;
			}
			yield return StartCoroutine(attackEnemies(gm, enemies, globalPower));
		}
		lightning.GetComponent<ParticleSystem>().Stop();
	}
	
	private IEnumerator lineFlow(GamePlayManager gm, List<Vector3> points){
		// find chessman
		points.Sort(delegate (Vector3 x, Vector3 y) { return Vector3.Distance(_chessman.point, x).CompareTo(Vector3.Distance(_chessman.point, y)); });
		List<Chessman> enemies = new List<Chessman>();
		for (int i=0; i<points.Count; ++i){
			Chessman e;
			// Skips points where tryGetChessman finds nothing, units with hp at or below 0, and
			// units that are not enemies.
			if (gm.bf.unitController.tryGetChessman(points[i], out e, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill) && e.hp>0 && _chessman.isEnemy(e)){
				enemies.Add(e);
			}
		}
		// fx
		GameObject lightning = gm.resourcePool.getNextObject("lightning loop");
		lightning.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
		if (enemies.Count==0){
			yield return new WaitForSeconds(atLeastPlay);
		}else{
			yield return StartCoroutine(attackEnemiesNovaStyle(gm, enemies, linePower));
		}
		lightning.GetComponent<ParticleSystem>().Stop();
	}
	
	/// <summary>
	/// Hits one enemy every 0.4 seconds. takeDamage runs as its own coroutine, so the next hit does
	/// not wait for it to finish. Example: 2 enemies give a totalDelay of 0.8, so a further 0.7
	/// seconds pads the flow to 1.5. Four enemies give 1.6, so no padding is added.
	/// </summary>
	private IEnumerator attackEnemies(GamePlayManager gm, List<Chessman> enemies, float power){
		float delay = 0.4f, totalDelay = 0;
		WaitForSeconds waitForDelay = new WaitForSeconds(delay);
		// attack
		for (int i=0; i<enemies.Count; ++i){
			GameObject fx = gm.resourcePool.getNextObject("lightning circle");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(enemies[i].point));
			Hashtable h = gm.eventCenter.getDefaultDamageData(_chessman, this, enemies[i]);
			h["power"] = power;
			StartCoroutine(enemies[i].takeDamage(_chessman, h));
			totalDelay += delay;
			yield return waitForDelay;
		}
		if (totalDelay<atLeastPlay){
			yield return new WaitForSeconds(atLeastPlay-totalDelay);
		}
		yield return null;
	}
	
	/// <summary>
	/// Waits 0.3 seconds only when the distance grows, so enemies at the same distance are hit
	/// together. Example: distances 1, 1, 2 give a wait, two hits, another wait, then one hit. The
	/// totalDelay of 0.6 leaves 0.9 seconds of padding.
	/// </summary>
	private IEnumerator attackEnemiesNovaStyle(GamePlayManager gm, List<Chessman> enemies, float power){
		// attack
		float delay = 0.3f, totalDelay = 0, minDistance = 0;
		WaitForSeconds waitForDelay = new WaitForSeconds(delay);
		for (int i=0; i<enemies.Count; ++i){
			float d = Vector3.Distance(_chessman.point, enemies[i].point);
			if (d>minDistance){
				minDistance = d;
				totalDelay += delay;
				yield return waitForDelay;
			}
			GameObject fx = gm.resourcePool.getNextObject("lightning circle");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(enemies[i].point));
			Hashtable h = gm.eventCenter.getDefaultDamageData(_chessman, this, enemies[i]);
			h["power"] = power;
			StartCoroutine(enemies[i].takeDamage(_chessman, h));
		}
		if (totalDelay<atLeastPlay){
			yield return new WaitForSeconds(atLeastPlay-totalDelay);
		}
		yield return null;
	}
}

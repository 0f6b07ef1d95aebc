// Stands in for iTween, the tweening library: MoveTo, ShakePosition, PunchPosition and Stop.
// Each tween is an iTween component added to its target, working in its Update over game time
// (Time.deltaTime, or Time.unscaledDeltaTime with "ignoretimescale"), after "delay", over "time".
// MoveTo goes to "position" or along "path" (straight segments, at an even speed over the path's
// length; with "movetopath", the default, it first comes from where the object is to the path's
// start), in local space with "islocal". At each end (each loop end with looptype loop or pingPong)
// it calls the "oncomplete" method by name on "oncompletetarget" (default: the target) with
// "oncompleteparams", through SendMessage. Shake and punch are visual and end with the object back
// where it was. Stop removes the target's tweens.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInSine,
		easeOutSine,
		easeInOutBack
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong
	}

	enum Kind { Move, Shake, Punch }

	Kind m_Kind;
	float m_Time;
	float m_DelayLeft;
	bool m_RealTime;
	EaseType m_Ease;
	LoopType m_Loop;
	string m_OnComplete;
	bool m_HasCompleteTarget;
	GameObject m_CompleteTarget;
	object m_CompleteParams;

	// move
	bool m_Local;
	bool m_MoveToPath;
	Vector3[] m_PathArg;
	bool m_HasPosition;
	Vector3 m_PositionArg;
	Vector3[] m_Points;
	float[] m_Along;
	float m_Length;

	// shake and punch
	Vector3 m_Amount;
	Vector3 m_Origin;
	System.Random m_Noise;

	bool m_Started;
	bool m_Finished;
	bool m_Forward = true;
	float m_Elapsed;

	// -------- the calls --------

	public static void MoveTo(GameObject target, Hashtable args) {
		if (target == null) { Debug.LogError("iTween.MoveTo: the target is null"); return; }
		Hashtable a = Lower(args);
		StopKind(target, Kind.Move);
		iTween t = target.AddComponent<iTween>();
		t.m_Kind = Kind.Move;
		t.ReadCommon(a);
		t.m_Local = Bool(a, "islocal", false);
		t.m_MoveToPath = Bool(a, "movetopath", true);
		Vector3[] path = a["path"] as Vector3[];
		if (path != null && path.Length > 0) {
			t.m_PathArg = (Vector3[])path.Clone();
		} else if (a["position"] is Vector3) {
			t.m_HasPosition = true;
			t.m_PositionArg = (Vector3)a["position"];
		} else {
			Debug.LogWarning("iTween.MoveTo on " + target.name + ": no path and no position; it stays where it is");
		}
	}

	public static void ShakePosition(GameObject target, Hashtable args) {
		if (target == null) { Debug.LogError("iTween.ShakePosition: the target is null"); return; }
		Hashtable a = Lower(args);
		StopKind(target, Kind.Shake);
		StopKind(target, Kind.Punch);
		iTween t = target.AddComponent<iTween>();
		t.m_Kind = Kind.Shake;
		t.ReadCommon(a);
		t.m_Loop = LoopType.none;
		t.m_Amount = a["amount"] is Vector3 ? (Vector3)a["amount"] : Vector3.zero;
		t.m_Noise = new System.Random(1);
	}

	public static void PunchPosition(GameObject target, Vector3 amount, float time) {
		if (target == null) { Debug.LogError("iTween.PunchPosition: the target is null"); return; }
		StopKind(target, Kind.Shake);
		StopKind(target, Kind.Punch);
		iTween t = target.AddComponent<iTween>();
		t.m_Kind = Kind.Punch;
		t.ReadCommon(new Hashtable());
		t.m_Time = time;
		t.m_Amount = amount;
	}

	/// <summary>Removes every tween of the target at once; a shake or punch puts it back first.</summary>
	public static void Stop(GameObject target) {
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
	}

	static void StopKind(GameObject target, Kind kind) {
		foreach (iTween t in target.GetComponents<iTween>())
			if (t.m_Kind == kind) t.Dispose();
	}

	void Dispose() {
		if (m_Started && !m_Finished && m_Kind != Kind.Move) transform.localPosition = m_Origin;
		m_Finished = true;
		DestroyImmediate(this);
	}

	// -------- arguments --------

	static Hashtable Lower(Hashtable args) {
		Hashtable a = new Hashtable();
		if (args == null) return a;
		foreach (DictionaryEntry e in args) {
			string key = e.Key as string;
			if (key != null) a[key.ToLowerInvariant()] = e.Value;
		}
		return a;
	}

	void ReadCommon(Hashtable a) {
		m_Time = Float(a, "time", 1f);
		m_DelayLeft = Float(a, "delay", 0f);
		m_RealTime = Bool(a, "ignoretimescale", false);
		m_Ease = a["easetype"] is EaseType ? (EaseType)a["easetype"] : Parse(a["easetype"] as string, EaseType.linear);
		m_Loop = a["looptype"] is LoopType ? (LoopType)a["looptype"] : Parse(a["looptype"] as string, LoopType.none);
		m_OnComplete = a["oncomplete"] as string;
		m_HasCompleteTarget = a.ContainsKey("oncompletetarget");
		m_CompleteTarget = a["oncompletetarget"] as GameObject;
		m_CompleteParams = a["oncompleteparams"];
	}

	static float Float(Hashtable a, string key, float otherwise) {
		object v = a[key];
		if (v == null) return otherwise;
		try {
			return Convert.ToSingle(v, CultureInfo.InvariantCulture);
		} catch (Exception) {
			return otherwise;
		}
	}

	static bool Bool(Hashtable a, string key, bool otherwise) {
		return a[key] is bool ? (bool)a[key] : otherwise;
	}

	static T Parse<T>(string name, T otherwise) where T : struct {
		T value;
		return name != null && Enum.TryParse(name, true, out value) ? value : otherwise;
	}

	// -------- running --------

	void Update() {
		if (m_Finished) return;
		float dt = m_RealTime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!m_Started) {
			m_DelayLeft -= dt;
			if (m_DelayLeft > 0f) return;
			dt = -m_DelayLeft;
			Begin();
		}
		m_Elapsed += dt;
		if (m_Elapsed < m_Time) {
			Apply(m_Elapsed / m_Time);
			return;
		}

		// an end
		Apply(1f);
		if (m_Loop == LoopType.none) {
			m_Finished = true;
			if (m_Kind != Kind.Move) transform.localPosition = m_Origin;
			Destroy(this);
			Complete();
			return;
		}
		m_Elapsed = m_Time > 0f ? Mathf.Min(m_Elapsed - m_Time, m_Time) : 0f;
		if (m_Loop == LoopType.pingPong) m_Forward = !m_Forward;
		Complete();
	}

	void Begin() {
		m_Started = true;
		if (m_Kind != Kind.Move) {
			m_Origin = transform.localPosition;
			return;
		}
		Vector3 here = m_Local ? transform.localPosition : transform.position;
		if (m_PathArg != null) {
			int first = m_MoveToPath ? 1 : 0;
			m_Points = new Vector3[m_PathArg.Length + first];
			m_Points[0] = here;
			Array.Copy(m_PathArg, 0, m_Points, first, m_PathArg.Length);
		} else if (m_HasPosition) {
			m_Points = new Vector3[] { here, m_PositionArg };
		} else {
			m_Points = new Vector3[] { here };
		}
		m_Along = new float[m_Points.Length];
		for (int i = 1; i < m_Points.Length; i++)
			m_Along[i] = m_Along[i - 1] + Vector3.Distance(m_Points[i - 1], m_Points[i]);
		m_Length = m_Along[m_Points.Length - 1];
	}

	void Apply(float percent) {
		float p = m_Forward ? percent : 1f - percent;
		switch (m_Kind) {
		case Kind.Move:
			Vector3 at = PointAt(Ease(m_Ease, p));
			if (m_Local) transform.localPosition = at;
			else transform.position = at;
			break;
		case Kind.Shake:
			Vector3 shake = new Vector3(Noise() * m_Amount.x, Noise() * m_Amount.y, Noise() * m_Amount.z) * (1f - p);
			Offset(shake);
			break;
		case Kind.Punch:
			Offset(m_Amount * (Mathf.Sin(p * Mathf.PI * 3f) * (1f - p)));
			break;
		}
	}

	/// <summary>Puts the object at its origin moved by a world-space offset.</summary>
	void Offset(Vector3 worldOffset) {
		transform.localPosition = m_Origin;
		transform.position = transform.position + worldOffset;
	}

	float Noise() {
		return (float)(m_Noise.NextDouble() * 2.0 - 1.0);
	}

	/// <summary>The point at that share of the path's length; below 0 or above 1 it runs on past the ends.</summary>
	Vector3 PointAt(float share) {
		int last = m_Points.Length - 1;
		if (last == 0 || share == 0f) return m_Points[0];
		if (share == 1f) return m_Points[last];
		float d = share * m_Length;
		for (int i = 0; i < last; i++) {
			float segment = m_Along[i + 1] - m_Along[i];
			if (i < last - 1 && d > m_Along[i + 1]) continue;
			if (segment <= 0f) return m_Points[i + 1];
			return Vector3.LerpUnclamped(m_Points[i], m_Points[i + 1], (d - m_Along[i]) / segment);
		}
		return m_Points[last];
	}

	static float Ease(EaseType ease, float t) {
		switch (ease) {
		case EaseType.easeInSine:
			return 1f - Mathf.Cos(t * Mathf.PI / 2f);
		case EaseType.easeOutSine:
			return Mathf.Sin(t * Mathf.PI / 2f);
		case EaseType.easeInOutBack:
			const float s = 1.70158f * 1.525f;
			float u = t * 2f;
			if (u < 1f) return 0.5f * (u * u * ((s + 1f) * u - s));
			u -= 2f;
			return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
		default:
			return t;
		}
	}

	void Complete() {
		if (string.IsNullOrEmpty(m_OnComplete)) return;
		GameObject receiver = m_HasCompleteTarget ? m_CompleteTarget : gameObject;
		if (receiver == null) return;
		receiver.SendMessage(m_OnComplete, m_CompleteParams, SendMessageOptions.DontRequireReceiver);
	}
}

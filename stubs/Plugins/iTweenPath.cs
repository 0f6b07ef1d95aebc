// Stands in for iTweenPath, the iTween companion that holds a named path set in the inspector.
// A live (enabled) path can be found by name with GetPath.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	static readonly Dictionary<string, iTweenPath> s_Live = new Dictionary<string, iTweenPath>();
	string m_RegisteredName;

	void OnEnable() {
		if (pathName == null) return;
		m_RegisteredName = pathName;
		s_Live[pathName] = this;
	}

	void OnDisable() {
		iTweenPath live;
		if (m_RegisteredName != null && s_Live.TryGetValue(m_RegisteredName, out live) && ReferenceEquals(live, this))
			s_Live.Remove(m_RegisteredName);
		m_RegisteredName = null;
	}

	/// <summary>A copy of the nodes of the enabled path with that name, or null when there is none.</summary>
	public static Vector3[] GetPath(string requestedName) {
		iTweenPath path;
		if (requestedName == null || !s_Live.TryGetValue(requestedName, out path)) return null;
		if (path == null) {
			s_Live.Remove(requestedName);
			return null;
		}
		return path.nodes == null ? new Vector3[0] : path.nodes.ToArray();
	}
}

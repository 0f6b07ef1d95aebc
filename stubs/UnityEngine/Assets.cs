// Unity engine stand-in: assets and the engine's built-in components. There is no renderer, sound
// device or physics here: textures, materials, audio, cameras, colliders and particle systems hold
// the values they are given; Animation plays its clips for their length in scaled game time.
using System.Collections.Generic;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		string m_Text = "";

		public TextAsset() { }

		internal TextAsset(string name, string text) {
			this.name = name;
			m_Text = text;
		}

		public string text {
			get { return m_Text; }
		}

	}

	public class Texture : Object { }

	public sealed class AudioClip : Object { }

	public sealed class AnimationClip : Object
	{
		public float length { get; internal set; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		public void SetTextureOffset(string propertyName, Vector2 offset) {
			m_Offsets[propertyName] = offset;
		}

		public void SetTextureScale(string propertyName, Vector2 scale) {
			m_Scales[propertyName] = scale;
		}
	}

	public sealed class AnimationState
	{
		internal AnimationClip m_Clip;
		internal bool m_Playing;

		public string name { get; internal set; }
		public float speed { get; set; }
		public float time { get; set; }

		public float length {
			get { return m_Clip == null ? 0f : m_Clip.length; }
		}
	}

	/// <summary>Plays clips by name; a clip plays for its length, at its state's speed.</summary>
	public sealed class Animation : Behaviour
	{
		[SerializeField] List<AnimationState> m_States = new List<AnimationState>();

		public AnimationState this[string name] {
			get { return m_States.Find(s => s.name == name); }
		}

		public AnimationClip GetClip(string name) {
			AnimationState state = this[name];
			return state == null ? null : state.m_Clip;
		}

		public void AddClip(AnimationClip clip, string newName) {
			AnimationState state = this[newName];
			if (state == null) {
				state = new AnimationState { name = newName, speed = 1f };
				m_States.Add(state);
			}
			state.m_Clip = clip;
		}

		public bool Play(string animation) {
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in m_States)
				if (s != state) s.m_Playing = false;
			if (state.speed >= 0f && state.time >= state.length) state.time = 0f;
			if (state.speed < 0f && state.time <= 0f) state.time = state.length;
			state.m_Playing = true;
			return true;
		}

		/// <summary>
		/// Switches at once, unlike Unity, which fades the clip in over time.
		/// </summary>
		public void CrossFade(string animation) {
			Play(animation);
		}

		public bool IsPlaying(string name) {
			AnimationState state = this[name];
			return state != null && state.m_Playing;
		}

		public bool isPlaying {
			get { return m_States.Exists(s => s.m_Playing); }
		}

		public void Stop() {
			foreach (AnimationState s in m_States) {
				s.m_Playing = false;
				s.time = 0f;
			}
		}

		public void Rewind() {
			foreach (AnimationState s in m_States) s.time = 0f;
		}

		void Update() {
			foreach (AnimationState s in m_States) {
				if (!s.m_Playing) continue;
				s.time += Time.deltaTime * s.speed;
				if ((s.speed > 0f && s.time >= s.length) || (s.speed < 0f && s.time <= 0f)) {
					s.m_Playing = false;
					s.time = 0f;
				}
			}
		}
	}

	/// <summary>No sound device: a source only remembers what it was told.</summary>
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = clip != null;
		}

		public void Stop() {
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 1f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// <summary>
		/// Any Camera counts here; Unity wants an enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main {
			get { return Object.FindObjectOfType(typeof(Camera)) as Camera; }
		}

		/// <summary>
		/// Unlike Unity, this ignores the camera's size and rect: x and y in -1..1 span the fixed
		/// screen, so (0, 0) gives (360, 640).
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position) {
			return new Vector3((position.x + 1f) * 0.5f * Screen.width, (position.y + 1f) * 0.5f * Screen.height, position.z);
		}
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled {
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}
	}

	public sealed class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Size = Vector3.one;
		[SerializeField] Vector3 m_Center = Vector3.zero;

		public Vector3 size {
			get { return m_Size; }
			set { m_Size = value; }
		}

		public Vector3 center {
			get { return m_Center; }
			set { m_Center = value; }
		}
	}

	public class Renderer : Component
	{
		Material m_Material;

		public Material material {
			get {
				if (m_Material == null) m_Material = new Material();
				return m_Material;
			}
		}
	}

	/// <summary>A visual effect: nothing to play here.</summary>
	public sealed class ParticleSystem : Component
	{
		public void Play() { }

		public void Play(bool withChildren) { }

		public void Stop() { }

		public void Stop(bool withChildren) { }

		public void Clear() { }

		public void Clear(bool withChildren) { }
	}

	public sealed class Screen
	{
		/// <summary>
		/// Fixed size here; Unity reports the real screen size.
		/// </summary>
		public static int width {
			get { return 720; }
		}

		public static int height {
			get { return 1280; }
		}
	}

	public sealed class Input
	{
		public static bool multiTouchEnabled { get; set; }
	}
}

namespace UnityEngine.UI
{
	/// <summary>The game imports this namespace but uses none of its types.</summary>
	internal static class UINamespace { }
}

namespace UnityEngine.SceneManagement
{
	/// <summary>The loaded scene; the player lists its root objects (those kept across loads too).</summary>
	public struct Scene
	{
		public GameObject[] GetRootGameObjects() {
			return World.Roots().ToArray();
		}
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() {
			return new Scene();
		}
	}
}

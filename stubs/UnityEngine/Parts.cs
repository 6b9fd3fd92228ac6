// Stand-in for the Unity engine (not rebuilt): the parts that have no engine behind them here keep
// their values and do nothing else (cameras, canvas, bodies, colliders, joints, animators, audio,
// renderers, textures, particles). Rigidbody2D moves its object in the host's fixed step,
// AudioSource.Play prints its clip, ParticleSystem is alive for its duration.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum TransparencySortMode { Default, Perspective, Orthographic }

	public enum WrapMode { Default, Once, Loop, PingPong, ClampForever }

	public interface ICanvasRaycastFilter {
		bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera);
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5;
		public TransparencySortMode transparencySortMode;

		/// <summary>The first active camera tagged "MainCamera".</summary>
		public static Camera main {
			get {
				GameObject go = GameObject.live.Find(g => g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>());
				return go == null ? null : go.GetComponent<Camera>();
			}
		}
	}

	public class Canvas : Behaviour {
		public int sortingOrder;
		public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
	}

	/// <summary>
	/// Only velocity moves the object in this stub. Gravity, drag, rotation and AddTorque have no
	/// effect, unlike Unity's physics.
	/// </summary>
	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float rotation, drag, angularDrag;

		public void AddTorque(float torque) {
		}
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
	}

	public class Collision2D {
		public Collider2D collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class Joint2D : Behaviour {
		public Rigidbody2D connectedBody;
	}

	public class AnchoredJoint2D : Joint2D {
		public Vector2 anchor, connectedAnchor;
		public bool autoConfigureConnectedAnchor = true;
	}

	public class SpringJoint2D : AnchoredJoint2D {
		public float distance = 1, frequency = 1;
	}

	public class HingeJoint2D : AnchoredJoint2D {
	}

	public class RuntimeAnimatorController : Object {
	}

	public class Animator : Behaviour {
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1;
		/// <summary>Host API: the triggers set so far.</summary>
		public List<string> triggers = new List<string>();

		public void SetTrigger(string triggerName) {
			triggers.Add(triggerName);
		}
	}

	public class Animation : Behaviour {
		public WrapMode wrapMode;

		public bool Play() {
			return true;
		}
	}

	public class AudioClip : Object {
	}

	public static class AudioListener {
		public static float volume = 1;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public bool isPlaying { get; private set; }

		/// <summary>
		/// isPlaying stays true until Stop in this stub, unlike Unity, where it turns false when a
		/// non-looping clip ends.
		/// </summary>
		public void Play() {
			isPlaying = true;
			Debug.Log("[sound] " + (clip == null ? gameObject.name : clip.name));
		}

		public void Stop() {
			isPlaying = false;
		}
	}

	public class Material : Object {
		public Color color = Color.white;
		public Vector2 mainTextureOffset, mainTextureScale = new Vector2(1, 1);

		public Vector2 GetTextureScale(string propertyName) {
			return mainTextureScale;
		}

		public void SetTextureOffset(string propertyName, Vector2 value) {
			mainTextureOffset = value;
		}
	}

	public class Renderer : Component {
		public Material sharedMaterial = new Material();
		/// <summary>
		/// The own copy takes only the shared material's color, unlike Unity, which clones the
		/// whole material, texture offset and scale included.
		/// </summary>
		[NonSerialized] private Material ownMaterial;

		/// <summary>As in Unity, the renderer's own copy of its material.</summary>
		public Material material { get { return ownMaterial ??= new Material { color = sharedMaterial.color }; } }
	}

	public class SpriteRenderer : Renderer {
	}

	public class MeshRenderer : Renderer {
	}

	public class Texture2D : Object {
		public int width, height;

		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// These pixel calls do nothing in this stub, so a texture's contents never change, unlike
		/// Unity's Texture2D.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) {
		}

		public void SetPixel(int x, int y, Color color) {
		}

		public void Apply() {
		}
	}

	public class Sprite : Object {
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite();
		}
	}

	public class ParticleSystem : Component {
		public float duration = 1;
		[NonSerialized] private float born = Time.time;

		public bool IsAlive() {
			return Time.time < born + duration;
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text = "";
		public Color color = Color.white;
	}

	public class Image : Behaviour {
		public Sprite sprite;
	}
}

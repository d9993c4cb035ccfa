// Stand-in for the Unity engine: the components the game and its host use. Art is blank:
// a sprite is only a name, and nothing is drawn; the host prints what would show.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public class Sprite : Object {
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
		public Color color = Color.white;

		public Bounds bounds { get { return new Bounds { center = this.transform.position }; } }
	}

	public class BoxCollider2D : Component {
		public Vector2 size;
	}

	public struct RaycastHit2D {
		public Transform transform;

		public static implicit operator bool(RaycastHit2D hit){
			return hit.transform != null;
		}
	}

	public static class Physics2D {
		// The active collider whose box, scaled as its object, holds the point.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction){
			// The direction is ignored here; Unity's Physics2D.Raycast casts a ray along it from
			// the origin.
			foreach(GameObject o in SceneManager.Objects){
				BoxCollider2D box = o.GetComponent<BoxCollider2D>();
				if(box == null || !o.activeInHierarchy) continue;
				Vector3 half = Vector3.Scale(o.transform.lossyScale, box.size) * 0.5f, center = o.transform.position;
				if(Mathf.Abs(origin.x - center.x) <= half.x && Mathf.Abs(origin.y - center.y) <= half.y){
					return new RaycastHit2D { transform = o.transform };
				}
			}
			return new RaycastHit2D();
		}
	}

	public class Camera : Component {
		public Color backgroundColor;

		/// <summary>
		/// Gives the first camera found whatever its tag; Unity's Camera.main needs the MainCamera
		/// tag.
		/// </summary>
		public static Camera main {
			get {
				foreach(GameObject o in SceneManager.Objects){
					Camera c = o.GetComponent<Camera>();
					if(c != null) return c;
				}
				return null;
			}
		}

		// One screen unit is one world unit.
		public Vector3 ScreenToWorldPoint(Vector3 position){
			return position;
		}
	}

	public class AudioSource : Component {
		public void Play(){
			Console.WriteLine("sound " + this.gameObject.name);
		}
	}

	public class Animator : Component {
		// Animations are not played here.
		public void SetBool(string name, bool value){
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = string.Empty;
	}

	public class Image : Component {
		public Color color = Color.white;
	}
}

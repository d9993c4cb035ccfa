// Stand-in for the Unity engine: the objects of a scene, their transforms and components,
// and the scripts' messages and coroutines. Only what the game and its host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public class Object {
		public string name;

		/// <summary>
		/// This stub's truth test checks only for null; Unity's also gives false for a destroyed
		/// object.
		/// </summary>
		public static implicit operator bool(Object o){
			return !ReferenceEquals(o, null);
		}

		public static GameObject Instantiate(GameObject original){
			return original.Copy(null);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return this.gameObject.transform; } }

		public T GetComponent<T>() where T : class {
			return this.gameObject.GetComponent<T>();
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		bool _Active = true;
		readonly List<Component> _Components = new List<Component>();

		public GameObject(string name){
			this.name = name;
			this.transform = (Transform)this.AddComponent(typeof(Transform));
			SceneManager.Objects.Add(this);
		}

		public bool activeSelf { get { return this._Active; } }
		public bool activeInHierarchy { get { return this._Active && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// SetActive only flips the flag here, with no OnEnable or OnDisable, which Unity sends.
		/// </summary>
		public void SetActive(bool value){
			this._Active = value;
		}

		public T GetComponent<T>() where T : class {
			foreach(Component c in this._Components){
				if(c is T found) return found;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component {
			return (T)this.AddComponent(typeof(T));
		}

		public Component AddComponent(Type type){
			return this.Attach((Component)Activator.CreateInstance(type), null);
		}

		// Adds a component, its field values copied from original if one is given; scripts then wake up.
		Component Attach(Component c, Component original){
			// Every declared field, private ones too, is copied here; Unity's Instantiate copies
			// only serialized fields.
			for(Type t = c.GetType(); original != null && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType){
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)){
					f.SetValue(c, f.GetValue(original));
				}
			}
			c.gameObject = this;
			this._Components.Add(c);
			if(c is MonoBehaviour script){
				SceneManager.Scripts.Add(script);
				// Awake is sent as soon as the component is attached, even on an inactive object
				// and before a copy's children exist; Unity waits until the object is active and
				// the whole copy is built.
				script.Send("Awake");
			}
			return c;
		}

		internal GameObject Copy(Transform parent){
			GameObject copy = new GameObject(parent == null ? this.name + "(Clone)" : this.name);
			copy.tag = this.tag;
			copy._Active = this._Active;
			copy.transform.parent = parent;
			copy.transform.localPosition = parent == null ? this.transform.position : this.transform.localPosition;
			copy.transform.localScale = this.transform.localScale;
			copy.transform.rotation = this.transform.rotation;
			foreach(Component c in this._Components){
				if(!(c is Transform)) copy.Attach((Component)Activator.CreateInstance(c.GetType()), c);
			}
			foreach(Transform child in this.transform){
				child.gameObject.Copy(copy.transform);
			}
			return copy;
		}
	}

	public class Transform : Component, IEnumerable {
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;
		Transform _Parent;
		readonly List<Transform> _Children = new List<Transform>();

		public Transform parent {
			get { return this._Parent; }
			set {
				Vector3 world = this.position;
				if(this._Parent != null) this._Parent._Children.Remove(this);
				this._Parent = value;
				if(value != null) value._Children.Add(this);
				this.position = world;
			}
		}

		public Vector3 lossyScale { get { return this._Parent == null ? this.localScale : Vector3.Scale(this._Parent.lossyScale, this.localScale); } }

		public Vector3 position {
			// World position ignores rotation in this stub; Unity's applies it.
			get { return this._Parent == null ? this.localPosition : this._Parent.position + Vector3.Scale(this._Parent.lossyScale, this.localPosition); }
			set {
				if(this._Parent == null){
					this.localPosition = value;
				} else {
					Vector3 scale = this._Parent.lossyScale, offset = value - this._Parent.position;
					this.localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
				}
			}
		}

		public int childCount { get { return this._Children.Count; } }

		public Transform Find(string childName){
			// Find matches direct children by name only, without Unity's slash-separated paths.
			return this._Children.Find(c => c.gameObject.name == childName);
		}

		public IEnumerator GetEnumerator(){
			return this._Children.GetEnumerator();
		}
	}

	public class MonoBehaviour : Component {
		internal bool Started;

		// Calls the message by name, private or not, as Unity does; an exception is printed and play goes on.
		internal void Send(string message, params object[] args){
			MethodInfo m = this.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(m == null) return;
			try{
				m.Invoke(this, args);
			}catch(TargetInvocationException e){
				Console.WriteLine("exception " + e.InnerException);
			}
		}

		public void StartCoroutine(IEnumerator routine){
			Coroutine c = new Coroutine(routine);
			if(c.Step()) SceneManager.Coroutines.Add(c);
		}
	}

	public class Coroutine {
		readonly IEnumerator _Body;
		int _Frame;
		float _Until;
		WWW _Request;

		internal Coroutine(IEnumerator body){
			this._Body = body;
		}

		// Whatever it waits for is over: a later frame, the time of a WaitForSeconds, a finished WWW.
		internal bool Ready(){
			if(Time.frameCount <= this._Frame || Time.time < this._Until) return false;
			if(this._Request != null) this._Request.Finish();
			return true;
		}

		// Runs the coroutine up to its next yield; false once it has ended.
		internal bool Step(){
			try{
				if(!this._Body.MoveNext()) return false;
			}catch(Exception e){
				Console.WriteLine("exception " + e);
				return false;
			}
			this._Frame = Time.frameCount;
			this._Until = this._Body.Current is WaitForSeconds wait ? Time.time + wait.Seconds : 0f;
			this._Request = this._Body.Current as WWW;
			return true;
		}
	}

	public class WaitForSeconds {
		internal readonly float Seconds;

		public WaitForSeconds(float seconds){
			this.Seconds = seconds;
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> Scripts = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal static string Pending;

		public static void LoadScene(string sceneName){
			Pending = sceneName;
		}

		// At the end of the frame: the old scene's objects and coroutines go, build makes the new scene.
		internal static void EndFrame(Action<string> build){
			if(Pending == null) return;
			string scene = Pending;
			Pending = null;
			Objects.Clear();
			Scripts.Clear();
			Coroutines.Clear();
			build(scene);
		}
	}
}

// Stands in for the Unity engine (not Unity's code): objects, components, scripts and
// transforms, only as far as the game's scripts and its start call them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;

		// As in Unity, an object destroyed with its scene compares equal to null.
		public static bool operator ==(Object a, Object b){
			bool aGone = a is null || a.destroyed, bGone = b is null || b.destroyed;
			return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b){ return !(a == b); }
		public override bool Equals(object other){ return other is Object o && this == o; }
		public override int GetHashCode(){ return base.GetHashCode(); }

		public static Object FindObjectOfType(Type type){
			return Engine.Live<Component>().FirstOrDefault(type.IsInstanceOfType);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>(){ return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(){ return gameObject.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>(){
			for(Transform t = transform; t != null; t = t.parent){
				T found = t.GetComponent<T>();
				if(found != null)
					return found;
			}
			return default(T);
		}
	}

	public class GameObject : Object {
		public string name, tag = "Untagged";
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		bool activeSelf = true;

		public GameObject(string name){
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new(){
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		/// <summary>
		/// Only the flag changes in this stub: no OnEnable or OnDisable is sent, unlike Unity.
		/// </summary>
		public void SetActive(bool value){ activeSelf = value; }

		public T GetComponent<T>(){ return components.OfType<T>().FirstOrDefault(); }
		public T GetComponentInChildren<T>(){ return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(){
			if(!activeInHierarchy)
				return new T[0];
			return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		public static GameObject Find(string name){
			return Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
	}

	// A child's world position is its parent's plus its own; its world angles, its parent's plus
	// its own, kept in 0..360. Rotation and scale don't move children.
	public class Transform : Component {
		Transform parentTrans;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 angles;
		public Vector3 localPosition;

		public Transform parent {
			get { return parentTrans; }
			set {
				if(parentTrans != null)
					parentTrans.children.Remove(this);
				parentTrans = value;
				if(value != null)
					value.children.Add(this);
			}
		}
		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}
		public Vector3 localEulerAngles {
			get { return angles; }
			set { angles = Wrap(value); }
		}
		public Vector3 eulerAngles {
			// Adding the angles axis by axis matches Unity only for rotations about one axis,
			// since Unity composes parent and child rotations.
			get { return parent == null ? angles : Wrap(parent.eulerAngles + angles); }
			set { localEulerAngles = parent == null ? value : value - parent.eulerAngles; }
		}

		// Yaw and pitch that point +z at the point.
		public void LookAt(Vector3 point){
			Vector3 d = point - position;
			float flat = (float)Math.Sqrt(d.x * d.x + d.z * d.z);
			eulerAngles = new Vector3(-(float)(Math.Atan2(d.y, flat) * 180 / Math.PI), (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI), 0);
		}

		static Vector3 Wrap(Vector3 v){ return new Vector3(Wrap(v.x), Wrap(v.y), Wrap(v.z)); }
		static float Wrap(float angle){ return (angle % 360 + 360) % 360; }
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public void Invoke(string methodName, float time){
			Engine.invokes.Add(new Engine.Call { script = this, method = methodName, at = Time.time + time });
		}
		public void StartCoroutine(IEnumerator routine){ Engine.StartCoroutine(routine); }

		// Calls the script's own method of that name, private ones too, if it has one.
		internal void Send(string method, params object[] args){
			// Only a method whose parameters match the argument types is found, so an
			// OnCollisionEnter declared without its Collision parameter is never called here,
			// though Unity calls it.
			MethodInfo found = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
				null, args.Select(a => a.GetType()).ToArray(), null);
			if(found != null)
				found.Invoke(this, args);
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds){ this.seconds = seconds; }
	}

	public class Animator : Component {
		public string trigger;
		public void SetTrigger(string name){ trigger = name; }
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text;
	}
}

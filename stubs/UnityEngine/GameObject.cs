// Stand-in for the Unity engine (UnityEngine): GameObject, Component, Behaviour and Transform, with
// Awake on activation and messages sent by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal bool activeFlag = true;
		internal readonly List<Component> components = new List<Component>();
		readonly Transform ownTransform;
		public string tag = "Untagged";

		public GameObject(string name) {
			this.name = name;
			ownTransform = new Transform();
			Attach(ownTransform);
			Engine.objects.Add(this);
		}

		public Transform transform {
			get { return ownTransform; }
		}

		public GameObject gameObject {
			get { return this; }
		}

		public bool activeSelf {
			get { return activeFlag; }
		}

		public bool activeInHierarchy {
			get {
				Transform parent = ownTransform.parent;
				return activeFlag && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		internal void Attach(Component c) {
			c.owner = this;
			components.Add(c);
			var behaviour = c as MonoBehaviour;
			if(behaviour != null) Engine.behaviours.Add(behaviour);
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			RunAwake();
			return c;
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		public Component GetComponent(Type type) {
			return components.FirstOrDefault(c => type.IsInstanceOfType(c));
		}

		public T[] GetComponents<T>() where T : Component {
			return components.OfType<T>().ToArray();
		}

		/// <summary>
		/// Components of this object and its descendants, active objects only.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component {
			var found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> found) where T : Component {
			if(!go.activeInHierarchy) return;
			found.AddRange(go.components.OfType<T>());
			foreach(Transform child in go.transform.children) Collect(child.gameObject, found);
		}

		/// <summary>
		/// Activation here runs only Awake, and deactivation only stops coroutines; Unity also
		/// calls OnEnable and OnDisable, which this stub never calls.
		/// </summary>
		public void SetActive(bool value) {
			if(activeFlag == value) return;
			activeFlag = value;
			if(value) {
				RunAwake();
			}
			else {
				StopCoroutinesBelow(this);
			}
		}

		static void StopCoroutinesBelow(GameObject go) {
			foreach(MonoBehaviour b in go.components.OfType<MonoBehaviour>()) b.StopAllCoroutines();
			foreach(Transform child in go.transform.children) StopCoroutinesBelow(child.gameObject);
		}

		/// <summary>
		/// Runs Awake, once, on each behaviour of this object and its descendants that is now active
		/// in the hierarchy.
		/// </summary>
		internal void RunAwake() {
			if(!activeInHierarchy) return;
			foreach(MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) {
				if(!activeInHierarchy) return;
				if(b.awoken) continue;
				b.awoken = true;
				Engine.Call(b, "Awake");
			}
			foreach(Transform child in transform.children.ToList()) child.gameObject.RunAwake();
		}

		/// <summary>
		/// Any tag string is accepted here, and a tag with no match gives null; Unity throws for a
		/// tag that is not defined in the project.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) {
			return Engine.objects.FirstOrDefault(go => go && go.tag == tag && go.activeInHierarchy);
		}

		/// <summary>
		/// Calls the method of that name, public or not, on each MonoBehaviour of this object.
		/// </summary>
		public void SendMessage(string methodName) {
			// A method name that no behaviour has is skipped silently here, unlike Unity, whose
			// default SendMessage logs an error when it finds no receiver.
			foreach(MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) Engine.Call(b, methodName);
		}
	}

	public class Component : Object {
		internal GameObject owner;

		internal override bool Alive {
			get { return !destroyed && owner; }
		}

		public override string name {
			get { return owner.name; }
			set { owner.name = value; }
		}

		public GameObject gameObject {
			get { return owner; }
		}

		public Transform transform {
			get { return owner.transform; }
		}

		/// <summary>
		/// The Camera on this object, as Unity 4 offers it.
		/// </summary>
		public Camera camera {
			get { return GetComponent<Camera>(); }
		}

		public T GetComponent<T>() where T : Component {
			return owner.GetComponent<T>();
		}

		public Component GetComponent(Type type) {
			return owner.GetComponent(type);
		}

		public T[] GetComponentsInChildren<T>() where T : Component {
			return owner.GetComponentsInChildren<T>();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;

		public bool isActiveAndEnabled {
			get { return enabled && Alive && gameObject.activeInHierarchy; }
		}
	}

	/// <summary>
	/// World position is the parent's position plus the parent's scale times the local position;
	/// there is no rotation.
	/// </summary>
	public class Transform : Component {
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		internal Vector3 lossyScale {
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 position {
			get {
				if(parentTransform == null) return localPosition;
				return parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
			}
			set {
				if(parentTransform == null) {
					localPosition = value;
					return;
				}
				Vector3 scale = parentTransform.lossyScale;
				Vector3 offset = value - parentTransform.position;
				localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
			}
		}

		/// <summary>
		/// Setting the parent keeps the world position.
		/// </summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				SetParentRaw(value);
				position = world;
			}
		}

		internal void SetParentRaw(Transform value) {
			if(parentTransform != null) parentTransform.children.RemoveAll(c => ReferenceEquals(c, this));
			parentTransform = value;
			if(value != null) value.children.Add(this);
		}

		public Transform FindChild(string childName) {
			return children.FirstOrDefault(c => c.gameObject.name == childName);
		}
	}
}

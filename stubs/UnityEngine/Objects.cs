// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, assets and the attributes the scripts carry. Engine.cs runs their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name;
		public virtual string name { get => _name; set => _name = value; }

		// As in Unity, a destroyed object compares equal to null.
		static bool Alive(Object o) => (object)o != null && !o.destroyed;
		public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);
		public override bool Equals(object o) => o is Object ob ? this == ob : o == null && !Alive(this);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>
		/// Both overloads cast the original to GameObject, so passing a component throws
		/// InvalidCastException. Unity would clone that component's object and return the copied
		/// component.
		/// </summary>
		public static Object Instantiate(Object original) => Engine.Clone((GameObject)original, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
			Engine.Clone((GameObject)original, t => { t.position = position; t.rotation = rotation; });
		public static void Destroy(Object obj) => Engine.destroyQueue.Add(obj);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object obj) => ((obj as Component)?.gameObject ?? (GameObject)obj).keep = true;
	}

	public enum SendMessageOptions { DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keep, activeField = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; }

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = (Transform)Attach(new Transform());
			Engine.objects.Add(this);
		}

		public bool activeSelf => activeField;
		public bool activeInHierarchy => activeField && (transform.parentField == null || transform.parentField.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeField == value) return;
			bool was = activeInHierarchy;
			activeField = value;
			if (activeInHierarchy != was) Engine.SetLive(this, !was);
		}

		internal Component Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			Engine.components.Add(c);
			if (c is Collider2D col) Physics2D.colliders.Add(col);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			Component c = Attach((Component)Activator.CreateInstance(type));
			if (!Engine.building && activeInHierarchy) Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components) if (c is T t) list.Add(t);
			return list.ToArray();
		}

		// Like Unity's default, inactive children are left out.
		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>(GetComponents<T>());
			foreach (Transform child in transform.children)
				if (child.gameObject.activeSelf) list.AddRange(child.gameObject.GetComponentsInChildren<T>());
			return list.ToArray();
		}

		public bool CompareTag(string t) => tag == t;

		public void SendMessage(string methodName, SendMessageOptions options) => Engine.Send(this, methodName, null);

		/// <summary>
		/// A tag that no live active object carries gives null here. Unity throws for a tag missing
		/// from the project's tag list and returns null only for a defined but unused tag.
		/// </summary>
		public static GameObject FindWithTag(string tag) =>
			Engine.objects.Find(o => o.tag == tag && !o.destroyed && o.activeInHierarchy);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public bool CompareTag(string t) => gameObject.CompareTag(t);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
		public Collider2D collider2D => GetComponent<Collider2D>();
		public Collider2D collider => GetComponent<Collider2D>();
		public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();
		public Renderer renderer => GetComponent<Renderer>();
	}

	public class Behaviour : Component
	{
		bool enabledField = true;
		internal bool awoken, started;

		public bool enabled
		{
			get => enabledField;
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				if (awoken && gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable", null);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void StopCoroutine(IEnumerator routine) => Engine.coroutines.ForEach(c => { if (c.owner == this && c.routine == routine) c.done = true; });
		public void StopAllCoroutines() => Engine.coroutines.ForEach(c => { if (c.owner == this) c.done = true; });
		public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
	}

	public class Transform : Component
	{
		internal Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		Vector3 ToWorld(Vector3 p)
		{
			p = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentField == null ? p : parentField.ToWorld(p);
		}

		Vector3 ToLocal(Vector3 w)
		{
			if (parentField != null) w = parentField.ToLocal(w);
			w = Quaternion.Inverse(localRotation) * (w - localPosition);
			return new Vector3(w.x / localScale.x, w.y / localScale.y, w.z / localScale.z);
		}

		public Vector3 position
		{
			get => parentField == null ? localPosition : parentField.ToWorld(localPosition);
			set => localPosition = parentField == null ? value : parentField.ToLocal(value);
		}

		public Quaternion rotation
		{
			get => parentField == null ? localRotation : parentField.rotation * localRotation;
			set => localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
		}

		// Keeps the world position and rotation, as Unity does.
		public Transform parent
		{
			get => parentField;
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				parentField?.children.Remove(this);
				parentField = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
	}

	public class ScriptableObject : Object { }

	public class TextAsset : Object
	{
		public string text;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal object waitingFor;
		internal double resumeAt;
		internal int frame;
	}

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
}

/*
 * A stand-in for the Unity engine (not the engine): objects, components and the transform tree,
 * holding just the members that the scripts and the example call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		public static Object FindObjectOfType(Type type)
		{
			return GameObject.all.SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
		}

		// Like Unity, an Object tests true while it exists, and == compares references.
		public static implicit operator bool(Object o) => !ReferenceEquals(o, null);
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !ReferenceEquals(a, b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();
	}

	public class GameObject : Object
	{
		// Every object made, in order: the host's scene.
		public static List<GameObject> all = new List<GameObject>();
		public List<Component> components = new List<Component>();
		public Transform transform;
		public string tag = "Untagged";
		public bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		// The object's own components of that type, then those of everything below it, depth first.
		public Component[] GetComponentsInChildren(Type type)
		{
			// Inactive objects are included here; Unity's overload without includeInactive skips
			// them.
			return components.Where(type.IsInstanceOfType)
				.Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren(type))).ToArray();
		}

		/// <summary>
		/// Only public methods are found, and a missing one is ignored silently. Unity also reaches
		/// non-public methods and by default logs an error when nothing receives the message.
		/// </summary>
		public void BroadcastMessage(string methodName, object value)
		{
			foreach (Component c in GetComponentsInChildren(typeof(Component)))
				c.GetType().GetMethod(methodName)?.Invoke(c, new[] { value });
		}

		/// <summary>
		/// This finds inactive objects too, taking the first made with the name; Unity's Find
		/// returns only active ones.
		/// </summary>
		public static GameObject Find(string name) => all.Find(g => g.name == name);
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag => gameObject.tag;
		public Transform transform => gameObject.transform;
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component[] GetComponentsInChildren(Type type) => gameObject.GetComponentsInChildren(type);
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour { }

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Transform parent
		{
			get => parentTransform;
			set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
		}

		public Vector3 position
		{
			get => parent ? parent.position + parent.rotation * localPosition : localPosition;
			set => localPosition = parent ? parent.InverseTransformPoint(value) : value;
		}

		public Quaternion rotation
		{
			get => parent ? parent.rotation * localRotation : localRotation;
			set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
		}

		public Vector3 up => rotation * new Vector3(0, 1, 0);

		public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);

		public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
	}
}

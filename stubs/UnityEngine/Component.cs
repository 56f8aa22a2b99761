// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (coroutines and Invoke run on Player's frame loop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectRef;
		public GameObject gameObject { get { return gameObjectRef; } }
		public Transform transform { get { return gameObjectRef.transform; } }
		public override string name { get { return gameObjectRef.name; } set { gameObjectRef.name = value; } }
		public bool CompareTag(string t) { return gameObjectRef.tag == t; }

		public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObjectRef.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObjectRef.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return gameObjectRef.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObjectRef.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				Player.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled { get { return enabledValue && gameObjectRef != null && gameObjectRef.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// An inactive object makes this stub throw, while Unity only logs an error and starts
			// nothing, returning null.
			if (!gameObject.activeInHierarchy) throw new Exception("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
			return Player.StartCoroutine(this, routine);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }

		public void Invoke(string methodName, float time) { Player.AddInvoke(this, methodName, time); }
		public void CancelInvoke(string methodName) { Player.CancelInvoke(this, methodName); }

	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal float waitUntil;
		internal int frame;
		internal bool endOfFrame, done, stopped;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
	}
	public class ResourceRequest : AsyncOperation
	{
		internal Object assetValue;
		public Object asset { get { return assetValue; } }
	}
}

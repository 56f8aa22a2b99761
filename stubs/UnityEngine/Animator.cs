// Stand-in for UnityEngine.Animator and its state types. There is no art: an animator keeps its parameters and layer
// weights, and a state that a trigger or Play asks for is reached at once and is at its end (normalizedTime 1, not in
// transition). A state at its end answers IsName for the state last asked for, and IsTag for any tag.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public struct AnimatorStateInfo
	{
		readonly string stateName;
		readonly float time;

		internal AnimatorStateInfo(string stateName, float normalizedTime)
		{
			this.stateName = stateName;
			time = normalizedTime;
		}

		public float normalizedTime { get { return time; } }
		public bool IsName(string name) { return stateName == name; }
		public bool IsTag(string tag) { return time >= 1f; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		readonly Dictionary<int, float> weights = new Dictionary<int, float>();
		RuntimeAnimatorController controller;
		string state = "";

		public float speed = 1f;

		// A new controller starts over: its parameters at their defaults.
		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return controller; }
			set
			{
				controller = value;
				bools.Clear();
				ints.Clear();
				state = "";
			}
		}

		public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public int GetInteger(string name) { return ints.TryGetValue(name, out var v) ? v : 0; }
		public void SetInteger(string name, int value) { ints[name] = value; }
		// The trigger is taken at once: the state it leads to (named after it) is reached.
		public void SetTrigger(string name) { state = name; }
		public void Play(string stateName) { state = stateName; }
		public float GetLayerWeight(int layerIndex) { return weights.TryGetValue(layerIndex, out var w) ? w : 0f; }
		public void SetLayerWeight(int layerIndex, float weight) { weights[layerIndex] = weight; }
		// Every state is reached at once, so there is nothing left to evaluate.
		public void Update(float deltaTime) { }
		public bool IsInTransition(int layerIndex) { return false; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state, 1f); }
	}
}

/*
 * Generic state machine in which each state value maps to optional enter, update and exit actions.
 * Setting NextState only records a request. The next Update carries it out: it exits the old state
 * (unless none was entered), switches State, enters the new state, and runs its update in that
 * same call. Once a state is entered, requesting that same state again does nothing. After Fin,
 * the next request enters the state again.
 */
using System.Collections.Generic;

/// <summary>
/// ステートマシン.
/// NextStateに入れた状態へUpdateで遷移し、その状態の更新を呼びます.
/// </summary>
public class Fsm<T>
{
	private Dictionary<T, IFsmData> states = new Dictionary<T, IFsmData>();
	private bool requested;
	private bool entered;
	private T nextState;

	/// <summary>
	/// 現在の状態
	/// </summary>
	public T State { get; private set; }

	/// <summary>
	/// 次の状態.入れると遷移の要求になります
	/// </summary>
	public T NextState
	{
		get { return requested ? nextState : State; }
		set { nextState = value; requested = true; }
	}

	public void Add(T state, IFsmData data)
	{
		states[state] = data;
	}

	public void Update()
	{
		if (requested)
		{
			requested = false;
			if (!entered || !EqualityComparer<T>.Default.Equals(nextState, State))
			{
				T next = nextState;
				if (entered)
				{
					Call(State, d => d.FsmExit);
				}
				State = next;
				entered = true;
				Call(State, d => d.FsmEnter);
			}
		}
		Call(State, d => d.FsmUpdate);
	}

	/// <summary>
	/// 終了.今の状態を抜けます
	/// </summary>
	public void Fin()
	{
		entered = false;
		Call(State, d => d.FsmExit);
	}

	private void Call(T state, System.Func<IFsmData, System.Action> func)
	{
		IFsmData data;
		// Unregistered states, null data and null actions are skipped without error.
		if (states.TryGetValue(state, out data) && data != null && func(data) != null)
		{
			func(data)();
		}
	}
}

/*
 * On state entry, sets each listed animator integer to a random value in its inclusive range, or
 * to its default during an evolution event when that entry is flagged.
 */
using UnityEngine;

public class SMRandomParam : StateMachineBehaviour
{
	[SerializeField]
	private IntParam[] intParames = null;

	[System.Serializable]
	private class IntParam
	{
		[SerializeField]
		private string name = string.Empty;
		[SerializeField]
		private int min = 0;
		[SerializeField]
		private int max = 0;
		public bool DisableWhenEvent = false;
		public int DefaultValue = 0;

		public string Name {
			get { return name; }
		}
		public int Min {
			get { return min; }
		}
		public int Max {
			get { return max; }
		}
	}

	#region MonoBehaviour functions
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		foreach( IntParam param in intParames )
		{
			// イベント中はランダム動作禁止
			if ( param.DisableWhenEvent && SingletonMono<DataCarrier>.Instance.IsInEvolutionEvent )
			{
				animator.SetInteger(param.Name, param.DefaultValue);
			}
			else
			{
				// Integer Random.Range excludes the upper bound, so Max+1 lets Max occur: Min 0,
				// Max 2 gives 0, 1 or 2.
				animator.SetInteger(param.Name, Random.Range(param.Min, param.Max+1));
			}
		}
	}
	#endregion
}

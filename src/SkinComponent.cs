/*
 * Abstract base whose subclasses reapply their look when Refresh is called.
 */
using UnityEngine;

namespace ClassTemplate.CustomMonoBehaviour
{
}

/// <summary>
/// UIスキンに合わせて見た目を変えるコンポーネント
/// </summary>
public abstract class SkinComponent : MonoBehaviour
{
	public abstract void Refresh();
}

/*
 * Holds, through scene references, what home directions use: the effect manager, the
 * last-direction prefab and its parent, the BGM, the director, the sync display and the relation
 * manager. HomeDirector assigns this component to each direction's Data before Begin, so
 * directions reach these objects through it.
 */
using UnityEngine;

/// <summary>
/// ホームの演出が使うもの
/// </summary>
public class HomeData : MonoBehaviour
{
	[SerializeField]
	private GetItemEffectManager effectManager;
	[SerializeField]
	private GameObject lastDirectionPrefab;
	[SerializeField]
	private Transform lastDirectionParent;
	[SerializeField]
	private SoundBgm soundBgm;
	[SerializeField]
	private HomeDirector homeDirector;
	[SerializeField]
	private HomeSync homeSync;
	[SerializeField]
	private RelationManager relationManager;

	public GetItemEffectManager EffectManager { get { return effectManager; } }
	public GameObject LastDirectionPrefab { get { return lastDirectionPrefab; } }
	public Transform LastDirectionParent { get { return lastDirectionParent; } }
	public SoundBgm SoundBgm { get { return soundBgm; } }
	public HomeDirector HomeDirector { get { return homeDirector; } }
	public HomeSync HomeSync { get { return homeSync; } }
	public RelationManager RelationManager { get { return relationManager; } }
}

using UnityEngine;

/// <summary>
/// シーンクラスの基底
/// </summary>
public class SceneBase : MonoBehaviour
{
	// シーンのBGM
	[SerializeField]
	private SoundBgm soundBgm;

	/// <summary>
	/// シーンのBGM
	/// </summary>
	public SoundBgm SoundBgm { get { return soundBgm; } }

	/// <summary>
	/// シーンのスロット番号
	/// </summary>
	public int SceneSlotNo { get; private set; }

	protected virtual void Awake()
	{
	}

	/// <summary>
	/// シーン読込時
	/// </summary>
	/// <param name="slotNo">スロット番号</param>
	public virtual void OnLoad(int slotNo)
	{
		SceneSlotNo = slotNo;
	}

	/// <summary>
	/// 読込完了時
	/// </summary>
	public virtual void OnLoadEnd()
	{
	}
}

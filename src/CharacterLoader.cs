/*
 * Loads the character through LoadSystem jobs. OnLoad queues a job that loads the model prefab
 * asynchronously; once the request is done, the job instantiates the prefab under modelParent,
 * records its linker and model, and then loads the worn clothes synchronously. OnLoad also queues
 * the animator job. That job sets Linker.Animator, so it needs the model job to have completed
 * first.
 */
using System.Collections.Generic;
using Live2D.Cubism.Core;
using UnityEngine;

/// <summary>
/// キャラクターの読み込み.
/// モデル、着ている服、アニメーターをロード処理で読み込みます
/// </summary>
public class CharacterLoader : MonoBehaviour
{
	/// <summary>
	/// 読み込む画面
	/// </summary>
	public enum Mode
	{
		GameScene,
		CameraScene,
	}

	private const string CharaInfoPath = "Assets/CharaInfo";
	private const string ClothesInfoPath = "Assets/ClothesInfo";
	private const string CharacterFolder = "Character/";

	// モデルを置く場所
	[SerializeField]
	private Transform modelParent;

	private List<L2DSubLinker> subLinkers = new List<L2DSubLinker>();

	public L2DLinker Linker { get; private set; }
	public CubismModel Model { get; private set; }

	/// <summary>
	/// 服のモデル（着ている服の順）
	/// </summary>
	public CubismModel[] SubModel { get; private set; }

	public List<L2DSubLinker> SubLinkers { get { return subLinkers; } }

	/// <summary>
	/// キャラクター情報
	/// </summary>
	public global::CharaInfo.Table.TableParam CharaInfo
	{
		// The table is loaded and row 0 is taken on every get, so only the first character row is
		// ever used.
		get { return Resources.Load<global::CharaInfo.Table>(CharaInfoPath).Param[0]; }
	}

	/// <summary>
	/// 読み込み開始.モデルと服、アニメーターを順に読み込みます
	/// </summary>
	public void OnLoad(Mode mode)
	{
		ResourceRequest request = null;
		// The first lambda starts the request. The second is polled and returns false until the
		// request is done, then builds the model.
		SingletonMono<LoadSystem>.Instance.AddLoadJob(new LoadFuncData(
			() => request = Resources.LoadAsync<GameObject>(CharacterFolder + CharaInfo.model),
			() =>
			{
				if (!request.isDone)
				{
					return false;
				}
				var obj = (GameObject)Instantiate(request.asset, modelParent, false);
				Linker = obj.GetComponent<L2DLinker>();
				Model = obj.GetComponent<CubismModel>();
				LoadClothes();
				return true;
			}));
		// Queued after the model job, because it writes to the Linker that the model job sets.
		LoadAnimation();
	}

	/// <summary>
	/// 今の恋愛度レベルのアニメーターを読み込み
	/// </summary>
	public void LoadAnimation()
	{
		ResourceRequest request = null;
		SingletonMono<LoadSystem>.Instance.AddLoadJob(new LoadFuncData(
			() =>
			{
				// The saved relation level is the index into animator, so level 2 loads
				// animator[2].
				int level = SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.NowRelationLevel;
				request = Resources.LoadAsync<RuntimeAnimatorController>(CharacterFolder + CharaInfo.animator[level]);
			},
			() =>
			{
				if (!request.isDone)
				{
					return false;
				}
				Linker.Animator.runtimeAnimatorController = request.asset as RuntimeAnimatorController;
				return true;
			}));
	}

	private void LoadClothes()
	{
		var clothesIds = SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.ClothesIds;
		var clothes = Resources.Load<ClothesInfo>(ClothesInfoPath).TableSheet.Param;
		// Sized to every worn id so that SubModel indexes follow ClothesIds order; entries skipped
		// below stay null.
		SubModel = new CubismModel[clothesIds.Count];
		// Holds only this load's sub-linkers, so it can be shorter than SubModel when entries are
		// skipped.
		subLinkers.Clear();
		for (int i = 0; i < clothesIds.Count; i++)
		{
			var param = System.Array.Find(clothes, p => p.id == clothesIds[i]);
			// An id with no clothes row, or a row without a model, adds nothing.
			if (param == null || string.IsNullOrEmpty(param.model))
			{
				continue;
			}
			var obj = (GameObject)Instantiate(Resources.Load(CharacterFolder + param.model, typeof(GameObject)), modelParent, false);
			var subLinker = obj.GetComponent<L2DSubLinker>();
			// Each clothes linker is given the main model, so Model must already be set.
			subLinker.SetOverride(Model);
			if (!string.IsNullOrEmpty(param.texture))
			{
				// The tint comes from the row's r, g, b and a, which default to 1.
				subLinker.ChangeDraw(Resources.Load<Texture2D>(CharacterFolder + param.texture), new Color(param.r, param.g, param.b, param.a));
			}
			subLinkers.Add(subLinker);
			SubModel[i] = obj.GetComponent<CubismModel>();
		}
	}
}

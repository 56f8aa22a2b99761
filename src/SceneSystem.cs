/*
 * Manages a fixed set of scene slots: slot 0 holds the main scene and higher slots hold additively
 * loaded scenes, each backed either by a Unity scene file or by a prefab from Resources. Load,
 * LoadAdd and Unload pick slots and hand the request to a SceneSlot, whose SceneData queues start
 * and poll callbacks as jobs on LoadSystem. Each request that queues work then resets SoundSystem,
 * fades the BGM out over 2 seconds and calls LoadSystem.Execute. A slot's data stays in the
 * loading state from when its load is queued until the load-end callback fires, and the slot
 * refuses new loads in that time.
 */
using UnityEngine;

/// <summary>
/// シーン管理システム.
/// unityのシーン切り替えをこいつでやるようにして下さい.
/// </summary>
public class SceneSystem : SingletonMono<SceneSystem> {

	/// <summary>
	/// シーン格納用スロット数
	/// </summary>
	const int SCENE_SLOT_NUM = 2;

	/// <summary>
	/// シーンのロードタイプ
	/// </summary>
	public enum Type {
		SCENE,
		PREFAB,
	}

	/// <summary>
	/// シーンスロット
	/// </summary>
	private SceneSlot[] slots = new SceneSlot[SCENE_SLOT_NUM];

	/// <summary>
	/// メインのシーンクラスを取得です.
	/// 単一シーンではないとNULLを返却します.
	/// </summary>
	/// <returns>シーンの持つシーンクラス</returns>
	public SceneBase mainScene { get { return slots[0].SceneClass; } }

	/// <summary>
	/// メインのシーンネームを取得です.
	/// </summary>
	public string mainName { get { return slots[0].Name; } }
	
	/// <summary>
	/// 起動時処理.
	/// プロパティへ直接格納できないので、初回だけ挙動させる方法が無いためここで処理します.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// Only the object that the singleton resolves to builds its slots; any other copy leaves
		// its slots null.
		if (this == Instance)
		{
			for (int loop = 0; loop < slots.Length; loop++)
			{
				slots[loop] = new SceneSlot(loop);
			}
		}
	}

	/// <summary>
	/// シーン読込
	/// </summary>
	/// <param name="type">読込タイプ</param>
	/// <param name="name">シーンのパス</param>
	public void Load(Type type, string name)
	{
		// While LoadSystem reports loading UI, the request is dropped without queuing anything.
		if (!LoadSystem.Instance.IsLoadingUI)
		{
			// The other slots are cleared only when slot 0 accepts the load; if slot 0 is
			// mid-load, nothing changes.
			if (slots[0].Load(type, name))
			{
				// 0番目のスロット以外は無条件で開放
				for (int loop = 1; loop < slots.Length; loop++)
				{
					slots[loop].Unload();
				}

				SoundSystem.Instance.Reset();
				SoundSystem.Instance.StopBgm(2f);

				// Execute comes after all unload and load jobs are queued, so it sees the whole
				// set.
				LoadSystem.Instance.Execute();
			}
		}
	}

	/// <summary>
	/// シーンを追加で読み込み
	/// </summary>
	/// <param name="type">読込タイプ</param>
	/// <param name="name">シーンのパス</param>
	public void LoadAdd(Type type, string name)
	{
		// 開いているスロットを検索
		int no = 0;
		// Stops at the first empty slot; for example, with only slot 0 filled, no becomes 1 and
		// the scene loads additively, while an empty slot 0 gets a non-additive main load.
		for (; no < slots.Length; no++)
		{
			if (slots[no].IsExist == false)
			{
				break;
			}
		}

		if (slots[no].Load(type, name))
		{
			SoundSystem.Instance.Reset();
			SoundSystem.Instance.StopBgm(2f);

			LoadSystem.Instance.Execute();
		}
	}

	/// <summary>
	/// シーンの開放
	/// 渡されたシーンからバックタイム順に開放します
	/// </summary>
	/// <param name="scene">開放するシーンのシーンクラス</param>
	public void Unload(SceneBase scene)
	{
		// 引数のシーンからスロットの最後までを開放します
		int no = scene.SceneSlotNo;
		// Walks from the last slot down to the scene's own slot; with two slots and a scene in
		// slot 0, slot 1 is unloaded before slot 0, and empty slots are skipped by
		// SceneSlot.Unload.
		for (int loop = slots.Length - 1; loop >= no; loop--)
		{
			slots[loop].Unload();
		}

		SoundSystem.Instance.Reset();
		SoundSystem.Instance.StopBgm(2f);

		LoadSystem.Instance.Execute();
	}

	/// <summary>
	/// シーン格納用クラス.
	/// </summary>
	private class SceneSlot
    {
		/// <summary>
		/// 現在の格納データ
		/// </summary>
		SceneData data = null;

		/// <summary>
		/// スロット番号
		/// </summary>
		int slotNo = 0;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="slotNo">スロット番号</param>
		public SceneSlot(int slotNo)
        {
			this.slotNo = slotNo;
		}

		/// <summary>
		/// シーンのシーンクラス.
		/// データが無い場合は代わりにnullを返却
		/// </summary>
		public SceneBase SceneClass { get { return (data == null) ? null : data.SceneClass; } }
        
        /// <summary>
		/// シーンの名前.
		/// データが無い場合は代わりにnullを返却
		/// </summary>
		public string Name { get { return (data == null) ? null : data.Name; } }

        /// <summary>
        /// スロットが埋まっているかどうかを取得
        /// </summary>
        public bool IsExist { get { return data != null; } }
        
        /// <summary>
		/// シーンを取得
		/// </summary>
		/// <param name="type">シーン取得タイプ</param>
		/// <param name="name">シーン取得するパス</param>
		public bool Load(Type type, string name)
		{
			// 読込中でないか、処理中のデータが無い場合
			if (data == null || data.IsLoading == false)
			{
				// The old data's unload job is added before the new data's load job for this slot.
				Unload();

				if (type == Type.SCENE)
				{
					data = new SceneOfSceneFile(name);
				}
				else if (type == Type.PREFAB)
				{
					data = new SceneOfPrefab(name);
				}

				// Slot 0 loads non-additively, replacing the loaded scenes; any other slot loads
				// on top of them.
				if (slotNo == 0)
				{
					data.Load(slotNo);
				}
				else
				{
					data.LoadAdd(slotNo);
				}
				// True means the jobs were queued, not that loading has finished.
				return true;
			}
			Debug.LogWarning("読み込み処理中のシーンスロットで読み込みを行おうとしました。");
			return false;
		}

		/// <summary>
		/// シーンを開放します
		/// </summary>
		public void Unload()
		{
			// An empty slot does nothing here, not even the dialog cancel job.
			if (data != null)
			{
				data.Unload();
				// The slot reports empty at once, although the unload itself runs later through
				// the queued job that still holds this data's callbacks.
				data = null;

				// アンロード時にダイアログがあれば削除.シーンの開放とタイミングをずらす.
				LoadSystem.Instance.AddLoadJob(new LoadFuncData(null, () =>
				{
					DialogSystem.Instance.Cancel();
					// Returns true at once, which under the same bool convention as OnLoad and
					// OnUnload reports the job as done.
					return true;
				}));
			}
		}

        /// <summary>
		/// 各自のシーンデータ用オブジェクト.
		/// 抽象クラス
		/// </summary>
		private abstract class SceneData
        {
            /// <summary>
			/// ロードの状況
			/// </summary>
			public enum LoadSate
            {
                LOADING,
                END,
            }

            /// <summary>
            /// ゲームで扱うシーンのクラス
            /// </summary>
            private SceneBase sceneClass;

            /// <summary>
            /// 加算かどうか
            /// </summary>
            private bool addtive;

            /// <summary>
            /// ロード状態
            /// </summary>
            private LoadSate state = LoadSate.END;

            /// <summary>
            /// 名前
            /// </summary>
            private string name = string.Empty;

            /// <summary>
            /// スロットの番号
            /// </summary>
            private int slotNo;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="name">シーンの名前</param>
            public SceneData(string name)
            {
                // For SceneOfSceneFile the name is a Unity scene name; for SceneOfPrefab it is a
                // Resources path.
                this.name = name;
            }

            /// <summary>
            /// ゲームで扱うシーンのクラスプロパティ
            /// </summary>
            public SceneBase SceneClass { get { return sceneClass; } protected set { sceneClass = value; } }

            /// <summary>
            /// ローディングの状態
            /// </summary>
            public LoadSate State { get { return state; } }

            /// <summary>
            /// ローディング中かどうか
            /// </summary>
            public bool IsLoading { get { return state == LoadSate.LOADING; } }
                        
            /// <summary>
			/// 加算かどうかのプロパティ
			/// </summary>
			protected bool Addtive { get { return addtive; } }

            /// <summary>
            /// スロットの番号
            /// </summary>
            protected int SlotNo { get { return slotNo; } }

            /// <summary>
            /// シーンの名前
            /// </summary>
            public string Name { get { return name; } protected set { name = value; } }

            /// <summary>
			///  シーンをロード
			/// </summary>
			public void Load(int slotNo)
            {
                this.addtive = false;
                // LOADING lasts until OnLoadEnd and makes SceneSlot.Load refuse to replace this
                // data.
                this.state = LoadSate.LOADING;
                this.slotNo = slotNo;
                // OnLoadStart begins the request and OnLoad reports whether it has finished.
                LoadSystem.Instance.AddLoadJob(new LoadFuncData(OnLoadStart, OnLoad));
                LoadSystem.Instance.AddLoadEndCallBack(OnLoadEnd, 0);
            }

            /// <summary>
            /// 追加でシーンをロード
            /// </summary>
            /// <param name="slotNo">スロット番号</param>
            public void LoadAdd(int slotNo)
            {
                // Same as Load except for the additive flag that OnLoadStart reads.
                this.addtive = true;
                this.state = LoadSate.LOADING;
                this.slotNo = slotNo;
                LoadSystem.Instance.AddLoadJob(new LoadFuncData(OnLoadStart, OnLoad));
                LoadSystem.Instance.AddLoadEndCallBack(OnLoadEnd, 0);
            }
            
            /// <summary>
			/// ロード終了
			/// </summary>
            private void OnLoadEnd()
            {
                // State becomes END before the scene class is told, so it sees its data as no
                // longer loading.
                this.state = LoadSate.END;
                // Unity's object test is false for null or destroyed objects, and SceneClass can
                // stay null when no SceneBase is found.
                if (SceneClass)
                {
                    SceneClass.OnLoadEnd();
                }
            }

            /// <summary>
            /// シーンをアンロード
            /// </summary>
            public void Unload()
            {
                // Both subclasses' OnUnloadStart act only while State is LOADING, which this line
                // sets.
                this.state = LoadSate.LOADING;
                LoadSystem.Instance.AddLoadJob(new LoadFuncData(OnUnloadStart, OnUnload));
            }

            /// <summary>
            /// シーンをロードする前に必要な事をする.
            /// </summary>
            protected abstract void OnLoadStart();

            /// <summary>
            /// シーンのロード
            /// </summary>
            /// <returns>ロード完了かどうか</returns>
            protected abstract bool OnLoad();

            /// <summary>
            /// シーン削除前に必要な事をする
            /// </summary>
            protected abstract void OnUnloadStart();

            /// <summary>
            /// シーンのアンロード
            /// </summary>
            /// <returns>削除完了したかどうか</returns>
            protected abstract bool OnUnload();
        }

		/// <summary>
        /// シーンファイルから来たシーンのデータ用
        /// </summary>
		private class SceneOfSceneFile : SceneData
        {
			/// <summary>
			/// Unity上でシーン移動をするための非同期用オブジェクト
			/// </summary>
			private AsyncOperation asyncOp = null;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public SceneOfSceneFile(string name) : base(name) { }

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public SceneOfSceneFile(string name, SceneBase sceneClass) : base(name)
            {
                // Sets the scene class in advance; OnLoad still replaces it if a root object of
                // the loaded scene has a SceneBase.
                this.SceneClass = sceneClass;
            }

            /// <summary>
            /// シーンをロードする前に必要な事.
            /// </summary>
            protected override void OnLoadStart()
            {
                if (Addtive == false)
                {
                    // A non-additive load makes Unity unload every currently loaded scene,
                    // including ones held by other slots.
                    asyncOp = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(this.Name);
                }
                else
                {
                    asyncOp = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(this.Name, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                }
            }

            /// <summary>
            /// シーンのロード
            /// </summary>
            /// <returns>ロード完了かどうか</returns>
            protected override bool OnLoad()
            {
                // A missing operation counts as finished, so the lookup runs straight away.
                if (asyncOp == null || asyncOp.isDone)
                {
                    var scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(this.Name);

                    // If no loaded scene has this name, loading still reports done with SceneClass
                    // unchanged.
                    if (scene.IsValid())
                    {
                        var objs = scene.GetRootGameObjects();
                        if (objs != null)
                        {
                            // The first root object with a SceneBase wins; later ones are ignored.
                            foreach (var obj in objs)
                            {
                                var sceneClass = obj.GetComponent<SceneBase>();
                                if (sceneClass)
                                {
                                    SceneClass = sceneClass;
                                    SceneClass.OnLoad(SlotNo);
                                    break;
                                }
                            }
                        }
                    }
                    // Completion is reported whether or not a scene class was found.
                    return true;
                }
                return false;
            }

            /// <summary>
            /// シーンアンロード前に必要な事
            /// </summary>
            protected override void OnUnloadStart()
            {
                // Clearing Name below makes a repeated unload of the same data do nothing.
                if (string.IsNullOrEmpty(Name) == false && State == LoadSate.LOADING)
                {
                    // Unity cannot unload the only loaded scene, so with one scene no unload is
                    // requested.
                    if (UnityEngine.SceneManagement.SceneManager.sceneCount > 1)
                    {
                        asyncOp = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(this.Name);
                    }
                    Name = string.Empty;
                }
            }

            /// <summary>
            /// シーンのアンロード
            /// </summary>
            /// <returns>削除完了したかどうか</returns>
            protected override bool OnUnload()
            {
                // When no unload was requested, asyncOp may still hold the finished load
                // operation, which is cleared here so unloading reports done.
                if (asyncOp != null && asyncOp.isDone)
                {
                    asyncOp = null;
                }
                return asyncOp == null;
            }

        }

		/// <summary>
		/// プレハブから来たシーンのデータ用
		/// </summary>
		private class SceneOfPrefab : SceneData
        {
			/// <summary>
			/// リソースから非同期でデータを取得するためのオブジェクト
			/// </summary>
			private ResourceRequest req = null;

			/// <summary>
			/// プレハブのインスタンスデータを格納するオブジェクト.
			/// 再生成が無くなれば不要
			/// </summary>
			private GameObject obj = null;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public SceneOfPrefab(string name) : base(name) { }

			/// <summary>
            /// シーンをロードする前に必要な事
            /// </summary>
            protected override void OnLoadStart()
			{
				// Name is used as the Resources path of the prefab.
				req = Resources.LoadAsync(Name);
			}

			/// <summary>
			/// シーンのロード
			/// </summary>
			/// <returns>ロード完了かどうか</returns>
			protected override bool OnLoad()
			{
				// Polls until the Resources request finishes, then instantiates the asset.
				if (req == null || req.isDone)
				{
					// Addtive処理なし
					obj = Instantiate(req.asset) as GameObject;
					// Only the instance's root object is searched for a SceneBase.
					SceneClass = obj.GetComponent<SceneBase>();
					if (SceneClass)
                    {
						SceneClass.OnLoad(SlotNo);
					}
					return true;
				}
				return false;
			}

			/// <summary>
            /// シーンアンロード前に必要な事
            /// </summary>
            protected override void OnUnloadStart()
			{
				// こちらは処理を待たずにアンロード開始していいと思います。
				if (obj != null && State == LoadSate.LOADING)
				{
					// The instance is destroyed during the start step itself, so OnUnload has
					// nothing left to wait for.
					DestroyImmediate(obj);
					obj = null;
				}
			}

			/// <summary>
			/// シーンのアンロード
			/// </summary>
			/// <returns>削除完了したかどうか</returns>
			protected override bool OnUnload()
			{
				// Always reports done, because OnUnloadStart already removed the instance.
				return true;
			}
		}
    }
}

/*
 * Manages the Live2D clothing models shown on the shop character, swapping them in batches.
 * Callers queue work with AddLoad, AddUnload or AddReset, then call Execute; Update polls the
 * queued executers each frame and, once all report done, runs their Finish steps in queue order,
 * clears the queue, hides the loading UI and fires the end callback. modelDic maps each clothes id
 * to its ModelInfo, whose Model stays null while a load is pending. Init must run first so the
 * parser is set and the saved outfit is adopted.
 */
using System;
using System.Collections.Generic;
using Live2D.Cubism.Core;
using Live2D.Cubism.Framework;
using Live2D.Cubism.Rendering;
using UnityEngine;

public class ShopCharacter : MonoBehaviour
{
    /// <summary>
    /// None means the queue can be edited and a batch started; Loading blocks AddLoad and Execute
    /// until Update finishes the batch.
    /// </summary>
    private enum State
    {
        None,
        Loading,
    }
    private State state = State.None;

    private ShopParser parser;
    [SerializeField] private CharacterLoader loader;
    [SerializeField] private Transform modelParent;
    private Action loadEndCallback;

    [SerializeField] private ClosetLoadUI clothLoadUI;


    /// <summary>
    /// Keyed by clothes id; an entry with a null Model means its load is queued but not yet
    /// finished.
    /// </summary>
    private Dictionary<int, ModelInfo> modelDic = new Dictionary<int, ModelInfo>();
    /// <summary>
    /// Finish calls run in list order, so an unload queued before a load destroys the old piece
    /// before the new one is instantiated.
    /// </summary>
    private List<IExexuter> loadExecuter = new List<IExexuter>();

    public bool IsLoading
    {
        get
        {
            return state == State.Loading;
        }
    }

    public Dictionary<int, ModelInfo> ModelDic
    {
        get
        {
            return modelDic;
        }
    }

    public void OnLoad()
    {
        loader.OnLoad(CharacterLoader.Mode.GameScene);
    }

    /// <summary>
    /// Adopts the sub models the loader already built for the saved outfit, pairing ClothesIds[i]
    /// with SubModel[i] by index. Each slot is then set to null so that ModelInfo alone holds the
    /// object. A duplicate id makes Dictionary.Add throw.
    /// </summary>
    public void Init(ShopParser parser)
    {
        this.parser = parser;

        CharacterData charaData = SaveSystem.Instance.SaveData.CharacterData;
        for (int i = 0; i < charaData.ClothesIds.Count; ++i)
        {
            int id = charaData.ClothesIds[i];
            modelDic.Add(id, new ModelInfo(id, loader.SubModel[i].gameObject));
            loader.SubModel[i] = null;
        }
    }

    public void SetLoadEndCallback(Action callback)
    {
        loadEndCallback = callback;
    }

    /// <summary>
    /// Ignored while a batch is loading or when the model path is empty. With force false, an id
    /// already in modelDic is skipped.
    /// </summary>
    public void AddLoad(ClothesInfo.Table.TableParam param, bool force = true)
    {
        int id = param.id;
        string path = param.model;
        if (state == State.None && !string.IsNullOrEmpty(path))
        {
            if (!modelDic.ContainsKey(id) || force)
            {
                bool canLoad = true;
                ClothesInfo.InnerTypes.InnerType innerType = parser.GetClothesInnerType(id);

                // Only the first entry with the same inner type is checked, since at most one
                // piece per inner type is expected. Breaking right after AddUnload also stops the
                // enumeration before the modified dictionary is iterated again.
                foreach (KeyValuePair<int, ModelInfo> data in modelDic)
                {
                    if (parser.GetClothesInnerType(data.Key) == innerType)
                    {
                        if (data.Value.Model != null)
                        {
                            AddUnload(data.Key);
                        }
                        else
                        {
                            // The slot's current piece is still loading (Model is null), so this
                            // request is dropped.
                            canLoad = false;
                        }
                        break;
                    }
                }
                // Example: id 5 is loaded and id 7 shares its inner type; an unload for 5 is
                // queued, then 7 is registered with a null model and its load is queued.
                if (canLoad)
                {
                    ModelInfo info = new ModelInfo(id, null);
                    modelDic.Add(id, info);
                    loadExecuter.Add(new LoadExecuter(info, OnLoadEnd, innerType, path, param.texture, new Color(param.r, param.g, param.b, param.a)));
                }
            }
        }
    }

    public void AddUnload(int clotheId)
    {
        if (modelDic.ContainsKey(clotheId))
        {
            loadExecuter.Add(new UnloadExecuter(modelDic[clotheId]));
            modelDic.Remove(clotheId);
        }
    }

    /// <summary>
    /// Queues work to return to the saved outfit: saved ids not present are loaded without force.
    /// Then every loaded piece whose inner type no saved id uses is unloaded.
    /// </summary>
    public void AddReset()
    {
        CharacterData charaData = SaveSystem.Instance.SaveData.CharacterData;

        HashSet<ClothesInfo.InnerTypes.InnerType> usingInnerTypes = new HashSet<ClothesInfo.InnerTypes.InnerType>();

        for (int i = 0; i < charaData.ClothesIds.Count; ++i)
        {
            int id = charaData.ClothesIds[i];
            if (!modelDic.ContainsKey(id))
            {
                ClothesInfo.Table.TableParam param = parser.GetCloth(id);
                AddLoad(param, false);
            }


            usingInnerTypes.Add(parser.GetClothesInnerType(id));
        }

        // Iterates a copy because AddUnload removes entries from modelDic.
        Dictionary<int, ModelInfo> tmpDic = new Dictionary<int, ModelInfo>(modelDic);

        foreach (KeyValuePair<int, ModelInfo> data in tmpDic)
        {
            // Pending entries (null Model) are skipped, so queued loads are not cancelled here.
            if (data.Value.Model)
            {
                int id = data.Key;
                ClothesInfo.InnerTypes.InnerType innerType = parser.GetClothesInnerType(id);
                if (!usingInnerTypes.Contains(innerType))
                {
                    AddUnload(id);
                }
            }
        }
    }

    /// <summary>
    /// Switches to Loading and shows the loading UI; returns false when a batch is already running.
    /// </summary>
    public bool Execute()
    {
        if (state == State.None && loadExecuter.Count >= 0)
        {
            state = State.Loading;
            clothLoadUI.Enable();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Update is a no-op for loaders here, so a batch ends once every resource request completes.
    /// </summary>
    void Update()
    {
        if (state == State.Loading)
        {
            bool loading = false;

            foreach (IExexuter exe in loadExecuter)
            {
                if (!exe.IsDone)
                {
                    exe.Update();
                    loading = true;
                }
            }

            if (!loading)
            {
                foreach (IExexuter exe in loadExecuter)
                {
                    exe.Finish();
                }
                loadExecuter.Clear();

                clothLoadUI.Disable();

                // Invoked with no null check, so SetLoadEndCallback is expected to have been
                // called before Execute.
                loadEndCallback();
                state = State.None;
            }
        }
    }


    /// <summary>
    /// Matches LoadExecuter.LoadEnd. The instance is parented under modelParent; if it carries an
    /// L2DSubLinker, it is linked to the loader's main model and given the texture and color, where
    /// the texture may be null.
    /// </summary>
    public void OnLoadEnd(ModelInfo model, Texture2D texture, Color color, UnityEngine.Object prefab)
    {
        GameObject newCloth = Instantiate(prefab, modelParent) as GameObject;
        CubismModel cubModel = newCloth.GetComponent<CubismModel>();

        L2DSubLinker linker = cubModel.GetComponent<L2DSubLinker>();
        if (linker)
        {
            linker.SetOverride(loader.Model);
            linker.ChangeDraw(texture, color);
        }

        model.Set(newCloth);
    }

    interface IExexuter
    {
        bool IsDone { get; }
        void Update();
        void Finish();
    }

    /// <summary>
    /// Starts its asynchronous Resources loads as soon as it is constructed, so loading overlaps
    /// with the rest of the queue.
    /// </summary>
    class LoadExecuter : IExexuter
    {
        public delegate void LoadEnd(ModelInfo model, Texture2D texture, Color color, UnityEngine.Object prefab);

        private const string FolderPath = "Character/";
        private ModelInfo model;
        private Transform parent;
        private ClothesInfo.InnerTypes.InnerType innerType;

        private string path;
        private Color color;
        private ResourceRequest resReq;
        private ResourceRequest texReq;
        private Transform nextActivate;
        private LoadEnd loadEndCB;

        public LoadExecuter(ModelInfo model, LoadEnd loadEndCB, ClothesInfo.InnerTypes.InnerType innerType, string path, string texture, Color color)
        {
            this.innerType = innerType;
            this.path = path;
            this.model = model;
            this.loadEndCB = loadEndCB;
            this.color = color;
            resReq = Resources.LoadAsync(FolderPath + path, typeof(GameObject));
            if (!string.IsNullOrEmpty(texture))
            {
                texReq = Resources.LoadAsync(FolderPath + texture, typeof(Texture2D));
            }
        }


        public ClothesInfo.InnerTypes.InnerType InnerType
        {
            get
            {
                return innerType;
            }
        }

        public ResourceRequest ResourceReq
        {
            get
            {
                return resReq;
            }
        }

        public ResourceRequest TextureReq
        {
            get
            {
                return texReq;
            }
        }

        public Transform NextActivate
        {
            get
            {
                return nextActivate;
            }
            set
            {
                nextActivate = value;
            }
        }

        public bool IsDone
        {
            get
            {
                // A request that was never started counts as done, e.g. when no texture name was
                // given.
                return (resReq == null || resReq.isDone) && (texReq == null || texReq.isDone);
            }
        }

        public void Update()
        {
        }

        public void Finish()
        {
            loadEndCB(model, texReq != null ? texReq.asset as Texture2D : null, color, resReq.asset);
        }
    }

    /// <summary>
    /// Has no async work, so it is always done; its effect happens only in Finish.
    /// </summary>
    class UnloadExecuter : IExexuter
    {
        public delegate void LoadEnd(ModelInfo model);

        private ModelInfo model;

        public UnloadExecuter(ModelInfo model)
        {
            this.model = model;
        }

        public bool IsDone
        {
            get
            {
                return true;
            }
        }

        public void Update()
        {
        }

        public void Finish()
        {
            model.Delete();
        }
    }
    public class ModelInfo
    {
        private int id;
        private GameObject model;

        public ModelInfo(int id, GameObject model)
        {
            this.id = id;
            this.model = model;
        }

        public int Id
        {
            get
            {
                return id;
            }
        }

        public GameObject Model
        {
            get
            {
                return model;
            }
        }

        public void Set(GameObject model)
        {
            this.model = model;
        }

        /// <summary>
        /// Object.Destroy takes effect at the end of the frame; the reference is cleared
        /// immediately so Model reads null from now on.
        /// </summary>
        public void Delete()
        {
            Destroy(model);
            model = null;
        }
    }
}

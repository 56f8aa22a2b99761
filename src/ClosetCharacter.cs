/*
 * Tracks which outfit piece is worn in each clothing slot of a Live2D character, and swaps pieces
 * by loading them asynchronously from Resources. Init fills the slot dictionary from the saved
 * clothes IDs and takes over the sub-model objects the loader already created. ChangeClothes
 * starts at most one load at a time, and Update finishes it over several frames. IsChanged
 * compares the slots against the save data, and Save writes them back with summed bonuses.
 */
using UnityEngine;
using System.Collections.Generic;
using Live2D.Cubism.Core;

public class ClosetCharacter : MonoBehaviour
{
    [SerializeField] private CharacterLoader loader = null;
    [SerializeField] private Transform modelParent = null;

    // 衣装のデータが入っている
    private ClosetParser parser;

    // ロードしている衣装の情報
    private LoadExecuter loadExecuter = null;

    // 次の状態になる場合の処理
    private System.Action loadEndCallback = null;

    // キャラクターの衣装のモデルデータ
    private Dictionary<ClothesInfo.InnerTypes.InnerType, ModelInfo> modelDic = new Dictionary<ClothesInfo.InnerTypes.InnerType, ModelInfo>();

    /// <summary>
    /// Blocks the closet UI during a load: ChangeClothes enables it when a load starts, and Update
    /// disables it once the new piece is shown.
    /// </summary>
    [SerializeField]
    private ClosetLoadUI clothLoadUI = null;

    // ロード中かどうか
    public bool IsLoading
    {
        // Non-null only between ChangeClothes starting a load and Update committing it, so only
        // one load runs at a time.
        get { return (loadExecuter != null); }
    }

    // 最低一つは必要
    public bool IsCantNone( ClothesInfo.InnerTypes.InnerType innerType )
    {
        // RemoveInnnerType never empties the slots listed here, so taking them off or choosing an
        // item without a model leaves them as they are; Update can still replace them with another
        // piece.
        return (innerType == ClothesInfo.InnerTypes.InnerType.BackgroundHair)
        || ( innerType == ClothesInfo.InnerTypes.InnerType.HairStyle )
        || ( innerType == ClothesInfo.InnerTypes.InnerType.eye );
    }

    public Dictionary<ClothesInfo.InnerTypes.InnerType, ModelInfo> ModelDic
    {
        get { return modelDic; }
    }

    // モデルロード処理
    public void OnLoad()
    {
        loader.OnLoad(CharacterLoader.Mode.GameScene);
    }

    // 初期化
    public void Init( ClosetParser parser )
    {
        this.parser = parser;
        // セーブデータに記入されてたアイテムのデータからモデルを作成
        CharacterData characterData = SingletonMono<SaveSystem>.Instance.SaveData.CharacterData;
        // The i-th saved ID is paired with loader.SubModel[i], so the loader's sub-models must be
        // in the same order and at least as many. Two saved IDs of the same inner type would make
        // Dictionary.Add throw.
        for ( int i = 0; i < characterData.ClothesIds.Count; i++ )
        {
            int id = characterData.ClothesIds[i];
            ClothesInfo.Table.TableParam param = parser.GetCloth(id);
            modelDic.Add(param.innerType, new ModelInfo(id, loader.SubModel[i].gameObject));
            // Clearing the loader's entry hands the object to this dictionary, which then destroys
            // it when the slot changes.
            loader.SubModel[i] = null;
        }
    }

    // 自分が変わる場合のcallbackを設定する
    public void SetLoadEndCallback( System.Action callback )
    {
        loadEndCallback = callback;
    }

    // 衣装を変更する
    public bool ChangeClothes( ClothesInfo.Table.TableParam param )
    {
		int id = param.id;
		ClothesInfo.InnerTypes.InnerType innerType = param.innerType;


        // Returns true only when an async load was started; rejected calls and removals return
        // false.
        bool ret = false;
        // ロード中は変更しない
        if (loadExecuter != null)
            return ret;

        if ( string.IsNullOrEmpty(param.model) == false)
        {
            // 同じ状態の場合は消す(今持ってる衣装に入ってる場合)
            if (modelDic.ContainsKey(innerType) && modelDic[innerType].Id == id)
            {
                // Choosing the piece already worn in its slot acts as a toggle and takes it off,
                // unless IsCantNone protects the slot.
                RemoveInnnerType(param.innerType);
                return ret;
            }

            ResourceRequest textureReq = null;
            if ( string.IsNullOrEmpty (param.texture) == false )
            {
                // The texture is optional; a null request counts as finished in
                // LoadExecuter.IsDone.
                textureReq = Resources.LoadAsync("Character/" + param.texture, typeof(Texture2D));
            }

            // 値を上書きする
            loadExecuter = new LoadExecuter(id, innerType, Resources.LoadAsync("Character/" + param.model, typeof(GameObject)), textureReq, new Color( param.r, param.g, param.b, param.a ));
            // ロード終了までUIを無効化する
            clothLoadUI.Enable();
            ret = true;
        }
        else
        {
            // An item with no model stands for an empty slot, so the current piece is removed.
            RemoveInnnerType (param.innerType);
        }
        return ret;
    }

    // データを初期化する
    void RemoveInnnerType(ClothesInfo.InnerTypes.InnerType innerType)
    {
        // 削除しない場合のみ
        if (IsCantNone(innerType) == false && modelDic.ContainsKey(innerType))
        {
            // The GameObject is destroyed before the entry is dropped, so the old piece also
            // leaves the scene.
            modelDic[innerType].Delete();
            modelDic.Remove(innerType);
        }
    }

    /// <summary>
    /// A load takes at least two frames. Once both requests are done, the piece is instantiated
    /// hidden and stored in NextActivate. On a later frame the first branch sees NextActivate set
    /// and commits the piece.
    /// </summary>
    void Update()
    {
        // 衣装をロード中なら
        if (loadExecuter != null)
        {
            // ロード済みの時
            if (loadExecuter.NextActivate)
            {
                ClothesInfo.InnerTypes.InnerType innerType = loadExecuter.InnerType;
                // 既に持っていた場合は削除する
                if (modelDic.ContainsKey(innerType))
                {
                    // The existing ModelInfo is reused: its old object is destroyed, and the entry
                    // is pointed at the new object and ID.
                    modelDic[innerType].Delete();
                    modelDic[innerType].Set( loadExecuter.Id, loadExecuter.NextActivate.gameObject );
                }
                else
                {
                    modelDic.Add(innerType, new ModelInfo(loadExecuter.Id, loadExecuter.NextActivate.gameObject));
                }

                // 新しいデータの表示状態を変更
                loadExecuter.NextActivate.localScale = Vector3.one;
                clothLoadUI.Disable();
                // The callback is invoked without a null check, so SetLoadEndCallback must be
                // called before any load completes.
                loadEndCallback();
                // Clearing the executer ends IsLoading and lets ChangeClothes accept the next
                // request.
                loadExecuter = null;
            }
            else // 終わってないとき
            {
                // 読み込みが済んでいるなら
                if (loadExecuter.IsDone)
                {
                    // 非表示で舞台上で作成する
                    GameObject newCloth = Instantiate(loadExecuter.ResourceReq.asset, modelParent) as GameObject;
                    CubismModel cubismModel = newCloth.GetComponent<CubismModel>();
                    // The linker binds the piece to loader.Model and applies the optional texture
                    // and the item's RGBA color. Pieces without a linker are used as loaded.
                    L2DSubLinker newLinker = cubismModel.GetComponent<L2DSubLinker>();
                    if (newLinker)
                    {
                        newLinker.SetOverride(loader.Model);
                        Texture2D tempTexture = loadExecuter.TextureReq == null ? null : loadExecuter.TextureReq.asset as Texture2D;
                        newLinker.ChangeDraw(tempTexture, loadExecuter.Color);
                    }
                    // Zero scale keeps the new piece invisible while the old piece still fills the
                    // slot.
                    newCloth.transform.localScale = Vector3.zero;
                    loadExecuter.NextActivate = newCloth.transform;
                }
            }
        }
    }

    // 服が変わっているかどうか
    public bool IsChanged()
    {
        CharacterData saveData = SingletonMono<SaveSystem>.Instance.SaveData.CharacterData;
        // A different count means a piece was added or removed; otherwise every worn ID must be in
        // the saved list. For example, saved {3,7} and worn {3,9} have equal counts, but 9 is
        // missing, so this returns true.
        if ( saveData.ClothesIds.Count != modelDic.Count )
        {
            return true;
        }

        foreach (ModelInfo cloth in modelDic.Values)
        {
            if (saveData.ClothesIds.FindIndex( (int v) => (v == cloth.Id) ) < 0)
            {
                return true;
            }
        }

        return false;
    }

    // パラメーターをセーブする
    public void Save()
    {
        CharacterData characterData = SingletonMono<SaveSystem>.Instance.SaveData.CharacterData;
        // The saved list is rebuilt from the slots, and each bonus is the sum over worn pieces.
        // For example, pieces with coinBonus 5 and 2 save CoinBonus 7.
        characterData.ClothesIds.Clear();
        int coinBonus = 0;
        int syncBonus = 0;
        int expBonus = 0;

        foreach( ModelInfo cloth in modelDic.Values )
        {
            characterData.ClothesIds.Add(cloth.Id);

            ClothesInfo.Table.TableParam param = parser.GetCloth(cloth.Id);
            coinBonus += param.coinBonus;
            syncBonus += param.syncBonus;
            expBonus += param.expBonus;
        }
        characterData.CoinBonus = coinBonus;
        characterData.SyncBonus = syncBonus;
        characterData.ExpBonus = expBonus;
    }

    // ロード処理に必要な情報
    private class LoadExecuter
    {
        private int id;
        private ClothesInfo.InnerTypes.InnerType innerType;
        private ResourceRequest resReq = null;
        private ResourceRequest texReq = null;
        private Transform nextActivate = null;
        private Color color;

        /// <summary>
        /// Holds one pending load: the target slot and ID, the model request and optional texture
        /// request, and the tint color.
        /// </summary>
        public LoadExecuter(int id, ClothesInfo.InnerTypes.InnerType innerType, ResourceRequest resReq, ResourceRequest texReq, Color color)
        {
            this.innerType = innerType;
            this.resReq = resReq;
            this.texReq = texReq;
            this.id = id;
            this.color = color;
        }

        public int Id
        {
            get { return id; }
        }
        public ClothesInfo.InnerTypes.InnerType InnerType
        {
            get { return innerType; }
        }

        public ResourceRequest ResourceReq
        {
            get { return resReq; }
        }
        public ResourceRequest TextureReq
        {
            get { return texReq; }
        }

        /// <summary>
        /// Stays null until Update instantiates the piece; Update uses it to tell the instantiate
        /// step from the commit step.
        /// </summary>
        public Transform NextActivate
        {
            get { return nextActivate; }
            set { nextActivate = value; }
        }
        public Color Color
        {
            get { return color; }
        }

        public bool IsDone
        {
            get
            {
                // A null request counts as done, so a piece without a texture waits only on its
                // model.
                return (resReq == null || resReq.isDone)
                    && (texReq == null || texReq.isDone );
            }
        }
    }

    // モデルデータをまとめたもの
    public class ModelInfo
    {
        private int id;
        private GameObject model;

        /// <summary>
        /// Pairs the ID of a worn piece with the scene object that shows it; Delete destroys that
        /// object.
        /// </summary>
        public ModelInfo(int id, GameObject model)
        {
            this.id = id;
            this.model = model;
        }

        public int Id
        {
            get { return id; }
        }

        /// <summary>
        /// Used after Delete so the same entry can hold a replacement piece.
        /// </summary>
        public void Set(int id, GameObject model)
        {
            this.id = id;
            this.model = model;
        }

        // モデルを削除する
        public void Delete()
        {
            Destroy(model);
            model = null;
        }
    }
}

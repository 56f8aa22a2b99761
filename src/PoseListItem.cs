/*
 * Sets up one pose toggle from save data and records the choice when it is picked. Init marks a
 * pose the player has never picked with the new-item border, turns on the toggle for the last
 * saved pose and applies that pose. It locks the pose while the relation level is below the
 * required level. Selecting a pose saves it as last selected, marks it seen, writes the save,
 * applies the pose and plays the selection sound.
 */
using UnityEngine;
using UnityEngine.UI;

// @++ opt ページアイテム
public class PoseListItem : MonoBehaviour
{
    // 表情と紐づくid
    public int myIndex;
	// 表示に必要なレベル
	public int needRelationLevel = 0;
	// 表情を変更するクラス
	public CameraModeCharacterPose cameraModeCharacterPose;
    // 選択時の枠の色
    public SkinInfo.Types.Color selectedColor;
    // 新しい背景アイテムの枠の色
    public SkinInfo.Types.Color newItemColor;
    // 背景を表示するイメージ 
    public RawImage image;
    // 選択した時などの枠のイメージ
    public Image borderImage;
    // 未取得の時に表示する画像
    public Texture unknownTexture;
    // 選択音
    public SoundSe selectedSE;

    // 新しいアイテムかどうか
    private bool isNew = false;

    /// <summary>
    /// Set at the end of Init, so any toggle callback during Init changes state without playing the
    /// sound.
    /// </summary>
    private bool isInitialized = false;

    // 新しいアイテムかどうか(読み込み処理に利用している)
    public bool IsNew
    {
        get { return isNew; }
        set { isNew = value; }
    }

    // 初期化処理
    public void Init()
    {
        Toggle toggle = GetComponent<Toggle>();
        SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;

        // 新しい選択肢の場合の処理
        if (!saveData.AlreadySelectedPoseItemIndexList.Contains(myIndex))
        {
            // A pose index missing from the saved list has never been picked, so it gets the
            // new-item border color.
            borderImage.color = Singleton<SkinSystem>.Instance.GetColor(newItemColor);
            isNew = true;
        }

        // 最後に選択した表情の場合の処理
        if (saveData.LastSelectedPoseIndex == myIndex)
        {
            toggle.isOn = true;
            cameraModeCharacterPose.SelectPose(myIndex);
        }

        // 未解放の処理
        if ( saveData.CharacterData.RelationLevel < needRelationLevel )
        {
            toggle.enabled = false;
            image.texture = unknownTexture;
            borderImage.color = new Color( 0f, 0f, 0f, 0f);
            isNew = false;
        }

        isInitialized = true;
    }

    public void OnToggleChanged(bool isOn)
    {
        // Saves on every selection, even when the index is already recorded, because the last
        // selected index changes each time.
        if (isOn)
        {
            // 最後に選択したものとして登録
            SingletonMono<SaveSystem>.Instance.SaveData.LastSelectedPoseIndex = myIndex;

            // 新しいデータの場合の処理
            if (!SingletonMono<SaveSystem>.Instance.SaveData.AlreadySelectedPoseItemIndexList.Contains(myIndex))
            {
                // 登録済みの場合は新しいデータでなくす
                SingletonMono<SaveSystem>.Instance.SaveData.AlreadySelectedPoseItemIndexList.Add(myIndex);
                isNew = false;
            }

            // 保存
            SingletonMono<SaveSystem>.Instance.Save();
            // 表情を変える
            cameraModeCharacterPose.SelectPose(myIndex);
            borderImage.color = Singleton<SkinSystem>.Instance.GetColor(selectedColor);

			if ( isInitialized )
			{
            	selectedSE.Play();
			}
        }
        else
        {
            // Deselecting clears the border completely, so a new-item color set by Init is not
            // restored.
            borderImage.color = new Color(0f,0f,0f, 0f);
        }

    }


}

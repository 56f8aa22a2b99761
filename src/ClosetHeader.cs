/*
 * Handles the closet header's back and shop buttons. Either action first asks the scene whether
 * anything has changed. If so, it shows a confirmation dialog and only moves on when the first
 * button is chosen. The home route picks the scene and the next tutorial step from the tutorial
 * flag and the saved tutorial state.
 */
using UnityEngine;

public class ClosetHeader : MonoBehaviour
{
    private const string DialogText = "変更を破棄して<br>画面を移動します<br>本当によろしいですか？";

    [SerializeField]
    private ClosetScene scene = null;

    [SerializeField]
    private GameObject backObject = null;

    /// <summary>
    /// Button order matters: the callbacks treat index 0, the first entry, as confirmation.
    /// </summary>
    private readonly string[] DialogButtons = {
        "はい",
        "いいえ"
    };

    void Update()
    {
        // The escape key only counts as back when the back object can be hit by a raycast, for
        // example when no overlay is covering it.
        if(InputSystem.GetEscapeDown() && InputSystem.RaycastTarget(backObject))
        {
            OnBack();
        }
    }

    // ホーム画面へ戻る
    public void OnBack()
    {
        if (scene.IsChanged())
        {
            SingletonMono<DialogSystem>.Instance.Show(DialogText, DialogButtons, (int v) =>
            {
                // Any other button index closes the dialog and keeps the player in the closet.
                if (v == 0)
                {
                    GoHome();
                }
            }, DialogSystem.Layout.Title);
        }
        else
        {
            GoHome();
        }
    }

    // ホーム画面へ戻る本処理
    private void GoHome()
    {
        // チュートリアル中は特殊会話
        if (SingletonMono<TutorialSystem>.Instance.IsTutorial)
        {
            // メインシーンのチュートリアルがまだ存在しているなら
            if (SingletonMono<SaveSystem>.Instance.SaveData.TutorialState > TutorialSystem.TutoState.ClosetAf)
            {
                // When the saved state is past ClosetAf, the tutorial jumps to its Last step in
                // the Game scene. Otherwise it resumes at ClosetAf in the Tutorial scene.
                SingletonMono<TutorialSystem>.Instance.GoTutorial(TutorialSystem.TutoState.Last);
                SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Game");
            }
            else
            {
                SingletonMono<TutorialSystem>.Instance.GoTutorial(TutorialSystem.TutoState.ClosetAf);
                SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Tutorial");
            }
        }
        else
        {
            SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Game");
        }
    }

    // ショップへの遷移ボタンの処理
    public void OnShop()
    {
        if (scene.IsChanged())
        {
            SingletonMono<DialogSystem>.Instance.Show(DialogText, DialogButtons, (int v) =>
            {
                if (v == 0)
                {
                    GoShop();
                }
            }, DialogSystem.Layout.Title);
        }
        else
        {
            GoShop();
        }
    }

    // ショップへの遷移ボタンの本処理
    private void GoShop()
    {
        // At or before ClosetAf nothing happens, so the shop stays closed in the same range where
        // ClosetFooter hides the shop button.
        if ( SingletonMono<SaveSystem>.Instance.SaveData.TutorialState > TutorialSystem.TutoState.ClosetAf )
        {
            SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Shop");
        }
    }
}

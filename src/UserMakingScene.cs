/*
 * Calls Save on each InputSave in order when the user decides. The first failure shows a warning
 * and stops, without calling the save system's Save.
 */
using UnityEngine;

public class UserMakingScene : SceneBase
{
    [SerializeField]
    private InputSave[] inputSaves = default;

    [SerializeField]
    private UserInputWarning userInputWarning = default;

    public void OnDecide()
    {
        foreach (var inputSave in this.inputSaves)
        {
            if (!inputSave.Save())
            {
                this.userInputWarning.Warning();
                return;
            }
        }

        SingletonMono<SaveSystem>.Instance.Save();

        // During the tutorial, Name is recorded before the Tutorial scene loads; otherwise the
        // Game scene loads directly.
        if (SingletonMono<TutorialSystem>.Instance.IsTutorial)
        {
            SingletonMono<TutorialSystem>.Instance.GoTutorial(TutorialSystem.TutoState.Name);
            SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Tutorial");
        }
        else
        {
            SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Game");
        }
    }
}

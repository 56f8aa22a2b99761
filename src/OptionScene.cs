/*
 * Returns to the Game scene with the cancel sound, either from a button or when Escape is pressed
 * while a raycast hits backObject.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OptionScene : SceneBase
{
    [SerializeField]
    private SoundSe soundCancelSe = null;

    [SerializeField]
    private GameObject backObject = null;

    public void OnChangeScene()
    {
        soundCancelSe.Play();
        SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Game");
    }

    private void Update()
    {
        // Both checks must pass.
        if (InputSystem.GetEscapeDown() &&
            InputSystem.RaycastTarget(backObject))
        {
            OnChangeScene();
        }
    }
}

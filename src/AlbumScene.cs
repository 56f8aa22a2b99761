/*
 * Controls the album screen. After loading, it fills the line-up from the save data's saved image
 * paths and checks the tab list for new entries. Buttons switch to the Game or CameraMode scene
 * with a sound effect. Escape goes back to Game only while the screen is open and the back object
 * is hit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlbumScene : SceneBase
{
    [SerializeField]
    private LineUp lineUp;

    [SerializeField]
    private AlbumTab tabList;
    [SerializeField]
    private Toggle reminiscenceTab;
    [SerializeField]
    private GameObject backObject;

    [SerializeField]
    private SoundSe[] soundSE;

    private bool isOpen = true;
    public bool IsOpen
    {
        get { return isOpen; }
        set
        {
            // The new value is applied by a coroutine at the end of the frame. Reading IsOpen
            // straight after setting it, or pressing Escape in the same frame, still sees the old
            // value.
            StartCoroutine(SetIsOpen(value));
        }
    }

    public void OnChangeScene()
    {
        // Index 1 is the sound for going back to Game and index 0 is for camera mode, so soundSE
        // needs at least two entries.
        soundSE[1].Play();
        SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Game");
    }

    public void OnChangeCameraMode()
    {
        soundSE[0].Play();
        SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "CameraMode");
    }

    public override void OnLoad(int slotNo)
    {
        base.OnLoad(slotNo);
    }

    public override void OnLoadEnd()
    {
        base.OnLoadEnd();

        // The base OnLoadEnd runs first, and then the line-up is built from the saved file path
        // list.
        var data = SingletonMono<SaveSystem>.Instance.SaveData;
        lineUp.Init(data.SavedImageFilePathList);
        tabList.CheckHasNew();
    }

    public void SetReminiscenceTab()
    {
        reminiscenceTab.isOn = true;
    }

    void Update()
    {
        if (InputSystem.GetEscapeDown() && IsOpen)
        {
			if (InputSystem.RaycastTarget (backObject))
				OnChangeScene ();
        }
    }

    IEnumerator<YieldInstruction> SetIsOpen(bool isOpen)
    {
        yield return new WaitForEndOfFrame();
        this.isOpen = isOpen;
    }
}

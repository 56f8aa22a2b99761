/*
 * Ties a row of toggles to the saved job number. Start turns on the toggle at that index. Save
 * stores the index of the first toggle that is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserInputJob : InputSave
{
    [SerializeField]
    private Toggle[] toggleGroup = default;


    [SerializeField]
    private SoundSe soundSe = default;

    void Start()
    {
        UserData userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
        this.toggleGroup[userData.Job].isOn = true;
    }

    public override bool Save()
    {
        UserData userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;

        // If no toggle is on, the loop ends without writing, and Job keeps its old value.
        int no = 0;
        foreach (var toggle in toggleGroup)
        {
            if (toggle.isOn)
            {
                userData.Job = no;
                break;
            }
            ++no;
        }

        return true;
    }

    public void ToogleSe(bool v)
    {
        // Plays the sound only when the toggle is switched off.
        if (!v)
        {
            soundSe.Play();
        }
    }
}

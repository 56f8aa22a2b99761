/*
 * An option page that slides up for user input. OnBack saves each InputSave in turn and saves the
 * save data, then slides down.
 */
using CharaInfo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UserMaking : OptionPage
{
    [SerializeField]
    private InputSave[] inputSaves = null;

    [SerializeField]
    private UserInputWarning userInputWarning = null;

    public void OnClick()
    {
        Enable(FadeType.SlideUp);
    }

    public void OnBack()
    {
        foreach(InputSave input in inputSaves)
        {
            // The first failed Save shows the warning and returns. Later inputs are skipped,
            // nothing is written to disk, and the page stays open.
            if (input.Save() == false)
            {
                userInputWarning.Warning();
                return;
			}
        }

        SingletonMono<SaveSystem>.Instance.Save();

        Disable(FadeType.SlideDown);
    }

    public override Animator Enable(FadeType type)
    {
        return base.Enable(type);
    }

    public override Animator Disable(FadeType type)
    {
        return base.Disable(type);
    }
}

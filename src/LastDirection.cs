/*
 * Plays a prefab animation with its own BGM, then restores the player's saved BGM when it ends.
 */
using UnityEngine;

/// <summary>
/// ラスト演出
/// </summary>
public class LastDirection : HomeDirectionBase
{
    GameObject uiInstance;
    Animator animator;

    public override void Begin()
    {
        //プレハブ作成
        uiInstance  = GameObject.Instantiate(Data.LastDirectionPrefab, Data.LastDirectionParent, false);
        // Update polls this Animator, so the prefab root must carry one.
        animator    = uiInstance.GetComponent<Animator>();

        Data.SoundBgm.SetTag(SoundInfo.BgmTag.Tag.Electricity_falling_day);
        Data.SoundBgm.Play();
    }

    public override bool Update()
    {
        // Stays true until the current state on layer 0 carries the End tag.
        return !animator.GetCurrentAnimatorStateInfo(0).IsTag("End");
    }

    public override void End()
    {
        base.End();

        //演出ObjectDestroy
        GameObject.Destroy(uiInstance);

        var optionData  = SingletonMono<SaveSystem>.Instance.SaveData.OptionData;
        var bgm         = (SoundInfo.BgmTag.Tag)optionData.BGMId;
        // The saved BGM is restarted only when it differs from the tag currently set.
        if(bgm != Data.SoundBgm.Tag)
        {
            Data.SoundBgm.SetTag(bgm);
            Data.SoundBgm.Play();
        }
    }
}

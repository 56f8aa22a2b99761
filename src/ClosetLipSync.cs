/*
 * Builds a table from voice index to voice file name once loading ends, and plays voices from it
 * through one AudioSource. Awake registers OnEndLoad, which reads the TalkInfo assets for the
 * character's current relation level. Both Play overloads read soundList, so they only work after
 * that callback has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClosetLipSync : MonoBehaviour
{
    [SerializeField, Rename("表示中キャラクター")]
    private CharacterLoader character;

    [SerializeField, Rename("音声再生"), Help("制作用再生音声の音源")]
    private AudioSource voiceAudio;

    /// <summary>
    /// The key is the row index within one TalkInfo voice sheet, and it restarts at 0 for each
    /// asset, so a later asset overwrites the file names an earlier one set at the same indices.
    /// </summary>
    private Dictionary<int, string> soundList = new Dictionary<int, string>();

    private void Awake()
    {
        SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack(OnEndLoad, 0);
    }

    private void OnEndLoad()
    {
        var saveData = SingletonMono<SaveSystem>.Instance.SaveData;
        var characterTag = character.CharaInfo.tag;
        var text = character.CharaInfo.talk[saveData.CharacterData.NowRelationLevel];
        // The talk entry is a comma-separated list of names. For example, entry a with personality
        // 2 tries Assets/TalkInfo(a-2) first, then Assets/TalkInfo(a), and is skipped if neither
        // loads.
        var list = text.Split(',');
        var size = list.Length;
        for (var i = 0; i < size; i++)
        {
            var talkInfo = Resources.Load<TalkInfo>($"Assets/TalkInfo({list[i]}-{saveData.CharacterData.Personality})");
            if (talkInfo == null)
            {
                talkInfo = Resources.Load<TalkInfo>($"Assets/TalkInfo({list[i]})");
            }

            if (talkInfo)
            {
                var paramList = talkInfo.VoiceSheet.Param;

                var voiceId = 0;
                foreach (var param in paramList)
                {
                    if (soundList.ContainsKey(voiceId))
                    {
                        soundList[voiceId] = param.fileName;
                    }
                    else
                    {
                        soundList.Add(voiceId, param.fileName);
                    }

                    voiceId++;
                }
            }
        }
    }

    /// <summary>
    /// 再生
    /// </summary>
    public void Play(int id)
    {
        // An id missing from soundList throws KeyNotFoundException.
        TalkManager.PlayVoice(voiceAudio, "Sound\\Voice\\" + soundList[id]);
    }

    /// <summary>
    /// Idsに入っているの音声ファイルをランダムで再生
    /// </summary>
    public void Play(int[] ids)
    {
        AudioClip clip = null;
        // The loop starts at a random index in [0, ids.Length) and steps down until a clip loads.
        // For example, with three ids and a start of 1, it tries ids[1], then ids[0]. If no clip
        // loads, nothing plays.
        for (var randomIndex = UnityEngine.Random.Range(0, ids.Length);
            randomIndex >= 0 && clip == null;
            randomIndex--)
        {
            clip = Resources.Load("Sound\\Voice\\" + soundList[ids[randomIndex]]) as AudioClip;
        }

        if (clip != null)
        {
            TalkManager.PlayVoice(voiceAudio, clip);
        }
    }
}

/*
 * Loads localized texts and tag strings from a Resources asset when the object wakes, and then
 * serves texts by key. Each text is passed through ApplyTag, which puts the saved user's name and
 * family name in place of the tag strings held under "NAME" and "FNAME".
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ローカライズを管理するシステム
/// </summary>
public class LocalizeSystem : SingletonMono<LocalizeSystem>
{
    // テキストの情報
    private Dictionary<string, string> data = new Dictionary<string, string>();
    // タグの情報
    private Dictionary<string, string> tags = new Dictionary<string, string>();

    protected override void Awake()
    {
        base.Awake();

        Load();
    }

    #region リソースからのデータ読み込み

    private void Load()
    {
        LocalizeInfo linfo = Resources.Load<LocalizeInfo>("Assets/LocalizeInfo");
        foreach (var t in linfo.TextSheet.Param)
        {
            // A literal backslash-n in the sheet becomes a real line break. Dictionary.Add throws
            // on a duplicate key, so each key and tag must appear only once in the sheets.
            data.Add(t.key, t.text.Replace("\\n", "\n"));
        }
        foreach (var t in linfo.TagSheet.Param)
        {
            tags.Add(t.tag, t.tagText);
        }
    }

    #endregion

    #region テキスト処理

    /// <summary>
    /// テキストを取得
    /// </summary>
    /// <param name="key">キー</param>
    public string GetText(string key)
    {
        if (data.ContainsKey(key))
        {
            return ApplyTag(data[key]);
        }
        // An unknown key gives null rather than an empty string.
        return null;
    }

    /// <summary>
    /// タグを適応させる
    /// </summary>
    /// <returns>置き換わった文字列</returns>
    /// <param name="str">タグを含んだ文字列</param>
    public string ApplyTag(string str)
    {
        // A tag missing from the sheet gives string.Empty, and String.Replace throws
        // ArgumentException for an empty old value.
        return str.Replace(GetTag("NAME"),  SingletonMono<SaveSystem>.Instance.SaveData.UserData.Name).
                   Replace(GetTag("FNAME"), SingletonMono<SaveSystem>.Instance.SaveData.UserData.FamilyName);
    }

    /// <summary>
    /// タグを適応させる
    /// </summary>
    /// <returns>置き換わった文字列</returns>
    /// <param name="str">タグを含んだ文字列</param>
    public string ApplyTagExcludeBetweenBrackets(string str)
    {
        // Hands the string straight to ApplyTag, so the result is the same.
        return ApplyTag(str);
    }

    /// <summary>
    /// タグから文字列を取得
    /// </summary>
    /// <returns>置き換わった文字列</returns>
    /// <param name="tag">タグ</param>
    public string GetTag(string tag)
    {
        if (tags.ContainsKey(tag))
        {
            return tags[tag];
        }
        return string.Empty;
    }

    #endregion
}

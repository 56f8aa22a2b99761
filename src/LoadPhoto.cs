/*
 * Formats a photo's creation time from the photo I/O system as a year/month/day string, or returns
 * null when no time is available.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class LoadPhoto
{
    // 写真撮影日付文字列を取得
    public static string PhotoDate(string relativePath)
    {
        string photoDate = null;

        // 撮影日付を取得
        DateTime? creationTime = Singleton<PhotoIOSystem>.Instance.GetCreationTime(relativePath);

        // 撮影日付が取得できた場合
        if (creationTime.HasValue)
        {
            photoDate = creationTime.Value.ToString("yyyy/MM/dd");
        }
        return photoDate;
    }
}

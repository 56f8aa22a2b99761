/*
 * Home direction that shows one item-get effect: Begin hands the icon, text and position to the
 * shared effect manager, and Update returns the isPlaying flag that Begin clears.
 */
using UnityEngine;
using System;

/// <summary>
/// アイテム獲得演出
/// </summary>
public class ItemDirection : HomeDirectionBase
{
    GetItemEffectManager.Icon icon;

    string text;
    Vector2 position;

    DateTime waitTime;
    bool isPlaying;

    public ItemDirection(GetItemEffectManager.Icon icon, string text)
    {
        this.icon = icon;
        this.text = text;

        // Without an explicit position the effect is placed at (0, 250).
        position = new Vector2(0f, 250f);
    }

    public ItemDirection(GetItemEffectManager.Icon icon, string text, Vector2 position)
    {
        this.icon = icon;
        this.text = text;
        this.position = position;
    }

    public override void Begin()
    {
        isPlaying   = false;
        waitTime    = DateTimeEx.Now;

        Data.EffectManager.Begin(icon, text, position, null);
    }

    public override bool Update()
    {
        return isPlaying;
    }
}

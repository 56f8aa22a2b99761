using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 着せ替えUIコントローラーアイテム
/// </summary>
public class ClosetSelectorItem : TabSelectorItem
{
}

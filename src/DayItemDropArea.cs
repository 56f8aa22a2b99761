using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// カレンダーの日付アイテム上かどうかを判定する
/// </summary>
public class DayItemDropArea : MonoBehaviour
{

}

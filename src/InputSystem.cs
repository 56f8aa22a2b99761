/*
 * Static helpers over the uGUI event system: an Escape check that ignores presses while a dialog
 * or alarm is showing, a hit test for one object, and a switch for all UI input.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;


//! マルチタッチ対応を想定した入力機能群.
public class InputSystem
{

    private static EventSystem eventSystem = null;



    static EventSystem GetEventSystem
    {
        get
        {
            // The current event system is cached on first use; while none exists, this retries on
            // each call.
            if(eventSystem == null)
            {
                eventSystem = EventSystem.current;
            }

            return eventSystem;
        }
    }



    public static bool GetEscapeDown()
    {
        return !SingletonMono<DialogSystem>.Instance.IsShowing && !SingletonMono<AlarmSystem>.Instance.IsShowing && Input.GetKeyDown(KeyCode.Escape);
    }



    /// <summary>
    /// 指定オブジェクトにタッチ中か判定.
    /// </summary>
    public static bool RaycastTarget(GameObject target)
    {
        // uGUIのRayをとばして、一番近いオブジェクトがこのオブジェクトか判定とりますよー.
        EventSystem systemRef = GetEventSystem;
        PointerEventData pointer = new PointerEventData(systemRef);
        // The test point is the target's pivot projected through the main camera, not an actual
        // touch position.
        pointer.position = Camera.main.WorldToScreenPoint(target.transform.position);
        List<RaycastResult> result = new List<RaycastResult>();
        if(systemRef != null)
        {
            systemRef.RaycastAll(pointer, result);
            // RaycastAll orders hits nearest first, so anything covering the target makes this
            // false.
            if(result.Count > 0)
            {
                return result[0].gameObject == target;
            }
        }

        return false;
    }



    /// <summary>
    /// タッチ制御を有効/無効化.
    /// </summary>
    public static void SetEnable(bool enable)
    {
        EventSystem systemRef = GetEventSystem;
        if(systemRef != null)
        {
            systemRef.enabled = enable;
        }
    }

}

/*
 * Wraps the current Unity Android activity so C# code can call its Java side: the constructor
 * fetches UnityPlayer.currentActivity into the AndroidAdapter base, and each method forwards one
 * named Java call.
 */
using UnityEngine;
using System;

    public class AndroidActivity : AndroidAdapter {
        public AndroidActivity() {
            try {
                using AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                Initialize(player.GetStatic<AndroidJavaObject>("currentActivity"));
            } catch (Exception) {
                Debug.LogWarning("AndroidActivity初期化失敗");
            }
        }

        public int GetLaunchAlarmId() {
            // Returned unchanged when CallMethod does not assign the ref value.
            int alarmId = -1;
            CallMethod<int>("GetLaunchAlarmId", ref alarmId);
            return alarmId;
        }

        public void ClearAlarmFlags() {
            Debug.Log("ClearAlarmFlags");
            CallMethod("ClearAlarmFlags");
        }

        public void SetShowAds(bool enable) {
            CallStaticMethod("SetShowAds", enable);
        }
    }

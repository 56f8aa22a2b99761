/*
 * Singleton that creates one AndroidActivity when constructed and exposes it and its Plugin
 * object.
 */
using UnityEngine;

    public class AndroidSystem : Singleton<AndroidSystem>
    {
        private AndroidActivity activity;

        public AndroidSystem() {
            activity = new AndroidActivity();
        }

        public AndroidJavaObject Activity { get { return activity.Plugin; } }
        public AndroidActivity ActivityAdapter { get { return activity; } }
    }

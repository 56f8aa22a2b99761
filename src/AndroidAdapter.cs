/*
 * Base class that wraps one Java object for Android plugins: a subclass calls Initialize with a
 * class name or an existing object, then calls its Java methods through the protected helpers.
 * When the object has not been set, each helper only logs the method name.
 */
using UnityEngine;

    public class AndroidAdapter {
        /**
            * Javaプラグインクラス
            */
        private AndroidJavaObject plugin;

        public AndroidAdapter() {}

        /**
            * プラグインを取得するメソッド
            */
        public AndroidJavaObject Plugin {
            get { return plugin; }
        }

        /**
            * プラグインを初期化する
            */
        protected void Initialize(string className) {
            // Creates a new Java instance of the named class through its no-argument constructor.
            plugin = new AndroidJavaObject(className);
        }

        /**
            * プラグインを初期化する
            */
        protected void Initialize(AndroidJavaObject obj) {
            plugin = obj;
        }

        /**
            * メソッドを実行する
            */
        protected void CallMethod(string methodName, params object[] args) {
            if (plugin != null) {
                plugin.Call(methodName, args);
            } else {
                Debug.Log("JavaObjectがまだ初期化されていません : " + methodName);
            }
        }

        /**
            * 結果を返すメソッドを実行する
            */
        protected void CallMethod<ReturnType>(string methodName, ref ReturnType val, params object[] args) {
            if (plugin != null) {
                // The result comes back through ref, so when the object is unset val keeps
                // whatever the caller put in it, which then serves as a default.
                val = plugin.Call<ReturnType>(methodName, args);
            } else {
                Debug.Log("JavaObjectがまだ初期化されていません : " + methodName);
            }
        }

        /**
            * 静的なメソッドを実行する
            */
        protected void CallStaticMethod(string methodName, params object[] args) {
            if (plugin != null) {
                // CallStatic reaches a static method of the wrapped object's Java class, not the
                // instance.
                plugin.CallStatic(methodName, args);
            } else {
                Debug.Log("JavaObjectがまだ初期化されていません : " + methodName);
            }
        }

        /**
            * 結果を返す静的なメソッドを実行する
            */
        protected void CallStaticMethod<ReturnType>(string methodName, ref ReturnType val, params object[] args) {
            if (plugin != null) {
                val = plugin.CallStatic<ReturnType>(methodName, args);
            } else {
                Debug.Log("JavaObjectがまだ初期化されていません : " + methodName);
            }
        }
    }

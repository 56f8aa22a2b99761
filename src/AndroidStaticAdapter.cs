/*
 * Counterpart to AndroidAdapter for a Java class rather than an instance: a subclass calls
 * Initialize with the class name and then reaches static methods through the helpers, which only
 * log the method name when Initialize has not run.
 */
using UnityEngine;

    public class AndroidStaticAdapter {
        /**
            * Javaプラグインクラス
            */
        private AndroidJavaClass plugin;

        public AndroidStaticAdapter() {}

        /**
            * プラグインを初期化する
            */
        protected void Initialize(string className) {
            plugin = new AndroidJavaClass(className);
        }

        /**
            * 静的なメソッドを実行する
            */
        protected void CallStaticMethod(string methodName, params object[] args) {
            if (plugin != null) {
                plugin.CallStatic(methodName, args);
            } else {
                Debug.Log("JavaClassがまだ初期化されていません : " + methodName);
            }
        }

        /**
            * 結果を返す静的なメソッドを実行する
            */
        protected void CallStaticMethod<ReturnType>(string methodName, ref ReturnType val, params object[] args) {
            if (plugin != null) {
                // On the unset path val is left as the caller passed it.
                val = plugin.CallStatic<ReturnType>(methodName, args);
            } else {
                Debug.Log("JavaClassがまだ初期化されていません : " + methodName);
            }
        }
    }

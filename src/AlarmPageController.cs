/*
 * Drives the alarm screen's pages: GoBack picks which scene to return to, and ForceChangeTab
 * selects a tab by switching one of two Toggles on.
 */
using UnityEngine;
using UnityEngine.UI;

    /// <summary>
    /// アラーム：ページコントローラー
    /// </summary>
    public class AlarmPageController : PageController
    {
        /// <summary>
        /// ページの種類
        /// </summary>
        public enum PageType
        {
            /// <summary>
            /// AlarmTab casts these values to int for SetPage, so their order fixes each page's
            /// index.
            /// </summary>
            WakeUp,        // 起床アラーム
            SituList,      // 状況アラーム：リスト
            SituInfo,      // 状況アラーム：詳細
            Sound          // 音設定           
        }

        /// <summary>
        /// 戻るを押した時
        /// 各クラスで実装する
        /// </summary>
        protected override void GoBack() {
            // During the tutorial the tutorial state is set to AlarmAfterOK before the Tutorial
            // scene loads; otherwise the Game scene loads.
            if (SingletonMono<TutorialSystem>.Instance.IsTutorial) {
                SingletonMono<TutorialSystem>.Instance.GoTutorial(TutorialSystem.TutoState.AlarmAfterOK);
                SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Tutorial");
            }
            else {
                SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Game");
            }
        }

        public Toggle tab1Toggle;
        public Toggle tab2Toggle;

        /// <summary>
        /// 強制的に現在のタブを切り替える
        /// </summary>
        /// <param name="tabIndex"></param>
        public void ForceChangeTab(int tabIndex) {
            // Only 0 and 1 do anything; any other index leaves both toggles as they are.
            if (tabIndex == 0) {
                tab1Toggle.isOn = true;
            }
            else if (tabIndex == 1) {
                tab2Toggle.isOn = true;
            }
        }
    }

/*
 * Tab toggle for the alarm screen: when its Toggle turns on it asks the controller to show its
 * page and colours its text as selected, and when it turns off it colours the text as unselected.
 * During the tutorial Start shows a mask object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

    /// <summary>
    /// アラーム：タブ
    /// </summary>
    public class AlarmTab : MonoBehaviour
    {
        /// <summary>
        /// メンバ
        /// </summary>
        [SerializeField]
        private AlarmPageController controller;
        [SerializeField]
        private AlarmPageController.PageType page;
        [SerializeField]
        private Toggle toggle;
        [SerializeField]
        private SkinColor textSkin;
        [SerializeField]
        private SoundSe tapSe;

        private bool isExecute = false;     // 実行中フラグ

        [SerializeField]
        private GameObject mask;

        /// <summary>
        /// 初期化処理
        /// </summary>
        void Start()
        {
            // An off tab starts with No_sub, while turning off later uses No_main, so the two
            // unselected looks differ.
            textSkin.Change(toggle.isOn?SkinInfo.Types.Color.Yes_main:SkinInfo.Types.Color.No_sub);
            if (SingletonMono<TutorialSystem>.Instance.IsTutorial)
            {
                mask.SetActive(true);
            }
        }

        /// <summary>
        /// トグルが変わった時
        /// </summary>
        public void OnValueChanged(bool val)
        {
            if (isExecute) return;

            // タブ切り替え
            if (val)
            {
                // The tap sound plays only when SetPage returns true; the text turns to Yes_main
                // either way.
                if (controller.SetPage((int)page, PageAnimator.FadeType.Immidiate)) tapSe.Play();
                textSkin.Change(SkinInfo.Types.Color.Yes_main);
            }
            else
            {
                textSkin.Change(SkinInfo.Types.Color.No_main);
            }
        }
    }

/*
 * Each LateUpdate copies the horizontal anchors of a target RectTransform onto this object's own,
 * so it follows the target left and right while its vertical anchors stay its own.
 */
using UnityEngine;

    /// <summary>
    /// アラーム：タブ切り替えコントローラ
    /// </summary>
    public class AlarmTabController : MonoBehaviour
    {
        private RectTransform target;

        public void SetTarget(RectTransform target) {
            this.target = target;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void LateUpdate()
        {
            // Until SetTarget is called, nothing moves.
            if (target != null)
            {
                var rect = transform as RectTransform;

                var anchorMin = rect.anchorMin;
                anchorMin.x = target.anchorMin.x;
                rect.anchorMin = anchorMin;

                var anchorMax = rect.anchorMax;
                anchorMax.x = target.anchorMax.x;
                rect.anchorMax = anchorMax;
            }
        }
    }

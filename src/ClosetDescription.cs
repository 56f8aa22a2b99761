/*
 * Shows a title and description in an animated panel and, when IDs are given, plays a voice and a
 * random talk motion on the character.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class ClosetDescription : MonoBehaviour
{
    private const string AnimatorParam = "Enable";
    private const int VoiceMin = 82;
    private const int VoiceMax = 90;

    [SerializeField] private Animator animator = null;
    [SerializeField] private TextMeshProUGUI titleText = null;
    [SerializeField] private TextMeshProUGUI descriptionText = null;
    [SerializeField] private ClosetLipSync voicePlayer = null;
    [SerializeField] private CharacterLoader character = null;

    /// <summary>
    /// Used in place of the caller's IDs when the caller passes exactly {0}.
    /// </summary>
    private readonly int[] NormalVoiceIds = new int[]{82,83,84,85, 86, 87, 88, 89, 90, 94, 95, 96};

    // 初期化処理
    public void Init()
    {
        animator.SetBool(AnimatorParam, true);
    }

    // テキスト変更など
    public void Set( string title, string description, int[] voiceIds = null, int[] motionIds = null )
    {
        titleText.text = title;
        descriptionText.text = description;
        // ボイス再生
        if ( voiceIds != null )
        {
            if ( voiceIds.Length > 0 )
            {
                // 子に変更の可能性があるため
                int[] playVoiceIds = null;
                // voice0の場合は必ず鳴らす
                if ( voiceIds.Length == 1 && voiceIds[0] == 0 )
                {
                    // A single 0 selects the normal voice set; any other array goes to the voice
                    // player as given.
                    playVoiceIds = NormalVoiceIds;
                }
                else
                {
                    playVoiceIds = voiceIds;
                }
                voicePlayer.Play(playVoiceIds);
            }
        }
        if ( motionIds != null && motionIds.Length > 0 )
        {
            // Random.Range with ints excludes the upper bound, so with three motion IDs the index
            // is 0, 1 or 2.
            int randomNumber = Random.Range(0, motionIds.Length);
            character.Linker.Animator.SetInteger("SelectNo", motionIds[randomNumber]);
            // SelectNo is set before Talk is triggered, so the chosen motion number is already in
            // place when the trigger fires.
            character.Linker.Animator.SetTrigger("Talk");
        }
    }

    // Showを切り替える
    public void ChangeShow()
    {
        // Flips the same Enable bool that Init sets to true, so each call toggles the panel's
        // animator state.
        animator.SetBool(AnimatorParam, !animator.GetBool(AnimatorParam));
    }



}

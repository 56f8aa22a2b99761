/*
 * Shows and hides the bonus explanation by flipping the animator's "Enable" bool. Show also
 * activates the layout root's parent and rebuilds its layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClosetAboutBonus : MonoBehaviour
{
    private const string AnimatorParam = "Enable";

    [SerializeField]
    private RectTransform layoutRoot = null;
    [SerializeField]
    private Animator animator = null;

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    // ボーナスの説明表示
    public void Show()
    {
        animator.SetBool(AnimatorParam, true);

        // The parent is activated first so that the layout rebuild below runs on an active
        // hierarchy and the sizes are correct at once. Hide leaves the parent active.
        layoutRoot.parent.gameObject.SetActive(true);
        LayoutRebuilder.ForceRebuildLayoutImmediate(layoutRoot);
    }
    // ボーナスの説明非表示
    public void Hide()
    {
        animator.SetBool(AnimatorParam, false);
    }

    void OnExit()
    {
    }
}

/*
 * Connects up to three dialog buttons to public callback actions and shows or hides the dialog
 * through animators. Start adds listeners only for buttons assigned in the inspector. Each click
 * first calls OnSelect on that button's DialogButton component and then invokes the matching
 * action, so the action must be set before any click. Show branches on the serialized dialog type.
 * Terms dialogs stretch the offset and drive a child animator with slide parameters, while other
 * types toggle the Enable bool on this object's own animator.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LicenseDialog : MonoBehaviour
{
    enum DialogType
    {
        License,
        No,
        Terms
    }

    [SerializeField]
    private Button TermsButton;
    [SerializeField]
    private Button DialogButtonNo;
    [SerializeField]
    private Button DialogButtonYes;

    public System.Action OnClickTerms;
    public System.Action OnClickYes;
    public System.Action OnClickNo;

    [SerializeField]
    private DialogType dialogType;

    [SerializeField]
    private RectTransform offset;
    [SerializeField]
    private RectTransform termsOfServiceTMPro;

    private void Start()
    {
        if (TermsButton)
        {
            this.TermsButton.onClick.AddListener(OnClickTermsCallback);
        }
        if (DialogButtonYes)
        {
            this.DialogButtonYes.onClick.AddListener(OnClickYesCallback);
        }
        if (DialogButtonNo)
        {
            this.DialogButtonNo.onClick.AddListener(OnClickNoCallback);
        }
    }

    private void Update()
    {
    }
    private void OnClickYesCallback()
    {
        this. DialogButtonYes.GetComponent<DialogButton>().OnSelect();
        this.OnClickYes();
    }
    private void OnClickNoCallback()
    {
        this.DialogButtonNo.GetComponent<DialogButton>().OnSelect();
        this.OnClickNo();
    }
    void OnClickTermsCallback()
    {
        this.TermsButton.GetComponent<DialogButton>().OnSelect();
        this.OnClickTerms();
    }

    public void Show(bool isShow)
    {
        if(this.dialogType == DialogType.Terms)
        {
            if (isShow && offset)
            {
                // Sets the x anchors to 0 and 1 and keeps the y anchors, so offset spans the full
                // width of its parent.
                offset.anchorMin = new Vector2(0, offset.anchorMin.y);
                offset.anchorMax = new Vector2(1, offset.anchorMax.y);
            }
            if (!isShow)
            {
                // On hide, only the vertical anchored position of the terms text is reset to zero
                // and x is kept, so the next show starts from the top position.
                var vec = termsOfServiceTMPro.anchoredPosition;
                termsOfServiceTMPro.anchoredPosition = new Vector3(vec.x, 0);
            }
            // The same child Animator receives the slide direction and the enable flag, and the
            // Terms branch returns before the non-Terms Enable parameter is touched.
            GetComponentInChildren<Animator>().SetInteger("IsType", (int)(isShow ? PageAnimator.FadeType.SlideUp : PageAnimator.FadeType.SlideDown));
            GetComponentInChildren<Animator>().SetBool("IsEnable", isShow);
            return;
        }
        this.GetComponent<Animator>().SetBool("Enable", isShow);
    }
}

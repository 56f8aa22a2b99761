/*
 * An options page that points the shared tab controller at its own tab target when shown. Its
 * click handlers each open a fixed external address, and its per-frame check returns to the option
 * scene when escape is pressed over the back object.
 */
using UnityEngine;

/// <summary>
/// 開発元
/// </summary>
public class DevelopmentPage : OptionPage
{
    [SerializeField]
    private OptionScene optionScene = null;

    [SerializeField]
    private OptionTabController tabController = null;

    [SerializeField]
    private RectTransform tabTarget = null;

    [SerializeField]
    private GameObject backObject = null;

    public override Animator Enable(FadeType type)
    {
        // The tab controller is retargeted before the base Enable so that it follows this page
        // from the start of the fade-in.
        tabController.SetTarget(tabTarget);
        return base.Enable(type);
    }

    public override Animator Disable(FadeType type)
    {
        return base.Disable(type);
    }

    public void OnClickHPUrl()
    {
        Application.OpenURL("http://studio.example");
    }
	
    public void OnClickTwitterUrl()
    {
        Application.OpenURL("https://twitter.com/example_studio");
    }

    /// <summary>
    /// お問い合わせ
    /// </summary>
    public void OnClickLineUrl()
    {
        Application.OpenURL("https://line.me/R/ti/p/%40LINE_ACCOUNT_ID");
    }

    public void OnClickHexaUrl()
    {
        Application.OpenURL("http://developer.example/");
    }

    private void Update()
    {
        if (InputSystem.GetEscapeDown() &&
            InputSystem.RaycastTarget(backObject))
        {
            optionScene.OnChangeScene();
        }
    }
}

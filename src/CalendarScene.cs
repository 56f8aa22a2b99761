/*
 * Initializes stamp settings, both stamp viewers and the calendar viewer after loading, then
 * either runs a pending concierge edit action or opens the stamp viewer, and starts the calendar
 * tutorial.
 */
using System;
using UnityEngine;

public class CalendarScene : SceneBase
{
	public CalendarViewer calendarViewer;

	public GameObject calendarEventSettingUI;

	public StampViewer stampViewer;

	public StampViewer stampViewerForEdit;

	public StampInfo stampInfo;

	public SoundSe menuSelectSE;

	public SoundSe menuCancelSE;

	public SoundSe decisionSE;

	public override void OnLoadEnd()
	{
		base.OnLoadEnd();
		CalendarStampSetting.Init();
		this.stampViewer.Init();
		this.stampViewerForEdit.Init();
		this.calendarViewer.Init();
		Action action = Singleton<ActionStoreSystem>.Instance.PopAction("EditEventByConcierge");
		if (action != null)
		{
			// The settings UI is activated before invoking the action, so the action runs with
			// that UI already active.
			this.calendarEventSettingUI.SetActive(true);
			action();
		}
		else
		{
			this.stampViewer.Open(false, false);
		}
		SingletonMono<TutorialSystem>.Instance.PlayTutorialEx(TutorialInfo.Ex.TutoEx.Calendar);
	}

	public void PlayMenuSelectSE()
	{
		// An unassigned sound effect is silently skipped rather than played.
		if (this.menuSelectSE != null)
		{
			this.menuSelectSE.Play();
		}
	}

	public void PlayMenuCancelSE()
	{
		if (this.menuCancelSE != null)
		{
			this.menuCancelSE.Play();
		}
	}

	public void PlayDecisionSE()
	{
		if (this.decisionSE != null)
		{
			this.decisionSE.Play();
		}
	}
}

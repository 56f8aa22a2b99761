/*
 * Colors an alarm bar by the alarm system's schedule state and, when pressed, either runs the
 * configured action at once or asks the character first. The schedule callback registered in Awake
 * keeps isNowSleepTime current and is removed again in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AlarmBar : GameBarBase
{
	[SerializeField] private SkinImage bgImage;
	[SerializeField] private SkinColor textColor;

	[SerializeField] private UnityEngine.Events.UnityEvent onPress;
	[SerializeField] private TalkManager talkManager;

	private bool isNowSleepTime;

	protected override void Awake()
	{
		base.Awake();

		OnChange(true);
		// This registration pairs with the removal in OnDestroy and is the only thing that updates
		// isNowSleepTime.
		SingletonMono<AlarmSystem>.Instance.AddScheduleCB(OnChangeCallback);
	}
	private void OnChangeCallback(bool isOn)
	{
		isNowSleepTime = isOn;
		bgImage.Change(isNowSleepTime ? 
			SkinInfo.Types.Image.Yes_sub : SkinInfo.Types.Image.Deactive_sub);
		textColor.Change(isNowSleepTime ?
			SkinInfo.Types.Color.Yes_sub : SkinInfo.Types.Color.Deactive_sub);
	}

	private void OnDestroy()
	{
		var alarmsys = SingletonMono<AlarmSystem>.Instance;
		// The singleton may already be destroyed during teardown, so removal is skipped then.
		if (alarmsys)
		{
			alarmsys.RemoveScheduleCB(OnChangeCallback);
		}
	}

	public void OnPress()
	{
		// おやすみ中はセーブエディット
		// 起きている時は選択会話を挟む
		if (isNowSleepTime)
		{
			onPress.Invoke();
		}
		else
		{
			talkManager.Play(CharaInfo.Talk.Identifier.SetAlarm, /*MultipleAlarmId*/3);
			// Only choice 0 goes on to the action; any other choice drops the press.
			talkManager.TalkChoices.AddCallback((int v) =>
			{
				if (v == 0)
				{
					onPress.Invoke();
				}
			});
		}

	}
}

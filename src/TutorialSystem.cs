/*
 * Keeps tutorial progress in the save data and plays one-off extra tutorials. GoTutorial stores
 * and saves a state. Reaching Last, or starting up already at Last, queues a load-end callback.
 * That callback moves the state to End, resumes the alarm and situation notifications, and plays
 * the closing shop talk once the current home talk has finished. Extra tutorials play only after
 * the main tutorial ends, and only once, because they are marked in PlayedTutorialExList before
 * their dialog opens.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// チュートリアルシステム.
/// 進行度と追加チュートリアルの再生済みをセーブデータに持ちます
/// </summary>
public class TutorialSystem : SingletonMono<TutorialSystem>
{
	/// <summary>
	/// チュートリアルの進行度
	/// </summary>
	public enum TutoState
	{
		/// <summary>
		/// IsTutorial compares against End by declaration order, and the state is saved, so new
		/// states belong before End and existing ones must keep their place.
		/// </summary>
		Begin,
		Name,
		AskSei,
		Alarm,
		AlarmAfterOK,
		AlarmAfterNG,
		ForSei1,
		Calender,
		ForSei2,
		Memo,
		Hair,
		Closet,
		ClosetAf,
		Error,
		Restart,
		Tap1,
		Tap2,
		Tap3,
		Tap4,
		Extention,
		Shop,
		Last,
		End,
	}

	private const string TutorialAssetPath = "Assets/TutorialInfo";

	private SaveData SaveData { get { return SingletonMono<SaveSystem>.Instance.SaveData; } }

	/// <summary>
	/// チュートリアル中か
	/// </summary>
	public bool IsTutorial { get { return SaveData.TutorialState < TutoState.End; } }

	private void Start()
	{
		// ショップ後の会話をせずに終了していたら、起動後のホームで行う
		if (SaveData.TutorialState == TutoState.Last)
		{
			AddTutorialAf();
		}
	}

	/// <summary>
	/// 進行度を進めて保存
	/// </summary>
	public void GoTutorial(TutoState state)
	{
		SaveData.TutorialState = state;
		SingletonMono<SaveSystem>.Instance.Save();

		// ショップ（クローゼット）からホームに戻ったら最後の会話でチュートリアル終了
		if (state == TutoState.Last)
		{
			AddTutorialAf();
		}
	}

	private void AddTutorialAf()
	{
		SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack(() =>
		{
			// Only Last queues this callback, so moving to End here does not queue it again.
			GoTutorial(TutoState.End);
			// チュートリアル中は止めていた通知を始める
			foreach (var notification in Resources.FindObjectsOfTypeAll<AlarmNotification>())
			{
				notification.OnEndTutorial();
			}
			foreach (var notification in Resources.FindObjectsOfTypeAll<SituationNotification>())
			{
				notification.OnEndTutorial();
			}
			StartCoroutine(PlayTutorialAf(FindObjectOfType<TalkManager>()));
		}, 1);
	}

	// ホームの会話（起動時の挨拶など）が終わってから最後の会話
	private IEnumerator PlayTutorialAf(TalkManager talkManager)
	{
		yield return null;
		while (talkManager.IsTalk)
		{
			yield return null;
		}
		talkManager.Play(CharaInfo.Talk.Identifier.Tutorial, (int)TutorialTalk.KeyNo.SHOPaf_, false, null, true);
	}

	/// <summary>
	/// 追加チュートリアルを再生済みか
	/// </summary>
	public bool ChekcTutorialEx(TutorialInfo.Ex.TutoEx ex)
	{
		return SaveData.PlayedTutorialExList.Contains((int)ex);
	}

	/// <summary>
	/// 追加チュートリアルを再生済みにする
	/// </summary>
	public void PlayedTutorialEx(TutorialInfo.Ex.TutoEx ex)
	{
		if (!ChekcTutorialEx(ex))
		{
			SaveData.PlayedTutorialExList.Add((int)ex);
			SingletonMono<SaveSystem>.Instance.Save();
		}
	}

	/// <summary>
	/// 追加チュートリアルを一度だけ再生（チュートリアル中は再生しない）
	/// </summary>
	public void PlayTutorialEx(TutorialInfo.Ex.TutoEx ex)
	{
		if (IsTutorial || ChekcTutorialEx(ex))
		{
			return;
		}
		// The tutorial is marked as played before the asset is read, so it is never retried, even
		// if the sheet has no row for it. Each matching row opens its own dialog.
		PlayedTutorialEx(ex);
		var info = Resources.Load<TutorialInfo>(TutorialAssetPath);
		foreach (var param in info.ExSheet.Param)
		{
			if (param.type == ex)
			{
				SingletonMono<DialogSystem>.Instance.Show(new string[] { param.title, param.text }, "OK", null, DialogSystem.Layout.TitleContent);
			}
		}
	}
}

/*
 * Creates a "System" GameObject, adds the systems, initializes them and applies the process mode
 * from options, then loads the next scene. The scene depends on the saved tutorial state: any
 * state before Shop loads Tutorial, otherwise Game.
 */
using UnityEngine;

/// <summary>
/// 起動シーン.
/// シーンを跨いで残るシステムを作り、チュートリアル中ならチュートリアルへ、終わっていればホームへ進みます
/// </summary>
public class LaunchScene : SceneBase
{
	protected override void Awake()
	{
		base.Awake();

		// Awakeの順: 購入情報 → セーブデータ → それを読むシステム（通知はアラームより先）
		var systems = new GameObject("System");
		systems.AddComponent<AppSystem>();
		systems.AddComponent<IAPSystem>();
		systems.AddComponent<SaveSystem>();
		systems.AddComponent<LocalizeSystem>();
		systems.AddComponent<DataCarrier>();
		systems.AddComponent<SoundSystem>();
		systems.AddComponent<DialogSystem>();
		systems.AddComponent<TutorialSystem>();
		systems.AddComponent<HeaderSystem>();
		systems.AddComponent<LoadSystem>();
		systems.AddComponent<SceneSystem>();
		systems.AddComponent<ProcessModeSystem>();
		systems.AddComponent<NotificationSystem>();
		systems.AddComponent<SNSSystem>();
		systems.AddComponent<AdsSystem>();
		systems.AddComponent<AlarmSystem>();
		systems.AddComponent<ErrorSystem>();

		AppSystem.InitializeSystem();
		SingletonMono<ProcessModeSystem>.Instance.ChangeModeFromOption();

		bool tutorial = SingletonMono<SaveSystem>.Instance.SaveData.TutorialState < TutorialSystem.TutoState.Shop;
		SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, tutorial ? "Tutorial" : "Game");
	}
}

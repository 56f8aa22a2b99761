/*
 * Keeps the single SaveData in memory. At startup it reads SaveData.json under the persistent data
 * path, or creates new data, and Save writes everything back as JSON.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// セーブシステム.
/// 起動時にセーブデータを読み込み、Saveで全て書き出します
/// </summary>
public class SaveSystem : SingletonMono<SaveSystem>
{
	private const string FileName = "/SaveData.json";

	/// <summary>
	/// セーブデータ
	/// </summary>
	public SaveData SaveData { get; private set; }

	private string FilePath
	{
		get { return Application.persistentDataPath + FileName; }
	}

	protected override void Awake()
	{
		base.Awake();

		// Only the surviving singleton loads; a duplicate that SingletonMono destroyed still runs
		// the rest of this Awake.
		if (this == Instance)
		{
			Load();
		}
	}

	/// <summary>
	/// 読み込み.無ければ新規作成
	/// </summary>
	private void Load()
	{
		SaveData = File.Exists(FilePath) ? JsonUtility.FromJson<SaveData>(File.ReadAllText(FilePath)) : new SaveData();
		// Runs for both loaded and newly created data.
		SaveData.ProductData.Initialize();
	}

	/// <summary>
	/// 保存
	/// </summary>
	public void Save()
	{
		File.WriteAllText(FilePath, JsonUtility.ToJson(SaveData));
	}

	/// <summary>
	/// 保存が終わるまで待って保存（購入時）
	/// </summary>
	public void SaveSync()
	{
		// File.WriteAllText already returns only after writing, so this just calls Save.
		Save();
	}
}

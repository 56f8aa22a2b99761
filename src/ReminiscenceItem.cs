/*
 * One replay entry in the reminiscence list. It stays locked until the saved relation level
 * reaches its own needRelationLevel, and on confirmation it loads the Reminiscence scene with a
 * temporary relation level.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReminiscenceItem : MonoBehaviour
{
	public TextMeshProUGUI nameText;

	public int needRelationLevel;

	public int myIndex;

	public Image bg;

	[SerializeField]
	private SoundSe[] soundSE;

	private readonly string[] YesNoDialogButtons = new string[]
	{
		"はい",
		"いいえ"
	};

	public int relationLevelAtTheTime = 1;

	public void Start()
	{
		bool isLock = true;
		if (SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.RelationLevel >= this.needRelationLevel)
		{
			isLock = false;
		}
		// Locked entries hide the name, disable the button and use the deactive skin colors.
		if (isLock)
		{
			this.nameText.text = "？？？？？";
			base.GetComponent<Button>().interactable = false;
			this.bg.color = Singleton<SkinSystem>.Instance.GetColor(SkinInfo.Types.Color.Deactive_sub);
			this.nameText.color = Singleton<SkinSystem>.Instance.GetColor(SkinInfo.Types.Color.Deactive_main);
		}
	}

	public void Open()
	{
		this.soundSE[0].Play();
		SingletonMono<DialogSystem>.Instance.Show(this.nameText.text + "\n\n回想を行ないますか？", this.YesNoDialogButtons, delegate(int i)
		{
			if (i == 0)
			{
				// The current level is captured before it is overwritten, and the load-end
				// callback passes it to the scene as its now-relation level.
				int originalRelationLevel = SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.NowRelationLevel;
				if (this.relationLevelAtTheTime == 10)
				{
					// A value of 10 is stored as 9, and the field keeps that change.
					this.relationLevelAtTheTime = 9;
				}
				Debug.Log("RelationAtTheTime:" + this.relationLevelAtTheTime);
				SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.NowRelationLevel = this.relationLevelAtTheTime;
				// Registered before Load; it finds the object named Reminiscence and passes it the
				// title, index and captured level.
				SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack(delegate()
				{
					ReminiscenceScene reminiscenceScene = GameObject.Find("Reminiscence").GetComponent<ReminiscenceScene>();
					reminiscenceScene.SetTitle(this.nameText.text);
					reminiscenceScene.SetReminiscenceIndex(this.myIndex);
					reminiscenceScene.SetNowRelationLevel(originalRelationLevel);
				}, -1);
				SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Reminiscence");
			}
		}, DialogSystem.Layout.Title, 0);
	}
}

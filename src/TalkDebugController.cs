/*
 * Gathers every talk sheet for the saved character's current relation level into one flat list of
 * lines for debugging, and plays a chosen line through the talk manager. SetData must run before
 * Init or Reset, since both use the character and talk manager it stores. Reset reloads the
 * character's animation and runs the load system before rebuilding the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TalkDebugController : MonoBehaviour {
	
	private CharacterLoader character;

	private TalkManager talkManager;

	public int RelationLevel;
	public int Personality;

	private List<TalkInfo.Serif.SerifParam> textData = new List<TalkInfo.Serif.SerifParam>();
	public List<TalkInfo.Serif.SerifParam> TextData { get { return this.textData; } }
	
	public void SetData(CharacterLoader character, TalkManager talkManager) {
		this.character = character;
		this.talkManager = talkManager;
	}

	public void Reset()
	{
		CharacterData characterData = SingletonMono<SaveSystem>.Instance.SaveData.CharacterData;
		int relationLevel = characterData.NowRelationLevel;
		character.LoadAnimation();

		SingletonMono<LoadSystem>.Instance.Execute();
		Init();
	}

	public void Init() {
		CharacterData characterData = SingletonMono<SaveSystem>.Instance.SaveData.CharacterData;
		int relationLevel = characterData.NowRelationLevel;

		RelationLevel = characterData.NowRelationLevel;
		Personality = characterData.Personality;

		talkManager.Init(-1);
		// The level's entry is a comma-separated list of sheet names, each loaded in turn.
		string talkName = character.CharaInfo.talk[relationLevel < 0 ? characterData.NowRelationLevel : relationLevel];
		string[] talkNameArray = talkName.Split(',');
		int talkNameArrayCount = talkNameArray.Length;

		textData.Clear();
		List<string> voiceNames = new List<string>();
		for (int i = 0; i < talkNameArrayCount; i++) {
			int personalitiyDebug = characterData.Personality;
			// シーンから参照

			TalkInfo talkInfo = Resources.Load<TalkInfo>("Assets/TalkInfo(" + talkNameArray[i] + "-" + personalitiyDebug + ")");
			if(talkInfo == null)
				talkInfo = Resources.Load<TalkInfo>("Assets/TalkInfo(" + talkNameArray[i] + ")");
			if (talkInfo != null)
				talkInfo = Instantiate(talkInfo);
			if (talkInfo) {
				// Voice ids are offset by the voices already gathered, so if earlier sheets held 3
				// voices, id 0 here becomes 3. Negative ids mean no voice and stay as they are.
				int addnum = voiceNames.Count;
				foreach (TalkInfo.Serif.SerifParam param in talkInfo.SerifSheet.Param) {
					if (param.voiceId >= 0) {	// ボイスの配列を1つにケアのための処理
						param.voiceId += addnum;
					}
					textData.Add(param);
				}
				TalkInfo.Voice.VoiceParam[] voiceParams = talkInfo.VoiceSheet.Param;
				foreach (TalkInfo.Voice.VoiceParam voiceParam in voiceParams) {
					voiceNames.Add(voiceParam.fileName);
				}
			}
		}
	}

	public void Play(TalkInfo.Serif.SerifParam text) {
		talkManager.OverwriteSerifParam(text);
		talkManager.Play(text);
	}
}

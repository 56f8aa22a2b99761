/*
 * Fills the closet item strip for the current tab and handles picks. OnChange rebuilds the list
 * from the parser: the available skins, the default voice followed by the unlocked voice
 * functions, or the wearable clothes of the tab's type. It reuses pooled item objects and hides
 * the leftovers. A pick is routed by which of nowSkins and nowClothes is non-null, otherwise it is
 * treated as a voice, and then the description and selection marks are refreshed. Init must run
 * first, because OnChange uses the parser and Init registers the load-end refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// クロゼットのアイテム一覧.
/// 服は着る/外す、スキンはプレビュー、ボイスは性格を選びます
/// </summary>
public class ClosetSubSelector : MonoBehaviour
{
	private const string NoSelectTitle = "未選択";
	private const string NoSelectDescript = "着せ替えたいアイテムを選択してください。";
	private const string DefaultVoiceTitle = "いつものセイ";
	private const string DefaultVoiceDescript = "いつもの話し方に戻します。";
	private const string DefaultVoiceIcon = "voice_default";
	/// <summary>
	/// Voice ids shown with the default voice when it is picked.
	/// </summary>
	private static readonly int[] DefaultVoiceIds = { 0 };

	[SerializeField, Rename("服キャラ")]
	private ClosetCharacter character;
	[SerializeField, Rename("アイテムのプレハブ")]
	private GameObject itemPrefab;
	[SerializeField, Rename("アイテムの親")]
	private RectTransform itemParent;
	[SerializeField]
	private ScrollRect scrollRect;
	[SerializeField, Rename("クロゼットレベル")]
	private ClosetLevel closetLevel;
	[SerializeField, Rename("着せ替え説明")]
	private ClosetDescription description;
	[SerializeField]
	private ClosetScene scene;
	[SerializeField]
	private SoundSe soundSe;

	private ClosetParser parser;
	private ClothesInfo.Types.Type nowType;
	private List<ClosetSubSelectorItem> items = new List<ClosetSubSelectorItem>();

	// 今のタブに並べたもの
	private List<ClothesInfo.Table.TableParam> nowClothes;
	private List<SkinInfo.Data.DataParam> nowSkins;
	/// <summary>
	/// Entry i is the personality for item i: 0 for the default voice, and n for VoiceList[n - 1].
	/// </summary>
	private List<int> nowPersonalities = new List<int>();

	// 説明に出すもの（ボイスは一度だけ鳴らす）
	private string selectTitle = NoSelectTitle;
	private string selectDescript = NoSelectDescript;
	private int[] selectVoiceIds;

	public void Init(ClosetParser parser, ClothesInfo.Types.Type start)
	{
		this.parser = parser;
		character.SetLoadEndCallback(UpdateInfo);
		OnChange((int)start);
	}

	/// <summary>
	/// タブ切り替え
	/// </summary>
	public void OnChange(int type)
	{
		nowType = (ClothesInfo.Types.Type)type;
		// All three lists are reset so that only the list for this tab is set, which OnSelect and
		// IsSelected use to tell tabs apart.
		nowClothes = null;
		nowSkins = null;
		nowPersonalities.Clear();

		int count = 0;
		if (nowType == ClothesInfo.Types.Type.Skin)
		{
			nowSkins = parser.GetCanSkins();
			foreach (var skin in nowSkins)
			{
				SetItem(count++, skin.icon, 0, 0, 0);
			}
		}
		else if (nowType == ClothesInfo.Types.Type.Voice)
		{
			// The default voice is always item 0, with personality 0.
			SetItem(count++, DefaultVoiceIcon, 0, 0, 0);
			nowPersonalities.Add(0);
			var productData = SingletonMono<SaveSystem>.Instance.SaveData.ProductData;
			for (int i = 0; i < parser.VoiceList.Length; ++i)
			{
				// Only unlocked voice functions are listed. If VoiceList has 3 entries and only
				// the second is unlocked, the items are the default voice (0) and personality 2.
				if (productData.HasItemUnlockKey(ProductInfo.Item.Contains.Function, parser.VoiceList[i]))
				{
					SetItem(count++, parser.GetFunction(parser.VoiceList[i]).icon, 0, 0, 0);
					nowPersonalities.Add(i + 1);
				}
			}
		}
		else
		{
			nowClothes = parser.GetCanClothesByType(nowType);
			// A null result lists nothing, and every pooled item is then hidden below.
			if (nowClothes != null)
			{
				foreach (var cloth in nowClothes)
				{
					SetItem(count++, cloth.icon, cloth.coinBonus, cloth.syncBonus, cloth.expBonus);
				}
			}
		}
		// Hides pooled items beyond this tab's count, so active items always run contiguously from
		// 0.
		for (int i = count; i < items.Count; ++i)
		{
			items[i].Disable();
		}

		// Switching tabs resets the description to the not-selected text.
		selectTitle = NoSelectTitle;
		selectDescript = NoSelectDescript;
		selectVoiceIds = null;
		UpdateInfo();

		// The layout is rebuilt first so that the scroll content is reset to the start against its
		// new size.
		LayoutRebuilder.ForceRebuildLayoutImmediate(itemParent);
		Vector2 anchor = scrollRect.content.anchoredPosition;
		anchor.x = 0.0f;
		scrollRect.content.anchoredPosition = anchor;
	}

	private void SetItem(int no, string icon, int coin, int sync, int exp)
	{
		// The pool grows one item at a time until index no exists.
		while (items.Count <= no)
		{
			items.Add(Instantiate(itemPrefab, itemParent).GetComponent<ClosetSubSelectorItem>());
		}
		items[no].Init(no, icon, OnSelect, coin, sync, exp);
		items[no].Enable();
	}

	private void OnSelect(int no)
	{
		// 服のロード中は選べない
		if (character.IsLoading)
		{
			// Picks are dropped without a sound while clothes are loading.
			return;
		}
		soundSe.Play();

		if (nowSkins != null)
		{
			// For skins the change is applied at once, so the refresh can follow straight away.
			var skin = nowSkins[no];
			Select(skin.name, skin.description, skin.voiceId);
			Singleton<SkinSystem>.Instance.ChangeSkin(skin.id);
			UpdateInfo();
		}
		else if (nowClothes != null)
		{
			var cloth = nowClothes[no];
			Select(cloth.name, cloth.description, cloth.voiceId);
			// ロードする時はロード終了時に更新
			if (!character.ChangeClothes(cloth))
			{
				UpdateInfo();
			}
		}
		else
		{
			// Personality is set before UpdateInfo, so IsSelected sees the new value.
			scene.Personality = nowPersonalities[no];
			if (no == 0)
			{
				Select(DefaultVoiceTitle, DefaultVoiceDescript, DefaultVoiceIds);
			}
			else
			{
				// Personality n maps back to VoiceList[n - 1].
				var function = parser.GetFunction(parser.VoiceList[nowPersonalities[no] - 1]);
				Select(function.name, function.description, function.voiceId);
			}
			UpdateInfo();
		}
	}

	private void Select(string title, string descript, int[] voiceIds)
	{
		selectTitle = title;
		selectDescript = descript;
		selectVoiceIds = voiceIds;
	}

	/// <summary>
	/// 選択中の印、レベル表示、説明を更新
	/// </summary>
	private void UpdateInfo()
	{
		// Stops at the first inactive item, which relies on OnChange keeping the active items
		// contiguous from 0.
		for (int i = 0; i < items.Count && items[i].gameObject.activeSelf; ++i)
		{
			items[i].SetSelect(IsSelected(i));
		}
		closetLevel.UpdateUI();
		description.Set(selectTitle, selectDescript, selectVoiceIds);
		// Cleared after being handed to the description, so a later refresh, such as after a
		// clothes load, passes no voice ids unless a new pick sets them.
		selectVoiceIds = null;
	}

	private bool IsSelected(int no)
	{
		if (nowSkins != null)
		{
			return nowSkins[no].id == Singleton<SkinSystem>.Instance.NowId;
		}
		if (nowClothes != null)
		{
			ClosetCharacter.ModelInfo model;
			// A clothes item counts as selected when the character's model in that item's slot has
			// the same id.
			return character.ModelDic.TryGetValue(nowClothes[no].innerType, out model) && model.Id == nowClothes[no].id;
		}
		// On the voice tab, the item is compared with the scene's current personality.
		return nowPersonalities[no] == scene.Personality;
	}
}

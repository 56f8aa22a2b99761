/*
 * One thumbnail in the photo grid. Init stores the photo's relative path and two callbacks, shows
 * the photo's date and starts loading the image file from disk in a coroutine. In detail mode a
 * tap hands the path and this item to the detail view callback. In delete mode a tap toggles a
 * check mark and reports the change to the lineup.
 */
using System;
using System.Collections;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PhotoItem : MonoBehaviour
{
	[SerializeField]
	private RawImage photoRawImage;

	[SerializeField]
	private Button photoButoon;

	[SerializeField]
	private GameObject checkBox;

	[SerializeField]
	private GameObject check;

	[SerializeField]
	private TextMeshProUGUI dateText;

	private DetailView.EnableDelegate enableCB;

	private string relativePath;

	private LineUp.ToActiveDelegate checkChangedCB;

	[SerializeField]
	private SoundSe[] soundSE;

	public bool IsChecked
	{
		get
		{
			return this.check.activeSelf;
		}
	}

	public RawImage PhotoRawImage
	{
		get
		{
			return this.photoRawImage;
		}
	}

	public string RelativePath
	{
		get
		{
			return this.relativePath;
		}
	}

	public bool Init(string relativePath, DetailView.EnableDelegate enableCB, LineUp.ToActiveDelegate checkChangedCB)
	{
		this.relativePath = relativePath;
		this.enableCB = enableCB;
		this.checkChangedCB = checkChangedCB;
		// The placeholder stays if PhotoDate throws, since the exception is only logged.
		this.dateText.text = "0000/00/00";
		try
		{
			this.dateText.text = LoadPhoto.PhotoDate(relativePath);
			if (relativePath != null)
			{
				base.StartCoroutine(this.AsyncLoadPhoto(relativePath));
			}
		}
		catch (Exception ex)
		{
			Debug.Log(ex.Message);
		}
		return true;
	}

	private void OnDestroy()
	{
		// The texture is created by AsyncLoadPhoto for this item, so it is destroyed here.
		Destroy(this.photoRawImage.texture);
	}

	public IEnumerator AsyncLoadPhoto(string relativePath)
	{
		string directoryPath;
		string filePath;
		PhotoIOSystem.GetPath(relativePath, out directoryPath, out filePath);
		if (!File.Exists(filePath))
		{
			Debug.Log("写真がない" + filePath);
			yield break;
		}
		WWW www = new WWW("file://" + filePath);
		while (!www.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		Texture2D texture = new Texture2D(Screen.width, Screen.width, TextureFormat.RGBA32, false);
		www.LoadImageIntoTexture(texture);
		if (texture == null)
		{
			yield break;
		}
		// The texture starts out sized to the screen width on both sides and is rescaled to a 256
		// by 256 thumbnail.
		TextureScale.Bilinear(texture, 256, 256);
		this.photoRawImage.texture = texture;
		www.Dispose();
	}

	public void DeletePhoto()
	{
		bool isSuccess = Singleton<PhotoIOSystem>.Instance.DeletePhoto(this.relativePath);
		if (!isSuccess)
		{
			Singleton<PopupMessageSystem>.Instance.PopupMessage("写真の削除に失敗しました", string.Empty);
			return;
		}
		Debug.Log("削除した!");
	}

	public void OnChosen()
	{
		Debug.Log("Detail");
		// A hidden checkbox means the item is in detail mode.
		if (!this.checkBox.activeSelf)
		{
			this.enableCB(this.relativePath, this);
		}
		else
		{
			this.OnCheck();
		}
	}

	public void ChangeSelectMode(PhotoItem.Mode mode)
	{
		if (mode == PhotoItem.Mode.Detail)
		{
			this.checkBox.SetActive(false);
		}
		else if (mode == PhotoItem.Mode.Delete)
		{
			this.checkBox.SetActive(true);
			// Entering delete mode clears any earlier check.
			this.check.SetActive(false);
		}
	}

	public void OnCheck()
	{
		// soundSE[0] plays when checking and soundSE[1] when unchecking, before the toggle flips.
		if (!this.check.activeSelf)
		{
			this.soundSE[0].Play();
		}
		else
		{
			this.soundSE[1].Play();
		}
		this.check.SetActive(!this.check.activeSelf);
		this.checkChangedCB();
	}

	public enum Mode
	{
		Detail,
		Delete
	}
}

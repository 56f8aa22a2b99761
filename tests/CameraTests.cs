using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The camera and the album, reached from home's menu.</summary>
public abstract class PhotoTest : HomeScreenTest
{
	/// <summary>Home's menu opens the camera on a phone with one camera; its first-visit tip is closed.</summary>
	protected static CameraModeScene OpenCamera(bool firstVisit = true)
	{
		// A single device, so the camera has no other one to switch to.
		WebCamTexture.devices = new[] { new WebCamDevice { name = "back" } };
		Tap("カメラ");
		WaitLoaded();
		Assert.DoesNotContain("続ける", Showing());
		if (firstVisit) Tap("OK");
		return GameObject.Find("CameraMode").GetComponent<CameraModeScene>();
	}

	/// <summary>Taps the camera screen's button or switch of that name.</summary>
	protected static void Press(string name)
	{
		var control = GameObject.Find(name);
		// Toggles are flipped directly, because a click would not pass through their group.
		// Anything else is clicked.
		if (control.GetComponent<Toggle>() is Toggle toggle) Tap(toggle);
		else Click(control);
	}

	/// <summary>Taps that toggle: it flips as its group lets it.</summary>
	protected static void Tap(Toggle toggle)
	{
		toggle.isOn = !toggle.isOn;
		Player.Frame();
	}
}

public class CameraTests : PhotoTest
{
	// The scene file: the model parent of the loader is the one the pose, face and adjust parts use; two poses (the
	// second locked below level 3), two faces in a group that may be all off; the look-at centre at her face; the save
	// check, the self-timer footer (its count on it) and the share reward dialog (its close button) hidden; the back buttons.
	internal static void Wire(GameObject root)
	{
		var scene = root.GetComponent<CameraModeScene>();
		scene.SaveCheckUIRootGameObject.SetActive(false);
		scene.selfTimerText.transform.SetParent(scene.selfTimerFooter.transform, false);
		scene.selfTimerFooter.SetActive(false);
		scene.shareRewardDialog.dialogObject.SetActive(false);
		Add<Button>(scene.shareRewardDialog.dialogObject, "close").onClick.AddListener(scene.shareRewardDialog.OnButton);
		var c = scene.character;
		c.pose.modelParent = c.face.modelParent = c.adjust.modelParent = Get<Transform>(scene.characterLoader, "modelParent").gameObject;
		for (int i = 1; i <= 2; i++)
		{
			var toggle = Add<Toggle>(c.poseList.gameObject, "pose" + i);
			var item = toggle.gameObject.AddComponent<PoseListItem>();
			item.myIndex = i;
			// Pose 1 needs level 0 and pose 2 needs level 3, so pose 2 is locked at the starting
			// level.
			item.needRelationLevel = 3 * (i - 1);
			toggle.onValueChanged.AddListener(item.OnToggleChanged);
		}
		var faces = Add<ToggleGroup>(c.faceList.gameObject, "faces");
		// Switch-off is allowed so that tapping the only face that is on can leave none on.
		faces.allowSwitchOff = true;
		Set(c.faceList, "items", new[] { 0, 1 }.Select(i => { var t = Add<Toggle>(faces.gameObject, "face" + i); t.group = faces; return t; }).ToArray());
		c.lookAt.lookCenterObj.position = new Vector3(540f, 1200f, 0f);
		// the mode switches, one of each pair at a time, and the footer's and the save check's buttons
		var adjustModes = Add<ToggleGroup>(scene.UIRootGameObject, "adjustModes");
		var motionModes = Add<ToggleGroup>(scene.UIRootGameObject, "motionModes");
		// Switch-off is allowed so a mode can be tapped off again, as look mode is later.
		adjustModes.allowSwitchOff = motionModes.allowSwitchOff = true;
		foreach (var (group, mode, handler) in new (ToggleGroup, string, UnityAction<bool>)[] { (adjustModes, "adjustMode", c.SwitchAdjustMode), (adjustModes, "lookMode", c.SwitchLookMode), (motionModes, "poseMode", c.SwitchPoseMode), (motionModes, "faceMode", c.SwitchFaceMode) })
		{
			var toggle = Add<Toggle>(group.gameObject, mode);
			toggle.group = group;
			toggle.onValueChanged.AddListener(handler);
		}
		scene.timerButton.gameObject.AddComponent<Button>().onClick.AddListener(scene.timerButton.ChangeTimer);
		Add<Button>(scene.defaultFooter, "shutterButton").onClick.AddListener(scene.OnShutter);
		Add<Button>(scene.defaultFooter, "albumButton").onClick.AddListener(scene.OnClickAlbumButton);
		Add<Button>(scene.SaveCheckUIRootGameObject, "savePhotoButton").onClick.AddListener(scene.SavePhoto);
		SceneFiles.Back(scene.backObject, scene.OnBack);
		SceneFiles.Back(scene.backObject2, scene.FailedOrCancelSavePhoto);
	}

	static float Param(CameraModeScene scene, string id) { return scene.characterLoader.Model.Parameters.First(p => p.Id == id).Value; }

	[Fact]
	public void PosesFacesMoveScaleGazeAndTheSelfTimerArrangeSei()
	{
		Home(12);
		var scene = OpenCamera();
		Assert.False(scene.selfTimerFooter.activeSelf || scene.shareRewardDialog.dialogObject.activeSelf);
		var c = scene.character;
		var model = c.adjust.modelParent.transform;
		var animator = model.GetChild(0).GetComponent<Animator>();
		var poses = c.poseList.GetComponentsInChildren<PoseListItem>();
		Assert.False(poses[1].GetComponent<Toggle>().enabled);

		// A pose is kept as the last one chosen; a face is shown while its item is on, one at a time.
		Press("poseMode");
		Tap(poses[0].GetComponent<Toggle>());
		Assert.Equal(1, animator.GetInteger("SelectNo"));
		Assert.Equal(1, Save.LastSelectedPoseIndex);
		Assert.Contains(1, Save.AlreadySelectedPoseItemIndexList);
		Press("faceMode");
		var faces = c.faceList.GetComponentsInChildren<Toggle>();
		Tap(faces[1]);
		Assert.Equal(1, animator.GetInteger("SubSelectNo"));
		Tap(faces[0]);
		Assert.Equal(0, animator.GetInteger("SubSelectNo"));
		Assert.False(faces[1].isOn);
		Assert.Equal(1f, animator.GetLayerWeight(1));
		// Tapped off, no face is on: her own one comes back.
		Tap(faces[0]);
		Assert.DoesNotContain(faces, f => f.isOn);
		Assert.Equal(0f, animator.GetLayerWeight(1));

		// Drag moves Sei, a pinch scales her (at most 2 times).
		Press("adjustMode");
		Input.Touches.Add(new Touch { phase = TouchPhase.Began, position = new Vector2(500, 800) });
		Player.Frame();
		c.adjust.OnPointerDrag(new PointerEventData(null) { position = new Vector2(600, 850) });
		Player.Frame();
		// The drag goes from (500, 800) to (600, 850), moving the model by (100, 50).
		Assert.Equal(new Vector3(100, 50, 0), model.localPosition);
		Input.Touches.Add(new Touch { phase = TouchPhase.Began, position = new Vector2(500, 1000) });
		Player.Frame();
		Input.Touches[0] = new Touch { phase = TouchPhase.Moved, position = new Vector2(500, 700) };
		Input.Touches[1] = new Touch { phase = TouchPhase.Moved, position = new Vector2(500, 1100) };
		Player.Frame();
		// The fingers' distance grows from 200 to 400. The scale ends at 1.4, under its cap of 2.
		Assert.Equal(1.4f, model.localScale.x, 3);
		Input.Touches.Clear();

		// In look mode a tap turns her eyes and head toward it.
		Press("lookMode");
		// The top-left corner lies left of and above the look centre set in Wire at (540, 1200).
		c.lookAt.OnPointerDown(new PointerEventData(null) { position = new Vector2(0, 1920) });
		Player.Run(0.5f);
		Assert.Equal(-1f, Param(scene, "PARAM_EYE_BALL_X"));
		Assert.Equal(30f, Param(scene, "PARAM_ANGLE_Y"));
		// Look mode off, the gaze lets go: her own motion (set here) turns her head again.
		Press("lookMode");
		Player.Run(0.5f);
		scene.characterLoader.Model.Parameters.First(p => p.Id == "PARAM_ANGLE_Y").Value = 0f;
		Player.Frame();
		Assert.Equal(0f, Param(scene, "PARAM_ANGLE_Y"));

		// The self-timer counts 3 seconds aloud, then takes the shot, its count gone: the live camera stops on the photo.
		var at = ((RectTransform)c.transform).anchoredPosition;
		Click(scene.timerButton.gameObject);
		Assert.Equal("3", scene.timerButton.text.text);
		Press("shutterButton");
		Assert.Equal("3", scene.selfTimerText.text);
		// 1.2 s in, the count has gone from 3 to 2. The shot comes only after the full 3 s.
		Player.Run(1.2f);
		Assert.Equal("2", scene.selfTimerText.text);
		Assert.Equal("s_0_111_2", scene.selfTimerVoice.clip.name);
		Assert.False(scene.SaveCheckUIRootGameObject.activeSelf);
		Player.Run(2f);
		Assert.True(scene.SaveCheckUIRootGameObject.activeSelf);
		Assert.DoesNotContain("1", Showing());
		Assert.False(scene.UIRootGameObject.activeSelf);
		Assert.IsType<Texture2D>(scene.CameraModeBG.GetComponentInChildren<RawImage>().texture);

		// The back key throws the shot away (Sei back where she stood), then goes home.
		BackKey();
		Assert.False(scene.SaveCheckUIRootGameObject.activeSelf);
		Assert.True(scene.UIRootGameObject.activeSelf);
		Assert.Equal(at, ((RectTransform)c.transform).anchoredPosition);
		BackKey();
		WaitLoaded();
		Assert.Equal("Game", Scene);
	}

	[Fact]
	public void APhotoIsSavedToTheAlbumAndThePhoneAndSharingItGivesTicketsOnceADay()
	{
		Home(12);
		var scene = OpenCamera();
		var background = scene.CameraModeBG.GetComponentInChildren<RawImage>();
		Assert.True(((WebCamTexture)background.texture).isPlaying);
		// The camera's 4:3 picture is cut to its middle square; the photo, taken from the screen, is shown whole.
		Assert.Equal(0.75f, background.uvRect.width);
		int tickets = Save.ItemData.GetItemCount(ItemInfo.Item.ID.Ticket);
		Press("shutterButton");
		Player.Run(0.2f);
		Assert.Single(AndroidPhone.CallsTo("PlayShutterSound"));
		Assert.Equal(1f, background.uvRect.width);
		Press("savePhotoButton");
		// A second press must not save a second copy; the list below holds one path.
		Press("savePhotoButton");

		// The file name carries the clock's date and time, here 11 December 2026 at 12:00.
		const string photo = "/Photo/MakeS-2026-12-11-12-0-0-0.jpg";
		Assert.Equal(new[] { photo }, Save.SavedImageFilePathList);
		Assert.Equal(File.ReadAllBytes(DataPath + photo), File.ReadAllBytes(Path.Combine(AndroidPhone.ExternalStorageFolder, "MakeS-2026-12-11-12-0-0-0.jpg")));
		Assert.Contains("保存が完了しました", Showing());
		Tap("Twitter");
		Assert.Equal(DataPath + photo, AndroidPhone.CallsTo("ShareTwitter").Single().Args[1]);
		Tap("OK");
		Click(scene.shareRewardDialog.dialogObject.transform.Find("close").gameObject);
		Assert.False(scene.shareRewardDialog.dialogObject.activeSelf);
		Assert.True(((WebCamTexture)background.texture).isPlaying);
		Assert.True(scene.UIRootGameObject.activeSelf);
		Assert.Equal(0.75f, background.uvRect.width);

		// The reward is kept; a second share the same day gives nothing.
		DateTimeEx.Now = DateTimeEx.Now.AddSeconds(1);
		Restart();
		// The share gave two tickets, and they survive the restart.
		Assert.Equal(tickets + 2, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Ticket));
		scene = OpenCamera(false);
		Press("shutterButton");
		Player.Run(0.2f);
		Press("savePhotoButton");
		Tap("Line");
		Tap("OK");
		Assert.Equal(2, Save.SavedImageFilePathList.Count);
		Assert.Equal(tickets + 2, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Ticket));
	}

	[Fact]
	public void TheAlbumHoldsAt99Photos()
	{
		Home(12);
		// 99 stored paths fill the album. The warning shows on opening and again on the shutter,
		// and no shot is offered for saving.
		Save.SavedImageFilePathList.AddRange(Enumerable.Range(0, 99).Select(i => "/Photo/" + i + ".jpg"));
		var scene = OpenCamera();
		Assert.Contains("アルバムが写真でいっぱいです", Showing());
		Tap("OK");
		Press("shutterButton");
		Player.Run(0.5f);
		Assert.Contains("アルバムが写真でいっぱいです", Showing());
		Assert.False(scene.SaveCheckUIRootGameObject.activeSelf);

		// The back button goes home.
		Click(scene.backObject);
		WaitLoaded();
		Assert.Equal("Game", Scene);
	}

	[Fact]
	public void WithoutStoragePermissionThePhotoIsNotKept()
	{
		// The phone refuses storage permission.
		AndroidPhone.Answers["CheckWriteExternalStoragePermission"] = args => false;
		Home(12);
		var scene = OpenCamera();
		Press("shutterButton");
		Player.Run(0.2f);
		Press("savePhotoButton");
		Assert.Contains("保存に失敗しました", Showing());
		Assert.Equal("ストレージへのアクセスが\n許可されていません", AndroidPhone.CallsTo("PopupMessage").Single().Args[0]);
		Assert.Empty(Save.SavedImageFilePathList);
		// Nothing is written to the photo folder either.
		Assert.Empty(Directory.GetFiles(DataPath + "/Photo"));
	}
}

using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What the first-run scene files hold beyond the stand-in's filling: the tutorial talk's two BGMs (start-up, after
/// the reboot) and the profile form's three inputs (name, birthday drums, four job toggles). Every run on a new save
/// comes here, so they are wired for the whole test run.
/// </summary>
static class FirstRunSceneFiles
{
	internal static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	internal static T Get<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}

	internal static T Add<T>(Component parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	[ModuleInitializer]
	internal static void Init()
	{
		SceneManager.sceneLoaded += (scene, mode) =>
		{
			var root = GameObject.Find(scene.name);
			if (scene.name == "Tutorial")
			{
				var talk = root.GetComponentInChildren<TutorialTalk>(true);
				var tags = new[] { SoundInfo.BgmTag.Tag.Turing_aquarium, SoundInfo.BgmTag.Tag.Electricity_falling_day };
				Set(talk, "soundBgm", tags.Select(tag => { var bgm = Add<SoundBgm>(talk, "bgm"); bgm.SetTag(tag); return bgm; }).ToArray());
			}
			else if (scene.name == "UserMaking")
			{
				Set(root.GetComponent<UserMakingScene>(), "inputSaves", ProfileForm(root.GetComponent<UserMakingScene>()));
			}
		};
	}

	/// <summary>The name fields, the birthday drums (12 months, the day drum following the month) and the job toggles.</summary>
	internal static InputSave[] ProfileForm(Component parent)
	{
		var name = Add<UserInputName>(parent, "name");
		var birthday = Add<UserInputBirthday>(parent, "birthday");
		Get<VerticalScroll>(birthday, "birthdayMonth").MaxContentCount = 12;
		Get<VerticalScroll>(birthday, "birthdayMonth").OnValueChanged.AddListener(birthday.OnInputBirthMonth);
		Get<VerticalScroll>(birthday, "birthdayDay").MaxContentCount = 31;
		var job = Add<UserInputJob>(parent, "job");
		var group = Add<ToggleGroup>(job, "jobs");
		Set(job, "toggleGroup", Enumerable.Range(0, 4).Select(i => { var t = Add<Toggle>(group, "job" + i); t.group = group; return t; }).ToArray());
		return new InputSave[] { name, birthday, job };
	}
}

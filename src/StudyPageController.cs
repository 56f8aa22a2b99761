/*
 * Names the study pages by index; going back loads the Game scene.
 */
using UnityEngine;

public class StudyPageController : PageController
{
	public enum PageType
	{
		Select,
		Check,
		Execute
	}

	protected override void GoBack()
	{
		SingletonMono<SceneSystem>.Instance.Load( SceneSystem.Type.SCENE, "Game" );
	}
}

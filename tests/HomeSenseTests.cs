/*
 * Tests how the character on home answers the senses: touch and drag turn her eyes and head,
 * pulling a part moves it, the gyro's gravity and acceleration make her lean and speak, and
 * microphone input picks a reaction. Param reads a model parameter by its id. Pointer builds a
 * pointer event at a position with an optional sideways delta. Each test makes a user, opens home
 * and runs four seconds before feeding input through the component handlers, Input.gyro or
 * Microphone.Hear.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class HomeSenseTests : HomeScreenTest
{
	/// <summary>
	/// First throws when no parameter has that id.
	/// </summary>
	static float Param(string id) { return Part<CharacterLoader>().Model.Parameters.First(p => p.name == id).Value; }
	static PointerEventData Pointer(float x, float y, float dx = 0f) { return new PointerEventData(null) { position = new Vector2(x, y), delta = new Vector2(dx, 0f) }; }

	[Fact]
	public void EyesFollowATouchAndAPulledPartFollowsTheFinger()
	{
		User();
		Home();
		Player.Run(4);

		var lookAt = Part<CharaLookAt>();
		// A press at the top-right corner turns her eyes close to +1 on both axes and her head
		// past 25. A drag to the bottom-left turns them to the other limits.
		lookAt.OnPointerDown(Pointer(Screen.width, Screen.height));
		Player.Run(1);
		Assert.True(Param("PARAM_EYE_BALL_X") > 0.9f && Param("PARAM_EYE_BALL_Y") > 0.9f && Param("PARAM_ANGLE_X") > 25f);
		lookAt.OnPointerDrag(Pointer(0f, 0f));
		Player.Run(1);
		Assert.True(Param("PARAM_EYE_BALL_X") < -0.9f && Param("PARAM_ANGLE_Y") < -25f);
		lookAt.OnPointerUp(Pointer(0f, 0f));

		var physics = Part<CharacterLoader>().Linker.Physics;
		var pull = Part<CharaTouchObj>();
		// An entry moving 10 pixels sideways sets PARAM_HAIR_FRONT to 1 within two frames and
		// stops physics. Exit brings physics back within 0.5 seconds and disables the pull.
		pull.OnEnter(Pointer(300f, 600f, 10f));
		Player.Frame();
		Player.Frame();
		Assert.Equal(1f, Param("PARAM_HAIR_FRONT"));
		Assert.False(physics.enabled);
		pull.OnExit();
		Player.Run(0.5f);
		Assert.False(pull.enabled);
		Assert.True(physics.enabled);
	}

	[Fact]
	public void TiltingTurningAndShakingThePhoneMakeHerLeanAndAnswer()
	{
		User();
		Home();
		Player.Run(4);
		var root = Get<Transform>(Part<Character>(), "rootTransform");

		// Gravity tipped to the side brings the tilt line and a lean of over one degree. Flat
		// gravity returns the lean to 0 to three places.
		Input.gyro.gravity = new Vector3(-0.8f, 0f, -0.6f);
		Player.Run(0.5f);
		Assert.Equal("わわっ、傾いてるよ", Says);
		Assert.True(root.localEulerAngles.z > 1f);
		Player.Run(4);
		Input.gyro.gravity = new Vector3(0f, 0f, -1f);
		Player.Run(2);
		Assert.Equal(0f, root.localEulerAngles.z, 3);

		// Positive y gravity brings the upside-down line.
		Input.gyro.gravity = new Vector3(0f, 0.9f, -0.4f);
		Player.Run(0.5f);
		Assert.Equal("さかさまだよ！", Says);
		Input.gyro.gravity = new Vector3(0f, 0f, -1f);
		Player.Run(4);

		// An acceleration of 2 on x sets SelectNo to 38. Clearing it brings the dizzy line, and
		// after four seconds the gyro state is None.
		Input.gyro.userAcceleration = new Vector3(2f, 0f, 0f);
		Player.Run(0.5f);
		Assert.Equal(38, Part<CharacterStateData>().Animator.GetInteger("SelectNo"));
		Input.gyro.userAcceleration = Vector3.zero;
		Player.Run(0.5f);
		Assert.Equal("ふう、目が回った…", Says);
		Player.Run(4);
		Assert.Equal(CharacterStateData.GyroStateEnum.None, Part<CharacterStateData>().GyroState);
	}

	[Fact]
	public void WithTheGyroOptionOffOrWhileSheTalksTiltingDoesNothing()
	{
		// With the gyro option off, a tilt neither starts talk nor leans her.
		User(s => s.OptionData.Gyro = false);
		Home();
		Player.Run(4);
		var root = Get<Transform>(Part<Character>(), "rootTransform");

		Input.gyro.gravity = new Vector3(-0.8f, 0f, -0.6f);
		Player.Run(1);
		Assert.False(Part<TalkController>().IsTalk);
		Assert.Equal(0f, root.localEulerAngles.z);

		Input.gyro.gravity = new Vector3(0f, 0f, -1f);
		Save.OptionData.Gyro = true;
		// With the option back on, a long tap on Head starts talk first. A tilt during that talk
		// leaves the lean at 0.
		Touch(Part<CharaReaction>().OnLongTap, "Head", 0.5f);
		Input.gyro.gravity = new Vector3(0.8f, 0f, -0.6f);
		Player.Run(1);
		Assert.Equal("頭、ぽんぽんってしてくれるの好き", Says);
		Assert.Equal(0f, root.localEulerAngles.z);
	}

	[Fact]
	public void SpeakingOrANoiseMakesHerAnswer()
	{
		User();
		Home();
		Player.Run(4);
		var animator = Part<CharacterStateData>().Animator;

		// A buffer of 1024 samples at 0.2 sets SelectNo to 39.
		Microphone.Hear(Enumerable.Repeat(0.2f, 1024).ToArray());
		Player.Frame();
		Assert.Equal(39, animator.GetInteger("SelectNo"));

		// SelectNo is reset and a silent buffer is heard between the two. Random is seeded before
		// the loud buffer, so the drawn reaction is 40 on every run.
		animator.SetInteger("SelectNo", 0);
		Microphone.Hear(new float[1024]);
		Player.Frame();
		UnityEngine.Random.InitState(0);
		Microphone.Hear(Enumerable.Repeat(0.9f, 1024).ToArray());
		Player.Frame();
		Assert.Equal(40, animator.GetInteger("SelectNo"));
	}
}

/*
 * Enables the gyroscope and, while the Gyro option is on, turns gravity and user acceleration into
 * character events every frame. The tilt ratio is sent every frame. Tilt, inversion and shaking
 * are edge-triggered: fields hold the previous frame's thresholded state, and events fire only
 * when that state changes.
 */
using UnityEngine;

/// <summary>
/// 端末の傾きと振りを読み、キャラクターに伝えます
/// </summary>
public class GyroManager : MonoBehaviour
{
	// 傾いたとみなす重力の横成分
	private const float TiltThreshold = 0.5f;
	// 逆さまとみなす重力の縦成分
	private const float InvertThreshold = 0.5f;
	// 振ったとみなす加速度
	private const float ShakeThreshold = 1.5f;

	[SerializeField]
	private Character character;

	private int tilt;
	private bool inverted;
	private bool shaking;

	private void Awake()
	{
		Input.gyro.enabled = true;
	}

	/// <summary>
	/// 重力の向き
	/// </summary>
	public Vector3 GetGravity()
	{
		return Input.gyro.gravity;
	}

	private void Update()
	{
		if (!SingletonMono<SaveSystem>.Instance.SaveData.OptionData.Gyro)
		{
			return;
		}
		Vector3 gravity = GetGravity();
		// Maps gravity.x from -1..1 to 0..1; for example, x = -0.2 gives 0.4.
		character.OnUpdatedTiltRatio(Mathf.Clamp01(0.5f + gravity.x * 0.5f));

		// Tilt is -1 at x ≤ -0.5, 1 at x ≥ 0.5 and 0 otherwise; returning to 0 fires no event.
		int nowTilt = gravity.x <= -TiltThreshold ? -1 : gravity.x >= TiltThreshold ? 1 : 0;
		if (nowTilt != tilt)
		{
			tilt = nowTilt;
			if (tilt < 0)
			{
				character.OnTiltedLeft();
			}
			else if (tilt > 0)
			{
				character.OnTiltedRight();
			}
		}

		bool nowInverted = gravity.y >= InvertThreshold;
		// Fires only on the frame the device becomes inverted, not while it stays inverted.
		if (nowInverted && !inverted)
		{
			character.OnInverted();
		}
		inverted = nowInverted;

		bool nowShaking = Input.gyro.userAcceleration.magnitude >= ShakeThreshold;
		if (nowShaking != shaking)
		{
			shaking = nowShaking;
			if (shaking)
			{
				character.OnShakeStart();
			}
			else
			{
				character.OnShakeEnd();
			}
		}
	}
}

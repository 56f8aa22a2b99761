/*
 * Shows touch feedback for a tutorial screen. Tap, long tap, flick and swipe each play a one-shot
 * particle effect at the pointer's screen point, mapped onto the canvas, and also play a sound. A
 * separate particle effect is placed where the pointer goes down and is stopped when it comes up.
 * The component is enabled on pointer down and disabled on pointer up. An error animation can be
 * started and later ended with a trigger.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TutoEffect : MonoBehaviour
{
	/// <summary>
	/// Cast to int, these values index tapEffects, so Tap to Swipe are 0 to 3 and must match the
	/// array's order.
	/// </summary>
	private enum TapType
	{
		Tap,
		LongTap,
		Flick,
		Swipe,
		None
	}

	// エフェクト配置用のキャンバス
	[SerializeField]
	private Canvas canvas;

	// タップ時に表示するエフェクト(タップ、ロングタップ、フリック、スワイプ順)
	[SerializeField]
	private ParticleSystem[] tapEffects;

	// タッチ中に表示するエフェクト
	[SerializeField]
	private ParticleSystem strapEffect;

	// タッチ中のPointerは参照する
	private PointerEventData nowPointerEvent;

	// エラー時の星エフェクト
	[SerializeField]
	private Animator errorEffect;

	[SerializeField]
	private SoundSe tounchSe;

	// タッチした位置にエフェクトを表示する
	private void PlayEffect( Vector2 screenPos, Camera cam, int no )
	{
		Vector3 worldPos;
		// 座標を取得
		RectTransformUtility.ScreenPointToWorldPointInRectangle( canvas.transform as RectTransform, screenPos, cam, out worldPos );

		// Flattens the point onto z = 0 so the effect is placed on that plane.
		worldPos.z = 0;

		// エフェクト再生
		GameObject particleObj = tapEffects[ no ].gameObject;
		particleObj.transform.position = worldPos;
		// An inactive object is switched on rather than played, and an active one is restarted
		// with Play, so repeated taps reuse the same instance.
		if( particleObj.activeSelf == false )
		{
			particleObj.SetActive( true );
		}
		else
		{
			tapEffects[ no ].Play();
		}

		tounchSe.Play();
	}

	// 保持しているポインターから位置を取る。
	private void UpdateEffectPos()
	{
		// Converts through the press camera, not the canvas conversion that PlayEffect uses.
		Vector3 worldPos = nowPointerEvent.pressEventCamera.ScreenToWorldPoint(nowPointerEvent.position);
		worldPos.z = 0;
		strapEffect.transform.position = worldPos;
	}

	//////////////////////////////////////////////////////////////////////////////////
	//! ゲーム中に送られたポインターに応じたエフェクトを発生させるメソッド
	//////////////////////////////////////////////////////////////////////////////////
	// タップ処理
	public void OnTap( PointerEventData data )
	{
		PlayEffect( data.pressPosition, data.pressEventCamera, (int)TapType.Tap );
	}

	// ロングタップ処理
	public void OnLongTap(PointerEventData data)
	{
		PlayEffect(data.pressPosition, data.pressEventCamera, (int)TapType.LongTap);
	}

	// フリック処理
	public void OnFlick( PointerEventData data )
	{
		PlayEffect( data.pressPosition, data.pressEventCamera, (int)TapType.Flick );
	}

	// スワイプ処理
	public void OnSwipeEnd( PointerEventData data )
	{
		// A swipe uses the current position, where the finger is now, while the other gestures use
		// the press position.
		PlayEffect( data.position, data.pressEventCamera, (int)TapType.Swipe );
	}


	//// タッチ系はここから

	// タッチした時
	public void OnPointerDown( PointerEventData data )
	{
		// Keeps the event so UpdateEffectPos can read its position.
		nowPointerEvent = data;

		// エフェクト再生
		if (strapEffect.gameObject.activeSelf == false)
		{
			strapEffect.gameObject.SetActive( true );
		}
		else
		{
			strapEffect.Play();
		}

		UpdateEffectPos();

		// Paired with the disable in OnPointerUp.
		enabled = true;
	}

	// タッチが終わった時
	public void OnPointerUp( PointerEventData data )
	{
		strapEffect.Stop();

		// 更新処理を止める
		enabled = false;
	}

	// エラー演出のエフェクトを再生
	public void ErrorEffectPlay()
	{
		// エフェクト再生
		GameObject errorEffectObj = errorEffect.gameObject;
		
		if (errorEffectObj.activeSelf == false)
		{
			errorEffectObj.SetActive(true);
		}
		else
		{
			// Restarts the named state when the object is already active.
			errorEffect.Play("A_Tutorial_All");
		}
	}

	// エフェクトのストップ
	public void ErrorEffectStop()
	{
		// 終了トリガーを送る
		errorEffect.SetTrigger("StateEnd");
	}
}

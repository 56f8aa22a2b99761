/*
 * While a pointer is held over this object, a named Live2D parameter follows horizontal pointer
 * movement, then eases out for FADE_TIME after release. The component is enabled only for that
 * span, and enabling or disabling it switches the character's physics off, then back on with a
 * fade. Init must find the parameter first; otherwise OnEnter does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class CharaTouchObj : MonoBehaviour
{
	[SerializeField]
	private CharacterLoader charaLoader = default;

	private PointerEventData pointer = default;

	[SerializeField] 
	private string parameterName = string.Empty;
	private Live2D.Cubism.Core.CubismParameter parameter = default;
	[SerializeField]
	private float sensitive = 0.07f;
	[SerializeField]
	private AnimationCurve curve = default;
	private bool isTap = false;
	private float nowValue = default;
	private float fade = default;
	private const float FADE_TIME = 0.2f;

	private void Awake()
	{
		enabled = false;
	}
	private void OnEnable()
	{
		ChangePhysic(false);
	}
	private void OnDisable()
	{
		ChangePhysic(true);
	}

	private void ChangePhysic(bool enable)
	{
		// Physics is left unchanged while the loading UI is shown.
		if (!SingletonMono<LoadSystem>.Instance.IsLoadingUI)
		{
			if (charaLoader.Linker != null && charaLoader.Linker.Physics != null)
			{
				charaLoader.Linker.Physics.enabled = enable;
				if (enable)
				{
					charaLoader.Linker.Physics.StartFade();
				}
			}
			foreach(var subLinker in charaLoader.SubLinkers)
			{
				if (subLinker != null && subLinker.Physics != null)
				{
					subLinker.Physics.enabled = enable;
					if (enable)
					{
						subLinker.Physics.StartFade();
					}
				}

			}
		}
	}

	public void Init(Live2D.Cubism.Core.CubismModel model)
	{
		parameter = Array.Find(model.Parameters, v => v.name == parameterName);
	}

	private void LateUpdate()
	{
		if (isTap)
		{
			nowValue += (pointer.delta.x * sensitive);
			// Clamped to the parameter's own range so long drags cannot exceed it.
			nowValue = Mathf.Clamp(nowValue, parameter.MinimumValue, parameter.MaximumValue);
			parameter.Value = nowValue;
		}
		else
		{
			// fade drops from 1 to 0 over 0.2 seconds, then the component disables itself and
			// physics returns.
			fade -= Time.deltaTime / FADE_TIME;
			if (fade <= 0)
			{
				enabled = false;
			}
			else
			{
				// The curve, sampled at the remaining fade, weights a blend from the current value
				// toward the last dragged value.
				parameter.Value = Mathf.Lerp(parameter.Value, nowValue, curve.Evaluate(fade));
			}
		}
	}

	public void OnEnter(BaseEventData eventData)
	{
		// Without a parameter found by Init, entry is ignored.
		if (!parameter)
			return;
		pointer = eventData as PointerEventData;
		enabled = true;
		nowValue = parameter.Value;
		fade = 1;

		ChangeEnable(true);
	}

	public void OnExit()
	{
		ChangeEnable(false);
	}

	private void ChangeEnable(bool tap)
	{
		isTap = tap;
	}
}

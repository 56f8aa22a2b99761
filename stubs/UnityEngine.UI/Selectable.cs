// Stand-in for UnityEngine.UI's controls: Selectable, Button, Toggle with ToggleGroup, and Slider. They keep their
// value and fire their events when it changes; a click is the host calling button.onClick.Invoke().
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		bool interactableValue = true;
		public bool interactable { get { return interactableValue; } set { interactableValue = value; } }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent onClickValue = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return onClickValue; } set { onClickValue = value; } }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		bool isOnValue;
		ToggleGroup groupValue;

		/// <summary>Turning it on turns the other toggles of its group off; the last one of a group that does not
		/// allow switching off stays on. Each change fires onValueChanged.</summary>
		public bool isOn
		{
			get { return isOnValue; }
			set
			{
				if (isOnValue == value) return;
				isOnValue = value;
				if (groupValue != null && groupValue.isActiveAndEnabled && IsActive())
				{
					if (isOnValue || (!groupValue.AnyTogglesOn() && !groupValue.allowSwitchOff))
					{
						isOnValue = true;
						groupValue.NotifyToggleOn(this);
					}
				}
				onValueChanged.Invoke(isOnValue);
			}
		}

		public ToggleGroup group
		{
			get { return groupValue; }
			set
			{
				groupValue = value;
				if (value != null && isOnValue && IsActive()) value.NotifyToggleOn(this);
			}
		}

		protected override void OnEnable()
		{
			if (groupValue != null && isOnValue) groupValue.NotifyToggleOn(this);
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff { get; set; }

		// The toggles of the group: those alive and enabled that name it, as Unity registers them.
		Toggle[] Toggles()
		{
			var list = new List<Toggle>();
			foreach (var t in Player.LiveObjects<Toggle>(false))
			{
				if (t.group == this && t.enabled) list.Add(t);
			}
			return list.ToArray();
		}

		public bool AnyTogglesOn()
		{
			foreach (var t in Toggles()) if (t.isOn) return true;
			return false;
		}

		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (var t in Toggles()) if (t != toggle) t.isOn = false;
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		public SliderEvent onValueChanged = new SliderEvent();
		float valueField;

		/// <summary>Kept within 0..1 (the default minValue..maxValue); a change fires onValueChanged.</summary>
		public float value
		{
			get { return valueField; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (v == valueField) return;
				valueField = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}

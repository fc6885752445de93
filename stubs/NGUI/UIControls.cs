// Stand-in for NGUI: the controls UIProgressBar, UISlider, UIToggle, UIInput, UIButton and UICamera.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	[SerializeField] private float fValue = 0f;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	// Clamped to 0..1; a change runs onChange.
	public float value
	{
		get { return fValue; }
		set
		{
			float fNew = Mathf.Clamp01(value);
			if (fNew == fValue)
			{
				return;
			}
			fValue = fNew;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : UIProgressBar
{
}

public class UIToggle : MonoBehaviour
{
	// Enabled toggles, for switching off the others of a group.
	public static List<UIToggle> list = new List<UIToggle>();

	public int group = 0;
	[SerializeField] private bool bValue = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	void OnEnable()
	{
		if (!list.Contains(this))
		{
			list.Add(this);
		}
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void OnDestroy()
	{
		list.Remove(this);
	}

	// A change runs onChange; switching on first switches off the other toggles of a nonzero group.
	public bool value
	{
		get { return bValue; }
		set
		{
			if (value == bValue)
			{
				return;
			}
			if (value && group != 0)
			{
				foreach (UIToggle tog in list.ToArray())
				{
					if (tog != null && tog != this && tog.group == group && tog.bValue)
					{
						tog.value = false;
					}
				}
			}
			bValue = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIInput : MonoBehaviour
{
	[SerializeField] private string strValue = "";
	public List<EventDelegate> onFinishedInput = new List<EventDelegate>();

	public string value
	{
		get { return strValue; }
		set { strValue = value == null ? "" : value; }
	}
}

public class UIButton : MonoBehaviour
{
	// When false, UIEventListener on the same object ignores clicks and presses.
	public bool isEnabled = true;
}

public class UICamera : MonoBehaviour
{
}

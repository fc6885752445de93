// Stand-in for NGUI: UIEventListener, answering the OnClick and OnPress messages that input sends.
using System;
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	[NonSerialized]
	public VoidDelegate onClick;
	[NonSerialized]
	public BoolDelegate onPress;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
		{
			listener = go.AddComponent<UIEventListener>();
		}
		return listener;
	}

	// A disabled button takes no input, as its collider would be off.
	private bool isInputEnabled()
	{
		UIButton btn = GetComponent<UIButton>();
		return btn == null || btn.isEnabled;
	}

	private void OnClick()
	{
		if (onClick != null && isInputEnabled())
		{
			onClick(gameObject);
		}
	}

	private void OnPress(bool isPressed)
	{
		if (onPress != null && isInputEnabled())
		{
			onPress(gameObject, isPressed);
		}
	}
}

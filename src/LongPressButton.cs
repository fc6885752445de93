/*
 * Tells a long press from a short tap on an NGUI button. Holding past fLongPress fires the long
 * callback from Update while the button is still held. Releasing earlier fires the short callback.
 */
using System;
using UnityEngine;

public class LongPressButton : MonoBehaviour
{
	private float fPressTime = 0.0f;
	private float fLongPress = 0.4f;
	private bool bPressDown = false;

	private Action longCallback = null;
	private Action shortCallback = null;

	public void setClickDelegate(Action longDelegate,Action shortDelegate)
	{
		longCallback = longDelegate;
		shortCallback = shortDelegate;
	}

	private void Start()
	{
		UIEventListener.Get(gameObject).onPress = buttonPress;
	}

	private void Update()
	{
		if (bPressDown)
		{
			float fDelta = Time.time - fPressTime;
			// A press at 1.0 s and a frame at 1.41 s give 0.41 > 0.4, so the long callback runs.
			// bPressDown is cleared first so the later release does not also fire the short
			// callback.
			if (fDelta > fLongPress)
			{
				bPressDown = false;
				fPressTime = 0.0f;
				if (null != longCallback)
					longCallback();
			}
		}
	}

	private void buttonPress(GameObject go, bool bState)
	{
		if (bState == true)
		{
			fPressTime = Time.time;
			bPressDown = true;
		}
		else
		{
			if (bPressDown)
			{
				bPressDown = false;
				if (null != shortCallback)
					shortCallback();
			}
		}
	}
}

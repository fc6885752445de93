/*
 * Turns off this object's UIWidget on the first Update after Awake or reset; reset turns it back
 * on and marks the object dirty for NGUI.
 */
using UnityEngine;

public class GridAid : MonoBehaviour
{
	private UIWidget uiWidget;
	private bool bDisablWidget = false;

	void Awake()
	{
		// 取得Widget
		uiWidget = transform.GetComponent<UIWidget>();
	}

	void Update()
	{
		if (!bDisablWidget)
		{
			if (null != uiWidget)
			{
				uiWidget.enabled = false;
			}
			bDisablWidget = true;
		}
	}

	public void reset()
	{
		if (null != uiWidget)
		{
			uiWidget.enabled = true;
		}
		bDisablWidget = false;
		NGUITools.SetDirty(gameObject);
	}
}

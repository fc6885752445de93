using System;
using UnityEngine;

public class NetworkErrorWidget : MonoBehaviour
{
	[SerializeField] private GameObject btnSure;

	static Action cw;

	void Awake()
	{
		// The Sure button pushes PASSWORD_STATE before it hides this popup.
		YZTools.addButtonDelegate(btnSure, (() => {
			YZEvent.pushEvent(YZEventType.PASSWORD_STATE);
			YZWidget.getInstance().hideNetworkErrorWidget();
		}));
	}
}

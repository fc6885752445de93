using System;
using UnityEngine;

public class NetworkErrorWidget : MonoBehaviour
{
	[SerializeField] private GameObject btnSure;

	static Action cw;

	void Awake()
	{
		// The Sure button pushes RECONNECT_NETWORK before it hides this popup.
		YZTools.addButtonDelegate(btnSure, (() => {
			YZEvent.pushEvent(YZEventType.RECONNECT_NETWORK);
			YZWidget.getInstance().hideNetworkErrorWidget();
		}));
	}
}

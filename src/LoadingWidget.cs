/*
 * Hides its GameObject six seconds after each enable; disabling it earlier cancels that pending
 * hide.
 */
using UnityEngine;

public class LoadingWidget : MonoBehaviour {
	void OnEnable () {
		Invoke("hideWidget", 6.0f);
	}

	void OnDisable()
	{
		CancelInvoke("hideWidget");
	}
	
	private void hideWidget()
	{
		gameObject.SetActive(false);
	}
}

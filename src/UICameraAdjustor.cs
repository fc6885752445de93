/*
 * At Awake, if the screen's aspect ratio is narrower than the standard one, the camera's
 * orthographic size becomes their ratio: 1.778 against a 4:3 screen (1.333) gives about 1.333;
 * wider screens keep their size.
 */
using UnityEngine;

[RequireComponent(typeof(UICamera))]
public class UICameraAdjustor : MonoBehaviour
{
	private float device_width;
	private float device_height;

	public float standard_width = 1280f;                //设置分辨率1280 x 720
	public float standard_height = 720f;

	private void Awake()
	{
		device_width = Screen.width;
		device_height = Screen.height;

		SetCameraSize();
	}

	private void SetCameraSize()
	{
		float adjustor = 0.0f;
		float std = standard_width / standard_height;                           //Standard
		float device = device_width / device_height;                            //Device
		if (device < std)
		{
			adjustor = std / device;
			//实现放大缩小 等比缩放
			camera.orthographicSize = adjustor;
		}
	}
}

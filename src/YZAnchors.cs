/*
 * At Awake, stretches this transform along one axis by the ratio of screen and standard aspect:
 * 2340x1080 (2.167) against 1.778 gives x scale about 1.219, a 4:3 screen gives y scale about
 * 1.333.
 */
using UnityEngine;

public class YZAnchors : MonoBehaviour
{
	public float standard_width = 1280f;                //设置分辨率1280 x 720
	public float standard_height = 720f;
	
	void Awake()
	{
		adjustWidgetSize();
	}

	public void adjustWidgetSize() {
		float nWidth = Screen.width;
		float nHeight = Screen.height;
		float std = standard_width / standard_height;                           //Standard
		float device = nWidth / nHeight;                            //Device
		float adjustor = 0.0f;
		if (device > std)
		{
			adjustor = device / std;
			//实现放大缩小 等比缩放
			transform.localScale = new Vector3(adjustor, 1, 1);
		} else {
			adjustor = std / device;
			//实现放大缩小 等比缩放
			transform.localScale = new Vector3(1, adjustor, 1);
		}
	}
}

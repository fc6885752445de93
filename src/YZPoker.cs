/*
 * Draws one playing card from background, suit and number sprites, and can restore a saved pose.
 * setPokerData takes a card id and asks YZTools for each sprite name and the color, with -1
 * showing the back. setOriData stores a position, rotation, depth and card id. resetOriData
 * removes position, scale and rotation tweens, then reapplies those values with scale one.
 */
using System;
using UnityEngine;

public class YZPoker : MonoBehaviour
{
	[SerializeField]
	UISprite pokerBg;
	[SerializeField]
	UISprite pokerFlower;
	[SerializeField]
	UISprite pokerNum;

	int oriDepth = 0;
	Vector3 oriPos = Vector3.one;
	Quaternion oriRotation = Quaternion.Euler(Vector3.zero);
	int oriData = -1;

	void Start ()
	{

	}

	void Update ()
	{

	}
	//设置牌数据
	public void setPokerData (int nPokerID)
	{
		// -1 is the face-down id. oriData also defaults to -1, so a reset before setOriData shows
		// the back.
		if (nPokerID == -1) {
			showPokerBack ();
			return;
		}
		// Drawing a face also clears any grey tint left from setPokerColor(true).
		setPokerColor (false);

		if (pokerBg != null) {
			pokerBg.spriteName = YZTools.getPokerBackground (nPokerID);
		}

		Color pokerColor=YZTools.getPokerColor(nPokerID);
		String flowerIcon=YZTools.getPokerFlowerIcon(nPokerID);

		if(pokerFlower!=null){
			pokerFlower.spriteName=flowerIcon;
			pokerFlower.gameObject.SetActive(true);
		}
		if (pokerNum != null) {
			pokerNum.gameObject.SetActive(true);
			pokerNum.color = pokerColor;
			pokerNum.spriteName = YZTools.getPokerNumIcon (nPokerID);
			pokerNum.MakePixelPerfect();
		}


	}

	//显示牌背面
	void showPokerBack ()
	{
		setPokerColor (false);

		if (pokerBg != null) {
			pokerBg.spriteName = YZTools.getPokerBackground (-1);
            pokerBg.gameObject.SetActive(true);

		}

		if (pokerFlower != null) {
            pokerFlower.gameObject.SetActive(false);
		}

		if (pokerNum != null) {
            pokerNum.gameObject.SetActive(false);
		}
	}

	public void setPokerColor (bool bLose)
	{
		if (pokerBg != null) {
			pokerBg.color = bLose ? Color.gray : Color.white;
		}
	}
	
	public void setSpriteDepth (int nDepth)
	{
		if (pokerBg != null) {
			pokerBg.depth = nDepth;
		}

		if (pokerNum != null) {
			// Number and suit sit one depth above the background so they draw over it.
			pokerNum.depth = nDepth + 1;
		}
		
		if (pokerFlower != null) {
			pokerFlower.depth = nDepth + 1;
		}
		
	}
	
	//设置牌数据
	public void setOriData (Vector3 oriPos, Quaternion oriRotation, int oriDepth, int oriData)
	{
		this.oriPos = oriPos;
		this.oriRotation = oriRotation;
		this.oriDepth = oriDepth;
		this.oriData = oriData;
		resetOriData ();
	}

	//重置状态
	public void resetOriData ()
	{
		TweenPosition tweenPos=GetComponent<TweenPosition>();
		if(tweenPos!=null){
			Destroy(tweenPos);
		}
		TweenScale tweenScale=GetComponent<TweenScale>();
		if(tweenScale!=null){
			Destroy(tweenScale);
		}
		TweenRotation tweenRot=GetComponent<TweenRotation>();
		if(tweenRot!=null){
			Destroy(tweenRot);
		}

		this.transform.localPosition = oriPos;		
		this.transform.localRotation = oriRotation;
		this.transform.localScale = Vector3.one;
		setSpriteDepth (oriDepth);		
		setPokerData (oriData);
	}
}

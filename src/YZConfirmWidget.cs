/*
 * Drives a popup in two modes. confirm shows a single Sure button and stores an Action; query
 * shows Ok and Cancel and stores an Action<bool>. Every button first asks YZWidget to hide the
 * popup and then runs the stored callback, so the callback finds the popup already hidden. Each
 * mode clears the other mode's callback, so only the callback from the last call can fire.
 */
using System;
using UnityEngine;

public class YZConfirmWidget : MonoBehaviour
{
	[SerializeField] private GameObject btnCancel;
	[SerializeField] private UILabel labCancel;

	[SerializeField] private GameObject btnOk;
	[SerializeField] private UILabel labOk;

	[SerializeField] private GameObject btnSure;
	[SerializeField] private UILabel labSure;
	
	[SerializeField] private UILabel labContent;
	[SerializeField] private GameObject btnMask;
	[SerializeField] private UISprite bgWidget;

	private Action<bool> queryCalllback = null;
	private Action confirmCallback = null;

	private bool bClickHide = false;
	
	// 初始化
	void Start()
	{
		YZTools.addButtonDelegate(btnCancel, new Action(onCancelClicked));
		YZTools.addButtonDelegate(btnOk, new Action(onOkClicked));
		YZTools.addButtonDelegate(btnSure, new Action(onSureClicked));
		YZTools.addButtonDelegate(btnMask, new Action(onMaskClicked));
	}

	void Update()
	{
	}

	private void onCancelClicked()
	{
		YZWidget.getInstance().hideConfirmWidget();
		if (null != queryCalllback)
			queryCalllback(false);
	}

	private void onOkClicked()
	{
		YZWidget.getInstance().hideConfirmWidget();
		if (null != queryCalllback)
			queryCalllback(true);
	}

	private void onSureClicked()
	{
		YZWidget.getInstance().hideConfirmWidget();
		if (null != confirmCallback)
			confirmCallback();
	}

	/// <summary>
	/// The mask hides the popup only when the last confirm or query allowed it, and it runs no
	/// callback.
	/// </summary>
	private void onMaskClicked()
	{
		if (bClickHide)
		{
			YZWidget.getInstance().hideConfirmWidget();
		}
	}

	/// <summary>
	/// true shows only Sure; false shows only Ok and Cancel.
	/// </summary>
	private void setButtonVisible(bool bConfirm)
	{
		YZTools.visibleGameObject(btnOk, !bConfirm);
		YZTools.visibleGameObject(btnCancel, !bConfirm);
		YZTools.visibleGameObject(btnSure, bConfirm);
	}

	/// <summary>
	/// 确认弹出框
	/// </summary>
	public void confirm(string strMsg, Action callback, string strButtonText, bool bClickHide)
	{
		setButtonVisible(true);
		this.bClickHide = bClickHide;
		
		if (null != labSure)
		{
			labSure.text = strButtonText;
		}
		if (null != labContent)
		{
			labContent.alignment=NGUIText.Alignment.Center;
			labContent.text = strMsg;
			labContent.MakePixelPerfect();
			// Text taller than 160 grows the background to the text height plus 186, so 200 gives
			// 386. Shorter text leaves the background as it was.
			if(labContent.height>160)
			  bgWidget.height=labContent.height+186;
		}
		queryCalllback = null;
		confirmCallback = callback;
	}

	/// <summary>
	/// This only switches to left alignment. confirm and query reset the text to centre, so call
	/// this after them.
	/// </summary>
	public void setTextAlignment(bool bLeft)
	{
		if (null != labContent)
		    if (bLeft) {  
			  labContent.alignment=NGUIText.Alignment.Left;  
		    }     
	}

	/// <summary>
	/// 询问弹出框
	/// </summary>
	public void query(string strMsg, Action<bool> callback, string strLeftButton, string strRightButton, bool bClickHide)
	{
		setButtonVisible(false);
		this.bClickHide = bClickHide;
		
		if (null != labCancel)
		{
			labCancel.text = strLeftButton;
		}
		if (null != labOk)
		{
			labOk.text = strRightButton;
		}
		if (null != labContent)
		{
			labContent.alignment=NGUIText.Alignment.Center;
			labContent.text = strMsg;
			labContent.MakePixelPerfect();
			if(labContent.height>160)
				bgWidget.height=labContent.height+186;
		}
		confirmCallback = null;
		queryCalllback = callback;
	}
}

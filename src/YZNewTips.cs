/*
 * Drives an "imgNew" badge whose visibility follows a count returned by a caller's CheckFun,
 * re-checked each time the registered event fires. setDelegate registers only on its first call,
 * so later calls keep the first event, function and type, though each call hides the badge again.
 * OnDestroy unregisters.
 */
using System;
using UnityEngine;

public class YZNewTips : MonoBehaviour {

    bool bRegEvent=false;
    int nEventID = 0;

    CheckFun getNewState=null;
    NewTipsType kType;

    GameObject imgNew;
    UILabel labNum;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnDestroy()
    {
        if (bRegEvent)
        {
            YZEvent.unregEvent<System.Action>(nEventID, checkNewState);
        }
    }

    //更新提示
    public void setDelegate(int nEventID, CheckFun checkFun, NewTipsType kType)
    {
        if(!bRegEvent)
        {
            this.nEventID = nEventID;
            this.getNewState=checkFun;
            this.kType = kType;
            YZEvent.regEvent<System.Action>(nEventID, checkNewState);
        }

        bRegEvent = true;

        imgNew = YZTools.findGameObject(transform, "imgNew");
        if(imgNew!=null)
            labNum=YZTools.findComponent<UILabel>(imgNew.transform,"labNum");
        YZTools.visibleGameObject(imgNew, false);
    }
    void checkNewState()
    {
        long nCount = 0;
        if (getNewState!=null)
        {
            nCount=getNewState();
        }

        if(kType==NewTipsType.kTag)
        {
            Boolean bVisible=nCount>0;  
            YZTools.visibleGameObject(imgNew, bVisible);

            if (bVisible && labNum != null)
            {
                // Only the kTag type touches the badge. Counts above 99 show "99+", so 120 shows
                // "99+" and 7 shows "7".
                YZTools.setText(labNum, nCount > 99 ? "99+" : nCount.ToString());
            }

        }
    }
}

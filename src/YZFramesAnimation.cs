/*
 * Plays a frame-by-frame animation on the object's UISprite. setAnimation stores a sprite-name
 * format, a frame count, a per-frame interval, a repeat flag and a start delay, and playAnimation
 * runs the updateFrames coroutine that shows frames 1 to nTotal in turn. A non-repeating run ends
 * by hiding the sprite and calling the callback set by setFinishedCallback. stopAnimation and
 * deactivation end the run early without the callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class YZFramesAnimation : MonoBehaviour
{
    private UISprite frameSprite = null;

    private float fDetal = 0f;
    
    private float fDelay = 0f;

    private int nTotal = 0;

    private string strNameFormat = string.Empty;

    private bool bRepeat = true;

    private Action callback;

    private bool bPlaying = false;

    void Awake()
    {
        frameSprite = GetComponent<UISprite>();

        clearAnimation();
    }

	void Start () 
    {        
	}

    void OnDestroy()
    {
        clearAnimation();
    }

    // Deactivation stops the coroutine, so the animation no longer plays.
    void OnDisable()
    {
        bPlaying = false;
    }

    IEnumerator updateFrames()
    {
        if (frameSprite == null)
        {
            yield return 1;
            yield break;
        }

        frameSprite.enabled = false;

        //----support delay
        do
        {
            float fTime = 0;

            // Waits in 0.01 s steps until fTime passes fDelay by 0.02, so even a zero delay costs
            // at least two steps. Each WaitForSeconds lasts at least one frame, so the real wait
            // is longer.
            while (fTime - fDelay < 0.02f)
            {
                yield return new WaitForSeconds(0.01f);

                fTime += 0.01f;
            }
            
            frameSprite.enabled = true;

            // With format "fx_{0}" and nTotal 3 this shows fx_1, fx_2 and fx_3, each resized to
            // its native size and held for fDetal seconds.
            for (int i = 1; i <= nTotal; i++)
            {
                frameSprite.spriteName = string.Format(strNameFormat, i);
                frameSprite.MakePixelPerfect();

                yield return new WaitForSeconds(fDetal);
            }

            if (fDelay > 0f)
            {
                frameSprite.enabled = false;
            }
        }
        while (bRepeat);

        frameSprite.enabled = false;
        bPlaying = false;

        if (callback != null)
        {
            callback();
        }
    }

    public void setFinishedCallback(Action callback)
    {
        this.callback = callback;
    }

    public void setAnimation(string strNameFormat, int nTotal, float fDetal, bool bRepeat, float fDelay)
    {
        this.strNameFormat = strNameFormat;
        this.nTotal = nTotal;
        this.fDetal = fDetal;
        this.bRepeat = bRepeat;
        this.fDelay = fDelay;
    }

    public void playAnimation()
    {
        // A repeating animation that is already playing is left alone; any other call starts a new
        // coroutine.
        if (bPlaying && bRepeat)
        {
            return;
        }

        // Coroutines cannot start on an inactive object, so the call does nothing there.
        if (gameObject.activeInHierarchy)
        {
            bPlaying = true;
            StartCoroutine("updateFrames");
        }
    }

    public void stopAnimation()
    {
        bPlaying = false;

        StopCoroutine("updateFrames");

        if (frameSprite != null)
        {
            frameSprite.enabled = false;
        }
    }

    /// <summary>
    /// Resets the settings to their defaults but keeps the finish callback.
    /// </summary>
    void clearAnimation()
    {
        bRepeat = true;
        fDelay = 0;
        fDetal = 0;
        nTotal = 0;
        strNameFormat = string.Empty;
        bPlaying = false;
    }
}

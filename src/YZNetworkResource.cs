/*
 * Loads a head image for the UITexture on the same GameObject from a locally stored file and fits
 * it to the widget. load records the URL, stops any download in progress and starts the
 * downloadImage coroutine. The coroutine maps the URL to a local path with YZTools.getRunPathFile,
 * reads that file through WWW, and applies the texture in SetTexture when no error occurs.
 * SetTexture either forces the caller's scale or scales the pixel-perfect image back to the width
 * captured in Awake.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class YZNetworkResource : MonoBehaviour
{
    UITexture texHead;
    string strUrl = string.Empty;

    bool bImageLoading = false;
    WWW www = null;
    int nTargetWidth = 0;

    bool bFixScale = false;
    Vector3 vecScale = Vector3.one;
    

	void Awake()
    {
        texHead = GetComponent<UITexture>();
        // The width is captured before any texture is applied; updateTextureScale later divides it
        // by the pixel-perfect width.
        nTargetWidth = texHead.width;
	}

    void Update()
    {

    }

    //加载头像
    public void load(string strUrl)
    {
        this.strUrl = strUrl;
        if(bImageLoading)
        {
            // Stops a running load before a new one starts, so an older download cannot replace a
            // newer image; its request is released.
            StopCoroutine("downloadImage");
            if (www != null)
            {
                www.Dispose();
            }
        }

        bImageLoading = true;

        if(texHead == null)
        {
            texHead = GetComponent<UITexture>();
        }

        if(!string.IsNullOrEmpty(strUrl))
            StartCoroutine("downloadImage");
    }
    public void load(string strUrl,bool bFixScale,Vector3 vecScale){
        this.bFixScale=bFixScale;
        this.vecScale=vecScale;
        this.load(strUrl);
    }

    //下载图片
    IEnumerator downloadImage()
    {
        string strPath = YZTools.getRunPathFile(strUrl);
        // When no local file exists, nothing is loaded and the current texture stays.
        if (File.Exists(strPath))
        {
            www = new WWW("file:///"+strPath);

            while(!www.isDone){
                yield return new WaitForSeconds(0.1f);
            }

            if (string.IsNullOrEmpty(www.error))
            {
                SetTexture(www.texture);
            }

            www.Dispose();
        }

        bImageLoading = false;
    }


    void SetTexture(Texture2D texture)
    {
        if(texHead != null)
        {
            texHead.mainTexture = texture;
            texHead.MakePixelPerfect();

            if(bFixScale)
            {
                texHead.transform.localScale=vecScale;
            }else{
                updateTextureScale();
            }
        }
    }

    //根据宽度，调整图片尺寸适配
    void updateTextureScale()
    {
        // Example: a target width of 100 and a pixel-perfect width of 200 give a scale of 0.5,
        // while a 50-wide image gives 2.
        float fScaleX = nTargetWidth * 1f / texHead.width;
        if (fScaleX > 1)
        {
            texHead.transform.localScale = Vector3.one * Math.Max(fScaleX, fScaleX);
        }
        else
        {
            texHead.transform.localScale = Vector3.one * Math.Min(fScaleX, fScaleX);
        }
    }

    void Save(string strName, WWW www)
    {
        try
        {
            if (File.Exists(strName))
            {
                File.Delete(strName);
            }

            File.WriteAllBytes(strName, www.bytes);
        }
        catch (Exception e)
        {
            YZDebug.Log(e.ToString());
        }
    }
}

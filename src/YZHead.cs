/*
 * Shows a user avatar on the object's UITexture. load first shows a default image chosen by nSex
 * from the run path. Given a URL, it then fetches the avatar: it uses a local copy named by the
 * URL's MD5 when one exists, and otherwise saves the fresh download there. A successful avatar
 * stops a default that is still loading, so the default cannot overwrite it.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class YZHead : MonoBehaviour
{
    private UITexture   texHead = null;

    private bool        bDownloading = false;

	private string      strUrl = string.Empty;

	void Awake()
	{
		texHead = GetComponent<UITexture>();
	}

	void Update()
	{
	}

	public void load(string strUrl, int nSex) 
	{
		// A second load stops the pending download, so only the newest avatar sets the texture.
		this.strUrl = strUrl;

		if (bDownloading) 
		{
			StopCoroutine("downloadImage");
		}
        
        // nSex 1, for example, gives res/user/user_1.png.
        string default_path = string.Format("res/user/user_{0}.png", nSex);

        if (texHead != null)
        {
            StartCoroutine("loadDefault", default_path);
        }

        if (!string.IsNullOrEmpty(strUrl))
        {
            bDownloading = true;
            StartCoroutine("downloadImage");
        }
	}

    IEnumerator loadDefault(string strDefault)
    {
        string strPath = YZTools.getRunPathFile(strDefault);

        WWW www = new WWW("file:///" + strPath);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            SetTexture(www.texture);
        }
        
        www.Dispose();
    }

    IEnumerator downloadImage()
    {
        string strName = string.Format("{0}{1}.png", YZTools.getDownloadDir(), YZTools.getUrlMD5(strUrl));
        bool bExists = File.Exists(strName);
        if (bExists)
        {
            // From here strUrl holds the local file URL, which is why strName is computed first.
            strUrl = "file:///" + strName;
        }

		WWW www = new WWW(strUrl);

		yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            // A default still loading must not replace the avatar.
            StopCoroutine("loadDefault");
            SetTexture(www.texture);

            if (!bExists)
            {
                Save(strName, www);
            }
        }

        www.Dispose();
        bDownloading = false;
	}

	private void SetTexture(Texture2D texture)
	{
        if (texHead != null)
        {
            texHead.mainTexture = texture;
        }
	}

    /// <summary>
    /// Failures are logged and swallowed, so the avatar still shows and a later load downloads it
    /// again.
    /// </summary>
    private void Save(string strName, WWW www)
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

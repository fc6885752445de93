using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

public class DownloadHelper
{
	private string strUrl = string.Empty;
	private string strSavePath = string.Empty;
	
	public volatile bool isDone;
	public string error = string.Empty;

	public DownloadHelper(string strUrl, string strSavePath)
	{
		this.strUrl = strUrl;
		this.strSavePath = strSavePath;
	}

	public void beginDownload()
	{
		error = string.Empty;
		isDone = false;
		if (string.IsNullOrEmpty(strUrl) || string.IsNullOrEmpty(strSavePath)) 
		{
			error = "url or path empty";
			isDone = true;
			return;
		}
		// 异步
		try
		{
			HttpWebRequest request = WebRequest.Create(strUrl) as HttpWebRequest;
			// 最大下载线程
			#if !UNITY_WEBPLAYER
			request.ServicePoint.ConnectionLimit = 10;
			#endif
			IAsyncResult asyncResult = request.BeginGetResponse(new AsyncCallback(ResponseCallback), request);
			asyncResult.AsyncWaitHandle.WaitOne(5000);
			// 超时
			if (!asyncResult.IsCompleted)
			{
				YZDebug.Log("请求超时...");
				request.Abort();
				error = "request is Time out";
				isDone = true;
				// 停止更新
				DownloadPools.getInstance().stopPool();
				// push event
				YZEvent.pushEvent(YZEventType.DOWNLOAD_FAIL);
			}
			// 等待文件写完
			while (!isDone)
			{
				Thread.Sleep(10);
			}
		}
		catch (System.Exception ex)
		{
			YZDebug.Log(ex.Message);
			error = "request is Exception";
			isDone = true;
			// 停止更新
			DownloadPools.getInstance().stopPool();
			// push event
			YZEvent.pushEvent(YZEventType.DOWNLOAD_FAIL);
		}
	}

	private void ResponseCallback(IAsyncResult ar)
	{
		HttpWebRequest request = ar.AsyncState as HttpWebRequest;
		if (null == request)
		{
			error = "request is null";
			isDone = true;
			return;
		}
		FileStream stream = null;
		Stream resStream = null;
		try
		{
			HttpWebResponse response = request.EndGetResponse(ar) as HttpWebResponse;
			if (response.StatusCode != HttpStatusCode.OK)
			{
				response.Close();
				error = "response error!";
				isDone = true;
				return;
			}
			string dir = Path.GetDirectoryName(strSavePath);
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			byte[] buffer = new byte[1024];
			stream = new FileStream(strSavePath, FileMode.Create);
			resStream = response.GetResponseStream();
			int n = resStream.Read(buffer, 0 , 1024);
			while (n > 0)
			{
				stream.Write(buffer, 0, n);
				stream.Flush();
				n = resStream.Read(buffer, 0 , 1024);
			}
			resStream.Close();
			resStream.Dispose();
			stream.Close();
			stream.Dispose();
			request.Abort();
			error = string.Empty;
			isDone = true;
		}
		catch (System.Exception ex)
		{
			YZDebug.Log(ex.Message);
			if (stream != null) stream.Close();
			if (resStream != null) resStream.Close();
			error = "response error!";
			isDone = true;
		}
	}
}

/*
 * Runs queued file downloads on background threads. startPool launches a manager thread that polls
 * every 100 ms; on a start request it sets the stop flag, waits out the old workers, clears the
 * flags and lets initPool start one worker. Workers share the task list and the finished list,
 * both guarded by taskLock, take tasks first in first out, download through DownloadHelper and
 * then run the task's callback. A task's MD5 string is its identity in the finished list: a
 * success adds it there, and addTask answers later tasks with that MD5 by calling their callback
 * instead of queueing them.
 */
using UnityEngine;
using System.Threading;
using System.Collections.Generic;

/// <summary>
/// One download request; all three strings must be non-empty for the pool to accept or remove it,
/// and the callback runs after each attempt on the worker thread, or at once on the caller's thread
/// when the MD5 is already finished.
/// </summary>
public class DownloadTask {
	public string strUrl = string.Empty;
	public string strDest = string.Empty;
	public string strMD5 = string.Empty;
	public System.Action callback;

	public DownloadTask(string strUrl , string strDest, string strMD5 , System.Action callback) {
		this.strUrl = strUrl;
		this.strDest = strDest;
		this.strMD5 = strMD5;
		this.callback = callback;
	}

	public bool canDownload() {
		return !string.IsNullOrEmpty(strUrl) && !string.IsNullOrEmpty(strMD5) && !string.IsNullOrEmpty(strDest);
	}
}

public class DownloadPools {
	List<Thread> threads = new List<Thread>();
	
	List<DownloadTask> tasks = new List<DownloadTask>();
	
	List<string> finisheds = new List<string>();
	
	object taskLock = new object();
	
	/// <summary>
	/// Live worker count: initPool sets it to 1 and each exiting worker lowers it; it starts at 0,
	/// so the first start request needs no wait.
	/// </summary>
	volatile private int nMaxThread;
	
	private bool bStartPool;
	private bool bStopPool;
	private bool bExitPool;
	
	Thread managerThread;
	
	public DownloadPools() {
	}

	private static DownloadPools _instance = null;
	public static DownloadPools getInstance() {
		if (_instance == null) 
		{
			_instance = new DownloadPools();
		}		
		return _instance;
	}
	
	private void initPool()
	{	
		YZDebug.Log("initPool");
		nMaxThread = 1;
		threads.Clear();
		for ( int i = 0 ; i < nMaxThread ; i++)
		{
			Thread th = new Thread(new ThreadStart(downloadFile));
			th.IsBackground = true;
			threads.Add(th);
			th.Start();
		}
	}
	
	void manager()
	{
		while(true)
		{
			if(bStartPool)
			{
				stopPool();
				// Waits for nMaxThread to be 0 before building new workers: each old worker
				// drops the count as it ends.
				while(!canStart())
				{
					Thread.Sleep(100);
				}
				bStartPool = false;
				bStopPool = false;
				initPool();
			}

			if(bExitPool)
			{
				bStartPool = false;
				bStopPool = true;
				YZDebug.Log("bExitPool");
				break;
			}
			Thread.Sleep(100);
		}
		bExitPool = false;
		managerThread = null;
	}
	
	bool canStart()
	{
		return nMaxThread == 0;
	}
	
	/// <summary>
	/// Creates the manager thread only when none exists; manager nulls the field when it ends after
	/// exitPool, so the next call builds a fresh thread.
	/// </summary>
	public void startPool()
	{
		if (managerThread == null) {
			managerThread = new Thread(new ThreadStart(manager));
			managerThread.IsBackground = true;
		}

		bExitPool = false;
		bStartPool = true;
		// A running manager takes the restart itself.
		if (!managerThread.IsAlive)
		{
			managerThread.Start();
		}
	}
	
	public void stopPool()
	{
		bStopPool = true;
	}

	public void resumePool() {
		bStopPool = false;
	}
	
	public void exitPool()
	{
		bExitPool = true;
	}
	
	public void addTask(DownloadTask task) {
		if (task == null || !task.canDownload()) {
			return;
		}
		if (isDownloadFinished(task.strMD5)) {
			if (task.callback != null) {
				task.callback();
			}
			return;		
		}
		lock (taskLock)
		{
			tasks.Add(task);
		}
	}

	public void deleteTask(DownloadTask task) {
		if (task == null || !task.canDownload()) {
			return;
		}
		lock (taskLock)
		{
			tasks.Remove(task);
		}
	}
	
	public void clearPoolData() {
		lock (taskLock)
		{
			tasks.Clear();
			finisheds.Clear();
		}
	}

	public bool isDownloadFinished(string strMD5) {
		lock (taskLock)
		return finisheds.Contains(strMD5);
	}

	public int getFinishedCount() {
		lock (taskLock)
		return finisheds.Count;
	}

	public void addToFinished(string strMD5) {
		lock (taskLock)
		finisheds.Add(strMD5);
	}
	
	private DownloadTask getTask()
	{
		DownloadTask task = null;
		
		lock (taskLock)
		{
			if (tasks.Count > 0)
			{
				task = tasks[0];
				tasks.RemoveAt(0);
			}
		}
		
		return task;
	}
	
	private void downloadFile() {
		while (true)
		{
			// Polls every 100 ms; while stopped, queued tasks wait and nothing is taken. A restart
			// or an exit ends the worker.
			Thread.Sleep(100);

			if (bStartPool || managerThread == null)
			{
				nMaxThread--;
				break;
			}

			if (bStopPool)
			{
				continue;
			}

			DownloadTask task = getTask();
			if (task == null) {
				continue;
			}
			DownloadHelper helper = new DownloadHelper(YZTools.checkHttps(task.strUrl), task.strDest);
			helper.beginDownload();
			
			if (!string.IsNullOrEmpty(helper.error)) {
				log("download error:--->" + task.strUrl);
				// A failed task goes back to the end of the queue and is retried after the others;
				// its callback still runs, as for a success.
				addTask(task);
				if (task.callback != null) {
					task.callback();
				}
			} else {
				log("download finished:--->" + task.strDest);
				addToFinished(task.strMD5);
				if (task.callback != null) {
					task.callback();
				}
			}
		}
	}

	private void log(string strLog) {
		if (YZGame.bOutputLog) {
			YZDebug.Log(strLog);
		}
	}
}

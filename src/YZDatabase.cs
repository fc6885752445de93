/*
 * Keeps two SQLite files, a system database and a user database, copied from the packaged app data
 * into persistentDataPath and opened there for every query. init sets the paths, then prepares the
 * system database and then the user database, and calls finishCallback last. A copy in the run
 * folder is refreshed from the packaged file when it is missing or empty, or after a version check
 * against a temporary copy of the packaged file. Each query opens a new connection and hands the
 * reader to a callback before closing it. updateSystemDB downloads the system database instead,
 * and falls back to the packaged file.
 */
using System;
using System.IO;
using LuaInterface;
using Mono.Data.Sqlite;
using UnityEngine;

public class YZDatabase
{
	private string strDataPath = string.Empty;
	private string strRunPath = string.Empty;

	/// <summary>
	/// 单例
	/// </summary>
	private static YZDatabase instance = null;
	[NoToLuaAttribute]
	public static YZDatabase getInstance()
	{
		if (null == instance)
		{
			instance = new YZDatabase();
		}
		return instance;
	}

	/// <summary>
	/// 初始化
	/// </summary>
	[NoToLuaAttribute]
	public static void init(Action finishCallback)
	{
		YZDatabase database = YZDatabase.getInstance();
		database.initPath();
		database.initSystemDB(() => {
			database.initUserDB(() => {
				if (null != finishCallback) finishCallback();
			});
		});
	}

	/// <summary>
	/// 初始化路径
	/// </summary>
	private void initPath()
	{

		// The source is read from inside the app package through a jar:file URL. The writable
		// copies live under persistentDataPath/assets, which is created if it does not exist.
		strDataPath = "jar:file://" + Application.dataPath + "!/assets";
		strRunPath = Application.persistentDataPath + "/assets";
		DirectoryInfo direct = new DirectoryInfo(strRunPath);
		if (!direct.Exists) direct.Create();
	}

	[NoToLuaAttribute]
	public string getRunPath()
	{
		return strRunPath;
	}

	/// <summary>
	/// init init system db
	/// </summary>
	private void initSystemDB(Action finishCallback)
	{
		string srcPath = string.Format("{0}/{1}", strDataPath, YZGame.SYSTEM_DB);
		string tmpPath = string.Format("{0}/tmp_{1}", strRunPath, YZGame.SYSTEM_DB);
		string dstPath = string.Format("{0}/{1}", strRunPath, YZGame.SYSTEM_DB);
		long nSize = 0;
		// A missing or zero-length file in the run folder counts as absent and is overwritten with
		// the packaged one.
		if (File.Exists(dstPath))
			nSize = YZTools.getFileLength(dstPath);
		if (0 == nSize)
		{
			YZTools.copyFile(srcPath, dstPath);
		}
		else
		{
			// The packaged file is first copied to a tmp_ path so its version can be read through
			// SQLite; the copy is then deleted.
			YZTools.copyFile(srcPath, tmpPath);
			int nResult = compareDBVersion(dstPath, tmpPath);
			File.Delete(tmpPath);
			YZTools.pcExecute(() => { nResult = -1; });
			if (-1 == nResult)// 1.dstV < srcV:覆盖;2.dstV == srcV:什么也不做;3.dstV > srcV:return info
			{
				YZTools.copyFile(srcPath, dstPath);
			}
		}

		if (null != finishCallback) finishCallback();
	}
	
	/// <summary>
	/// user database
	/// </summary>
	private void initUserDB(Action finishCallback)
	{
		string srcPath = string.Format("{0}/{1}", strDataPath, YZGame.USER_DB);
		string tmpPath = string.Format("{0}/tmp_{1}", strRunPath, YZGame.USER_DB);
		string dstPath = string.Format("{0}/{1}", strRunPath, YZGame.USER_DB);
		long nSize = 0;
		if (File.Exists(dstPath))
			nSize = YZTools.getFileLength(dstPath);
		if (0 == nSize)
		{
			YZTools.copyFile(srcPath, dstPath);
		}
		else
		{
			YZTools.copyFile(srcPath, tmpPath);
			// A run version of 3 against a packaged version of 4 gives -1, so the packaged file
			// replaces the run copy. An equal or higher run version is kept.
			int nResult = compareDBVersion(dstPath, tmpPath);
			File.Delete(tmpPath);
			if (-1 == nResult)// 1.dstV < srcV:覆盖;2.dstV == srcV:什么也不做;3.dstV > srcV:return info
			{
				YZTools.copyFile(srcPath, dstPath);
			}
		}

		if (null != finishCallback) finishCallback();
	}

	/// <summary>
	/// system db
	/// </summary>
	public static void querySystemDB(string strSql, Action<SqliteDataReader> resultCallback)
	{
		YZDatabase database = YZDatabase.getInstance();
		database.executeSystemDB(strSql, resultCallback);
	}
	
	/// <summary>
	/// user db
	/// </summary>
	public static void queryUserDB(string strSql, Action<SqliteDataReader> resultCallback)
	{
		YZDatabase database = YZDatabase.getInstance();
		database.executeUserDB(strSql, resultCallback);
	}

	/// <summary>
	/// execute system db sqlite
	/// </summary>
	private void executeSystemDB(string strSql, Action<SqliteDataReader> resultCallback)
	{
		string strSystemDBPath = string.Format("{0}/{1}", strRunPath, YZGame.SYSTEM_DB);
		query(strSql, strSystemDBPath, resultCallback);
	}
	
	/// <summary>
	/// execute user db sqlite
	/// </summary>
	private void executeUserDB(string strSql, Action<SqliteDataReader> resultCallback)
	{
		string strUserDBPath = string.Format("{0}/{1}", strRunPath, YZGame.USER_DB);
		query(strSql, strUserDBPath, resultCallback);
	}

	/// <summary>
	/// get database version
	/// </summary>
	private int getDBVersion(string strDBPath)
	{
		int nVer = 0;
		string strSql = string.Format("select ver from dbver");
		// query runs this callback before it returns, so nVer is set in time. A missing table or
		// an empty result leaves it at 0.
		query(strSql, strDBPath, (SqliteDataReader sdr) => {
			if (null != sdr && sdr.Read())
			{
				nVer = YZTools.getData<int>(sdr, 0, 0);
			}
		});
		return nVer;
	}

	/// <summary>
	/// connect sqlite database
	/// </summary>
	private SqliteConnection connectDB(string strDBPath)
	{
		try
		{
			string strDBFile = string.Format("data source={0}", strDBPath);
			// The connection is only built here; query opens it.
			SqliteConnection con = new SqliteConnection(strDBFile);
			return con;
		}
		catch (Exception e)
		{
			YZDebug.Log(e.ToString());
		}
		return null;
	}

	/// <summary>
	/// compare database version
	/// </summary>
	[NoToLuaAttribute]
	public int compareDBVersion(string strFirst, string strSecond)
	{
		int nFirstVer = getDBVersion(strFirst);
		int nSecondVer = getDBVersion(strSecond);

		if (nFirstVer < nSecondVer)
			return -1;
		if (nFirstVer == nSecondVer)
			return 0;
		return 1;
	}

	/// <summary>
	/// query database
	/// </summary>
	private void query(string strSql, string strDBPath, Action<SqliteDataReader> callback)
	{
		SqliteConnection connection = connectDB(strDBPath);
		if (null == connection)
		{
			YZDebug.Log(string.Format("connectDB failed!({0})", strDBPath));
			// A failed connection still calls back, with null, so callers must check for it.
			if (null != callback) callback(null);
			return;
		}
		connection.Open();
		SqliteCommand command = connection.CreateCommand();
		command.CommandText = strSql;

		try
		{
			// The reader is closed right after the callback returns, so a callback must read
			// everything it needs inside the call. On an SQL error, the statement and the error
			// are logged and the callback is not called.
			SqliteDataReader reader = command.ExecuteReader();
			if (null != callback) callback(reader);
			reader.Close();
		}
		catch (Exception e)
		{
			YZDebug.Log(strSql);
			YZDebug.LogError(e.ToString());
		}
		
		command.Dispose();
		connection.Dispose();
	}
	

	/// <summary>
	/// get data path system db
	/// </summary>
	[NoToLuaAttribute]
	public static string getDataPathSystemDB()
	{
		YZDatabase database = YZDatabase.getInstance();
		string strPath = string.Format("{0}/{1}", database.strDataPath, YZGame.SYSTEM_DB);
		return strPath;
	}

	/// <summary>
	/// get run path system db
	/// </summary>
	[NoToLuaAttribute]
	public static string getRunPathSystemDB()
	{
		YZDatabase database = YZDatabase.getInstance();
		string strPath = string.Format("{0}/{1}", database.strRunPath, YZGame.SYSTEM_DB);
		return strPath;
	}

	/// <summary>
	/// get system db url
	/// </summary>
	[NoToLuaAttribute]
	public static string getSystemDBURL(string strDomain)
	{
		// Each call formats a fresh timestamp into RESOURCE_URL, together with the domain and the
		// database name.
		string strURL = string.Format(YZGame.RESOURCE_URL, strDomain, YZGame.SYSTEM_DB, YZTools.GetTimeStamp());
		return strURL;
	}

	[NoToLuaAttribute]
	public static int updateSystemDB(string strDomain, Action finishCallback)
	{
		YZDatabase database = YZDatabase.getInstance();

		string strURL = string.Format(YZGame.RESOURCE_URL, strDomain, YZGame.SYSTEM_DB, YZTools.GetTimeStamp());
		string srcPath = string.Format("{0}/{1}", database.strDataPath, YZGame.SYSTEM_DB);
		string dstPath = string.Format("{0}/{1}", database.strRunPath, YZGame.SYSTEM_DB);

		// The run copy is deleted before the download. Its place is then filled by the downloaded
		// bytes, or by the packaged file on timeout or error.
		File.Delete(dstPath);
		
		WWW www = new WWW(YZTools.checkHttps(strURL));
		long nEndTime = YZTools.GetTimeStamp() + 5;
		bool bTimeout = false;
		// This loop blocks the calling thread and polls until the request finishes or GetTimeStamp
		// passes its start value plus 5.
		while (!www.isDone && !bTimeout)
		{
			bTimeout = (YZTools.GetTimeStamp() > nEndTime);
		}
		if (bTimeout || !string.IsNullOrEmpty(www.error))
		{
			YZTools.copyFile(srcPath, dstPath);
		}
		else
		{
			File.WriteAllBytes(dstPath, www.bytes);
		}
		www.Dispose();

		if (null != finishCallback) finishCallback();
		// The result is always 1, and finishCallback runs whichever source was used.
		return 1;
	}
}

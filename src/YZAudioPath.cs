/*
 * Maps a MusicType to its Resources path, using the enum value as an index into strMusicPath,
 * which is created on first use.
 */
using System;
using System.Security.Cryptography;

public enum MusicType
{
	kHall,      // 大厅
	kGame,      // 游戏
	kGameBetsAll // 全下
}

//音乐文件
public class YZAudioPath
{
	private static YZAudioPath _instance = null;
	private string[] strMusicPath = {"Music/hall", "Music/gameNormal", "Music/gameBetsAll"};

	private static YZAudioPath getInstance()
	{
		if (null == _instance)
		{
			_instance = new YZAudioPath();
		}
		return _instance;
	}

	/// <summary>
	/// 取得音乐
	/// </summary>
	public static string getMusicPath(MusicType kMusicType)
	{
		YZAudioPath.getInstance();
		try
		{
			// kHall (0) gives "Music/hall". A value outside the three entries throws; the error is
			// logged and an empty string is returned, which playMusic ignores.
			return _instance.strMusicPath[(int)kMusicType];
		}
		catch (Exception e)
		{
			YZDebug.Log(e.ToString());
			return string.Empty;
		}
	}
}

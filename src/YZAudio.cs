/*
 * Plays looping background music and one-shot effects from Resources through one shared
 * AudioSource. Two on/off flags, saved in PlayerPrefs, gate the music and the effects. Awake must
 * run first, because it sets the instance and the AudioSource that the play methods check or use.
 * A stored 0 means on, so a key that was never set reads as 0 and both switches start enabled.
 */
using LuaInterface;
using UnityEngine;

public class YZAudio : MonoBehaviour
{
	static YZAudio _instance;
	static AudioSource audioSource;
	private static bool bMusicable = true;
	private static bool bEffectable = true;

	private static bool bBetsAll = false;

	[NoToLuaAttribute]
	public void init()
	{
	}

	void Awake()
	{
		_instance = transform.GetComponent<YZAudio>();
		audioSource = transform.GetComponent<AudioSource>();
		if (null == audioSource)
		{
			audioSource = gameObject.AddComponent<AudioSource>();
		}
		bMusicable = PlayerPrefs.GetInt("bgSound")==0;
		bEffectable = PlayerPrefs.GetInt("effSound")==0;
	}

	/// <summary>
	/// 背景音乐开关状态
	/// </summary>
	public static bool isMusicEnable()
	{
		return bMusicable;
	}

	/// <summary>
	/// 音效开关状态
	/// </summary>
	public static bool isEffectEnable()
	{
		return bEffectable;
	}

	/// <summary>
	/// 音效开关
	/// </summary>
	public static void enableEffect(bool bEffectable)
	{
		YZAudio.bEffectable = bEffectable;
		PlayerPrefs.SetInt("effSound", bEffectable ? 0 : 1);
	}
	
	/// <summary>
	/// 背景音乐开关 0大厅，1游戏
	/// </summary>
	public static void enableMusic(bool bMusicable, int nType)
	{
		// Music restarts only when it was stopped and is being switched on. nType 0 plays the hall
		// track and 1 plays the game track, or the bets-all track when bBetsAll is set. Any other
		// value plays nothing.
		bool bPlaying = audioSource.isPlaying;
		
		YZAudio.bMusicable = bMusicable;
		PlayerPrefs.SetInt("bgSound", bMusicable ? 0 : 1);
		
		if (bPlaying && !bMusicable)
		{
			audioSource.Stop();
		}
		else if (!bPlaying && bMusicable)
		{
			if (0 == nType)
			{
				playMusic(MusicType.kHall);
			}
			else if (1 == nType)
			{
				playMusic(bBetsAll ? MusicType.kGameBetsAll : MusicType.kGame);
			}
		}
	}

	/// <summary>
	/// 播放背景
	/// </summary>
	public static void playMusic(string strPath)
	{
		if (string.IsNullOrEmpty(strPath))
			return;
		// The call returns without playing before Awake has set the instance, or while music is
		// switched off.
		if (null == _instance || !bMusicable)
			return;
		AudioClip clip = Resources.Load<AudioClip>(strPath);
		if (null != clip)
		{
			audioSource.clip = clip;
			audioSource.loop = true;
			audioSource.Play();
		}
	}

	/// <summary>
	/// AudioClip声音
	/// </summary>
	public static void playMusic(MusicType kType)
	{
		string strPath = YZAudioPath.getMusicPath(kType);
		playMusic(strPath);
	}

	/// <summary>
	/// 播放音效
	/// </summary>
	public static void playEffect(string strPath)
	{
		if (string.IsNullOrEmpty(strPath))
			return;
		if (null == _instance || !bEffectable)
			return;
		AudioClip clip = Resources.Load<AudioClip>(strPath);
		if (null != clip)
		{
			// PlayOneShot plays the effect on top of the looping music clip without replacing it.
			audioSource.PlayOneShot(clip);
		}
	}


}

/*
 * Holds the game's fixed user-facing texts as constants, mostly in traditional characters, grouped
 * by prefix into button labels, numbered error messages and login or update progress messages. It
 * also wraps the Windows kernel32 LCMapString function so that ToSimplified and ToTraditional can
 * map a string between simplified and traditional Chinese.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Only constants and static members; nothing here keeps instance state.
/// </summary>
public class YZString {
    /// <summary>
    /// 系统区域设定: 中文(简体，中国大陆)
    /// </summary>
    private const int LOCALE_SYSTEM_DEFAULT = 0x0800;
    /// <summary>
    /// 转换成中文简体
    /// </summary>
    private const int LCMAP_SIMPLIFIED_CHINESE = 0x02000000;
    /// <summary>
    /// 转换成中文繁体
    /// </summary>
    private const int LCMAP_TRADITIONAL_CHINESE = 0x04000000;

	/// <summary>
	/// Button captions; STR_BUTTON_CANCEL is the default left button of YZWidget.showQueryWidget.
	/// </summary>
	public const string STR_BUTTON_RETRY            = "重試";
	public const string STR_BUTTON_OK            = "確定";
	public const string STR_BUTTON_CANCEL            = "取消";
	public const string STR_BUTTON_LOGIN            = "登錄";
	public const string STR_BUTTON_RETURN_HALL            = "返回大廳";
	public const string STR_BUTTON_GET_MORE_GOLD            = "補充金幣";
	public const string STR_BUTTON_QUICK_START            = "快速開始";
	public const string STR_BUTTON_STORE_MONEY            = "存錢";
	public const string STR_BUTTON_CHANGE_ROOM            = "換場";
	public const string STR_BUTTON_RECHARGE            = "充值";
	public const string STR_BUTTON_CONTINUE            = "繼續";
	public const string STR_BUTTON_SHOP            = "進入商城";
	public const string STR_BUTTON_BUY            = "購買";

			
	/// <summary>
	/// Error texts whose suffix is a number; this class only stores them and maps no code to a
	/// text.
	/// </summary>
	public const string STR_ERROR_1             = "未捕獲的異常";
	public const string STR_ERROR_2            = "參數錯誤!";
	public const string STR_ERROR_3            = "登陸時用戶校驗失敗,\n請稍後再試或聯系客服QQ：100200300";



	public const string STR_ERROR_1600            = "版本太老了,小主需要換新的了";
	public const string STR_ERROR_1610            = "手機異常\n請聯系客服QQ:100200300";
	public const string STR_ERROR_1620            = "賬號異常\n請聯系客服QQ:100200300";
	public const string STR_ERROR_1630            = "網絡沖突\n請切換網絡後重試";
	public const string STR_ERROR_1640            = "獲取用戶信息失敗,請稍後重試";
		
	public const string STR_LOGIN_CONNECTING            = "正在連接服務器";
	public const string STR_LOGIN_INITING_USER_INFO            = "正在初始化玩家信息...";
	public const string STR_LOGIN_ENTERING            = "正在進入中...";
	public const string STR_LOGIN_VERSION_WAS_FORBIDDEN_LOGIN            = "您的版本被禁止登錄!";
	public const string STR_LOGIN_INITING_USER_INFO_ERROR            = "初始化玩家信息失敗!";
	public const string STR_LOGIN_EXTRACTING            = "正在提取文件";
	public const string STR_LOGIN_UNZIPING            = "正在解壓文件";
	public const string STR_LOGIN_CHECKING            = "正在校對文件";
	public const string STR_LOGIN_UPDATE_FAILED            = "更新文件失敗";
	/// <summary>
	/// Format strings with a {0} slot for a percentage, e.g.
	/// string.Format(STR_LOGIN_UNZIP_PROGRESS, 45) puts 45 just before the percent sign.
	/// </summary>
	public const string STR_LOGIN_UNZIP_PROGRESS            = "正在解壓資源   {0}%";
	public const string STR_LOGIN_UPDATE_PROGRESS        = "正在更新資源   {0}%";
	public const string STR_LOGIN_SERVER_MAINTENANCING = "服務器處於維護狀態中,請稍候重試!";
	public const string STR_LOGIN_DOMAIN_ERROR = "當前網絡狀態較差，請檢查您的網絡設置後重試!";
	public const string STR_LOGIN_CHECKING_SERVER = "正在檢測服務器";
	public const string STR_LOGIN_CONNECT_SUCCESS = "連接成功！";
	public const string STR_LOGIN_ACCOUNT = "登錄賬號";
    /// <summary>
    /// Unit suffixes for large gold amounts; unlike the texts above, these two use simplified
    /// characters.
    /// </summary>
    public const string STR_GOLD_UNIT_Y = "亿";
    public const string STR_GOLD_UNIT_W = "万";
    /// <summary>
    /// kernel32中的LCMapString函数
    /// </summary>
    [DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern Int32 LCMapString(
        Int32 Locale,     //区域设置 LOCALE_SYSTEM_DEFAULT  中文(简体，中国大陆) 0x0800
        Int32 dwMapFlags, // 0x02000000 转换成中文简体
        [MarshalAs(UnmanagedType.LPTStr)]
        
        String lpSrcStr, // 输入字符串的地址
        Int32 cchSrc,     // 输入字符串中的字符数
        [Out,          // 解析属性，这里我们设置为主要用于输出的
        MarshalAs(UnmanagedType.LPTStr)]
        String lpDestStr, // 输出字符串的地址
        Int32 cchDest     // 输出字符串的大小
        );
    /// <summary>
    /// string转化为简体中文
    /// </summary>
    public static string ToSimplified(string source)
    {
        // The destination is a space-filled string of exactly source.Length characters, so the
        // mapping gets no room beyond the input's length; a null source throws here before the
        // native call, and an empty one passes zero counts.
        String target = new String(' ',source.Length);
        // The returned count is stored but never checked, so the method returns target, the same
        // string object it passed as destination, whatever the call reports.
        Int32 retval = LCMapString(LOCALE_SYSTEM_DEFAULT, LCMAP_SIMPLIFIED_CHINESE, source, source.Length, target, source.Length);
        return target;
    }
    /// <summary>
    /// string转化为繁体体
    /// </summary>
    public static string ToTraditional(string source)
    {
        // Same steps as ToSimplified, with the traditional-Chinese flag instead.
        String target = new String(' ', source.Length);
        Int32 retval = LCMapString(LOCALE_SYSTEM_DEFAULT, LCMAP_TRADITIONAL_CHINESE, source, source.Length, target, source.Length);
        return target;
    }
    
}

/*
 * Keeps the logged-in user's profile, currencies, family data, daily reward flags, item counts and
 * broadcast history in one object. initByUserInfo and initUserData fill it from server JSON, and
 * updateGoldInfo, updatePropsInfo, updateGiftInfo, updateMaxCard and parserRoomInfo patch it
 * later. Setters for sex, icon, name, VIP level, crystal, gold and score push a YZEvent so
 * listeners can refresh, while the two bulk loaders assign fields directly and push none. Room
 * cards, coupons and medals have no fields of their own and are stored in propsNum by id. Daily
 * state compares stored day strings with YZTools.getToday(), and a few values persist through
 * PlayerPrefs.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System;

public class YZUserInfo : YZSingleton<YZUserInfo> {
	/// <summary>
	/// Keys into propsNum: the room-card and coupon accessors use the fixed ids, and initUserData
	/// adds MEDAL_BASE to a medal type, so medal type 3 is stored under id 103.
	/// </summary>
	public const int MEDAL_BASE = 100;
	public const int ROOM_CARD_ID = 150;
	public const int LOTTERY_CUNPON_ID = 200;
	public const int FAMILY_CUNPON_ID = 250;
	public const int REBATE_CUNPON_ID = 251;
	public const int TAX_REDUCTION_CUNPON_ID = 252;

	int nUID;
	int nSex;
	string strName;
	string strIcon;
	string strRegTime;
	string strAddress;
	string strComment;
	string strContact;
	int nVipLevel;
	long nWinTimes;
	long nLoseTimes;
	long nCrystal;
	long nGold;
	long nBankGold;
	long nSafeboxGold;
	long nCharm;
	long nScore;
	long nPayMoney;

	int nDriverID;
	string strDriverUID;

	long nFamilyUID;
	int nFamilyStatus;
	int nFamilyLevel;
	string strFamilyName;
	long nDonateHonour;
	long nPlayHonour;
	long nHistoryHonour;
	long nApplyingFamilyUID;
	string strFamilyNotice;

	bool bSwitchAccount;

	bool bSetSafeboxPWD;
	int nSignInRewardFlag;
	int nSignInTimes;
	string strSignInTime;
	bool bAllGold;
	int nVipRewardFlag;
	string strVipTime;
	int nGoldmineDays;
	string strGoldmineKey;
	string strGoldmineTime;
	int nBankruptTotalTimes;
	int nShareRewardTotalTimes;
	int nShareRewardCurrTimes;
	long nEachShareReward;
	bool bAllFunctionOpen;

	JsonData noticeData;
	JsonData roomData;
	int nOnlineRewardTotalTime;


	/// <summary>
	/// Three slots, each -1 until setMaxCard writes a value from the server's comma-separated
	/// string.
	/// </summary>
	int[] nMaxCard;
	int nKeFuUID;



	bool bUserLookCardOrGoldUp;

	/// <summary>
	/// Gives every string field an empty value so getters return empty text before login, creates
	/// the collections and broadcast locks that later methods use without null checks, and sets the
	/// defaults of one bankrupt allowance and all functions open.
	/// </summary>
	public YZUserInfo() {
		strPlatUID= string.Empty;
		strPlatID= string.Empty;
		strCID= string.Empty;
		strVersion= string.Empty;
		strIMSI= string.Empty;
		strDeviceUID= string.Empty;
		strModel = string.Empty;
		strSSID= string.Empty;
		strName = string.Empty;
		strIcon = string.Empty;
		strRegTime = string.Empty;
		strAddress = string.Empty;
		strComment = string.Empty;
		strContact = string.Empty;
		strFamilyName = string.Empty;
		strFamilyNotice = string.Empty;
		strSignInTime = string.Empty;
		strVipTime = string.Empty;
		strGoldmineKey = string.Empty;
		strGoldmineTime = string.Empty;
		nBankruptTotalTimes = 1;
		bAllFunctionOpen = true;
		nMaxCard = new int[] { -1, -1, -1 };
		giftNum = new Dictionary<int, long>();
		propsNum = new Dictionary<int, long>();
		dictOnlineNum = new Dictionary<int, int>();
		broadcastHistory = new List<string>();
		broadcastUser = new List<string>();
		broadcastLock = new object();
		broadcastUserLock = new object();
		strActivityPopupTime = string.Empty;
	}

	public int getUID() {
		return nUID;
	}

	public int getSex() {
		return nSex;
	}

	/// <summary>
	/// 0 gives one coloured label and any other value gives the other; the text is wrapped in
	/// colour tags.
	/// </summary>
	public string getSexString() {
		if (nSex == 0) {
			return "[fd7e99]女生[-]";
		} else {
			return "[7eb7fd]男生[-]";
		}
	}

	public void setSex(int nSex) {
		this.nSex = nSex;
		YZEvent.pushEvent(YZEvent.EVENT_SEX_CHANGE);
	}

	public string getIcon() {
		return strIcon;
	}

	public void setIcon(string strIcon) {
		this.strIcon = strIcon;
		YZEvent.pushEvent(YZEvent.EVENT_ICON_CHANGE);
	}

	public string getName() {
		return strName;
	}

	public void setName(string strName) {
		this.strName = strName;
		YZEvent.pushEvent(YZEvent.EVENT_NAME_CHANGE);
	}

	/// <summary>
	/// strRegTime holds only the first 10 characters of the server's registration time, so this
	/// matches only while getToday returns the same form for the registration day.
	/// </summary>
	public bool isNewPlayer() {
		string strToday = YZTools.getToday();
		return strToday == strRegTime;
	}

	public string getRegTime() {
		return strRegTime;
	}

	public string getAddress() {
		return strAddress;
	}

	public void setAddress(string strAddress) {
		this.strAddress = strAddress;
	}

	public string getComment() {
		return strComment;
	}

	public void setComment(string strComment) {
		this.strComment = strComment;
	}

	public string getContact() {
		return strContact;
	}

	public void setContact(string strContact) {
		this.strContact = strContact;
	}

	public int getVipLevel() {
		return nVipLevel;
	}

	public void setVipLevel(int nVipLevel) {
		this.nVipLevel = nVipLevel;
		YZEvent.pushEvent(YZEvent.EVENT_VIP_CHANGE);
	}

	public long getWinTimes() {
		return nWinTimes;
	}

	public void setWinTimes(long nWinTimes) {
		this.nWinTimes = nWinTimes;
	}

	public void increateWinTimes() {
		this.nWinTimes++;
	}

	public long getLoseTimes() {
		return nLoseTimes;
	}

	public void setLoseTimes(long nLoseTimes) {
		this.nLoseTimes = nLoseTimes;
	}

	public void increateLoseTimes() {
		this.nLoseTimes++;
	}

	public long getCrystal() {
		return nCrystal;
	}

	public void setCrystal(long nCrystal) {
		this.nCrystal = nCrystal;
		YZEvent.pushEvent(YZEvent.EVENT_CRYSTAL_CHANGE);
	}

	public long getGold() {
		return nGold;
	}

	public void setGold(long nGold) {
		this.nGold = nGold;
		YZEvent.pushEvent(YZEvent.EVENT_GOLD_CHANGE);
	}

	public long getBankGold() {
		return nBankGold;
	}

	public void setBankGold(long nBankGold) {
		this.nBankGold = nBankGold;
	}

	public long getSafeboxGold() {
		return nSafeboxGold;
	}

	public void setSafeboxGold(long nSafeboxGold) {
		this.nSafeboxGold = nSafeboxGold;
	}

	public long getCharm() {
		return nCharm;
	}

	public void setCharm(long nCharm) {
		this.nCharm = nCharm;
	}

	public long getScore() {
		return nScore;
	}

	public void setScore(long nScore) {
		this.nScore = nScore;
		YZEvent.pushEvent(YZEvent.EVENT_SCORE_CHANGE);
	}

	public long getPayMoney() {
		return nPayMoney;
	}

	public void setPayMoney(long nPayMoney) {
		this.nPayMoney = nPayMoney;
	}

	public long getFamilyCoupon() {
		return getPropsNum(FAMILY_CUNPON_ID);
	}

	public void setFamilyCoupon(long nFamilyCoupon) {
		setPropsNum(FAMILY_CUNPON_ID, nFamilyCoupon);
	}

	public long getLotteryCoupon() {
		return getPropsNum(LOTTERY_CUNPON_ID);
	}

	public void setLotteryCoupon(long nLotteryCoupon) {
		setPropsNum(LOTTERY_CUNPON_ID, nLotteryCoupon);
	}

	public string getDriverUID() {
		return strDriverUID;
	}

	public void setDriverUID(string strDriverUID) {
		this.strDriverUID = strDriverUID;
	}

	public int getDriverID() {
		return nDriverID;
	}

	public void setDriverID(int nDriverID) {
		this.nDriverID = nDriverID;
	}

	public long getFamilyUID() {
		return nFamilyUID;
	}

	public void setFamilyUID(long nFamilyUID) {
		this.nFamilyUID = nFamilyUID;
	}

	public int getFamilyStatus() {
		return nFamilyStatus;
	}

	public void setFamilyStatus(int nFamilyStatus) {
		this.nFamilyStatus = nFamilyStatus;
	}

	public void setFamilyName(string strFamilyName) {
		this.strFamilyName = strFamilyName;
	}

	public int getFamilyLevel() {
		return nFamilyLevel;
	}

	public void setFamilyLevel(int nFamilyLevel) {
		this.nFamilyLevel = nFamilyLevel;
	}

	public long getDonateHonour() {
		return nDonateHonour;
	}

	public void setDonateHonour(long nDonateHonour) {
		this.nDonateHonour = nDonateHonour;
	}

	public long getPlayHonour() {
		return nPlayHonour;
	}

	public void setPlayHonour(long nPlayHonour) {
		this.nPlayHonour = nPlayHonour;
	}

	public long getHistoryHonour() {
		return nHistoryHonour;
	}

	public void setHistoryHonour(long nHistoryHonour) {
		this.nHistoryHonour = nHistoryHonour;
	}

	public long getApplyingFamilyUID() {
		return nApplyingFamilyUID;
	}

	public void setApplyingFamilyUID(long nApplyingFamilyUID) {
		this.nApplyingFamilyUID = nApplyingFamilyUID;
	}

	public string getFamilyNotice() {
		return strFamilyNotice;
	}

	public void setFamilyNotice(string strFamilyNotice) {
		this.strFamilyNotice = strFamilyNotice;
	}

	public bool isSwitchAccount() {
		return bSwitchAccount;
	}

	/// <summary>
	/// Switching clears bInitUserData, so hasInitUserData reports false until setInitUserData(true)
	/// is called again, and clears the activity popup day so needPopupActivityWidget can return
	/// true again; passing false changes neither.
	/// </summary>
	public void setSwitchAccount(bool bSwitchAccount) {
		this.bSwitchAccount = bSwitchAccount;
		if (bSwitchAccount) {
			bInitUserData = false;
			strActivityPopupTime = string.Empty;
		}
	}

	public bool hasSetSafeboxPWD() {
		return bSetSafeboxPWD;
	}

	public void setSafeboxPWD(bool bSetSafeboxPWD) {
		this.bSetSafeboxPWD = bSetSafeboxPWD;
	}

	/// <summary>
	/// The flag alone is not enough: the recorded day must equal today, so a flag of 1 stamped
	/// yesterday reads as not taken.
	/// </summary>
	public bool hasGetSignInReward() {
		if (nSignInRewardFlag == 0) {
			return false;
		}
		string strToday = YZTools.getToday();
		if (string.IsNullOrEmpty(strSignInTime)) {
			return false;
		}
		return strToday == strSignInTime;
	}

	public int getSignInTime() {
		return nSignInTimes;
	}

	public bool hasGetAllGold() {
		return bAllGold;
	}

	/// <summary>
	/// Only a flag of 1 stamps today and adds one sign-in, so calling it twice with 1 counts two.
	/// </summary>
	public void setSignInRewardFlag(int nSignInRewardFlag) {
		this.nSignInRewardFlag = nSignInRewardFlag;
		if (nSignInRewardFlag == 1) {
			strSignInTime = YZTools.getToday();
			nSignInTimes++;
		}
	}

	public bool hasGetVipReward() {
		if (nVipRewardFlag == 0) {
			return false;
		}
		string strToday = YZTools.getToday();
		if (string.IsNullOrEmpty(strVipTime)) {
			return false;
		}
		return strToday == strVipTime;
	}

	/// <summary>
	/// As with sign-in, a flag of 1 stamps today for hasGetVipReward to compare against; there is
	/// no counter here.
	/// </summary>
	public void setVipRewardFlag(int nVipRewardFlag) {
		this.nVipRewardFlag = nVipRewardFlag;
		if (nVipRewardFlag == 1) {
			strVipTime = YZTools.getToday();
		}
	}

	public int getGoldmineDays() {
		return nGoldmineDays;
	}

	public void setGoldmineDays(int nGoldmineDays) {
		this.nGoldmineDays = nGoldmineDays;
	}

	/// <summary>
	/// Also saves the day under strGoldmineKey, which initByUserInfo builds from the UID, so the
	/// claim survives restarts per user.
	/// </summary>
	public void setGoldmineTime(string strGoldmineTime) {
		this.strGoldmineTime = strGoldmineTime;
		PlayerPrefs.SetString(strGoldmineKey,strGoldmineTime);
	}

	public bool hasGoldmine() {
		return nGoldmineDays > 0;
	}

	/// <summary>
	/// No goldmine days means never claimable; with days, an unrecorded claim day means claimable,
	/// and otherwise it is claimable on any day but the recorded one.
	/// </summary>
	public bool canGetGoldmine() {
		if (nGoldmineDays == 0) {
			return false;
		}
		if (string.IsNullOrEmpty(strGoldmineTime)) {
			return true;
		}
		string strToday = YZTools.getToday();
		return strGoldmineTime != strToday;
	}

	public string getGoldmineKey() {
		return strGoldmineKey;
	}

	public int getShareRewardTotalTimes() {
		return nShareRewardTotalTimes;
	}

	public long getEachShareReward() {
		return nEachShareReward;
	}

	public int getShareRewardCurrTimes() {
		return nShareRewardCurrTimes;
	}

	public void setShareRewardCurrTimes(int nShareRewardCurrTimes) {
		this.nShareRewardCurrTimes = nShareRewardCurrTimes;
	}

	public bool isAllFunctionOpen() {
		return bAllFunctionOpen;
	}

	public void setAllFunctionOpen(bool bAllFunctionOpen) {
		this.bAllFunctionOpen = bAllFunctionOpen;
	}

	public long getRoomCard() {
		return getPropsNum(ROOM_CARD_ID);
	}

	public void setRoomCard(long nRoomCard) {
		setPropsNum(ROOM_CARD_ID, nRoomCard);
	}

	/// <summary>
	/// Expects data to hold a user object; fields are assigned directly, so no change events fire.
	/// </summary>
	public void initByUserInfo(JsonData data) {
		if (data == null) {
			return;
		}
		JsonData userInfo = data["user"];
		nUID = YZTools.getData<int>(userInfo, "uid");
		nSex = YZTools.getData<int>(userInfo, "sex");
		strIcon = YZTools.getData<string>(userInfo, "img");
		strName = YZTools.getData<string>(userInfo, "nickname");
		string strToday = YZTools.getToday();
		// Defaults to today when missing; the value must have at least 10 characters or Substring
		// throws, and only those first 10 are kept while the full string is parsed below.
		string strRegTime = YZTools.getData<string>(userInfo, "addtimeString", strToday);
		this.strRegTime = strRegTime.Substring(0, 10);
		DateTime regDate = YZTools.toDateTime(strRegTime);
		regDate = regDate.AddDays(20);
		// Users whose registration plus 20 days is still after today get two bankrupt allowances:
		// registered 5 days ago gives 2, registered 30 days ago gives 1.
		if (regDate.CompareTo(DateTime.Today) > 0) {
			nBankruptTotalTimes = 2;
		} else {
			nBankruptTotalTimes = 1;
		}
		strAddress = YZTools.getData<string>(userInfo, "addr");
		strComment = YZTools.getData<string>(userInfo, "comment");
		strContact = YZTools.getData<string>(userInfo, "contact");
		nVipLevel = YZTools.getData<int>(userInfo, "viplevel");
		nWinTimes = YZTools.getData<long>(userInfo, "win");
		nLoseTimes = YZTools.getData<long>(userInfo, "lose");
		nCrystal = YZTools.getData<long>(userInfo, "crystal");
		nGold = YZTools.getData<long>(userInfo, "gold");
		nBankGold = YZTools.getData<long>(userInfo, "bankgold");
		nSafeboxGold = YZTools.getData<long>(userInfo, "safegold");
		nCharm = YZTools.getData<long>(userInfo, "charm");
		nScore = YZTools.getData<long>(userInfo, "score");
		nPayMoney = YZTools.getData<long>(userInfo, "paymoney");
		strDriverUID = YZTools.getData<string>(userInfo, "did");
		nDriverID = YZTools.getData<int>(userInfo, "drivid");

		nFamilyUID = YZTools.getData<long>(userInfo , "fid", 0L);
		nFamilyStatus = YZTools.getData<int>(userInfo, "family", 0);
		JsonData familyVO = userInfo["familyVO"];
		// Without familyVO the family name and level keep their earlier values.
		if (familyVO != null) {
			strFamilyName = YZTools.getData<string>(familyVO, "fname");
			nFamilyLevel = YZTools.getData<int>(familyVO, "flevel");
		}
		strFamilyNotice = YZTools.getData<string>(userInfo, "notices");
		bSetSafeboxPWD = YZTools.getData<int>(userInfo, "ispwd") == 1;
		nKeFuLevel = YZTools.getData<int>(userInfo, "highuser" , 0);

		// setMaxCard only overwrites slots, so an empty string leaves the previous three values.
		string strMaxCard = YZTools.getData<string>(userInfo, "maxcards");
		setMaxCard(strMaxCard);

		// These keys come from the outer object, not from user; the stored claim day is read back
		// under a per-UID key so canGetGoldmine remembers it after a restart.
		nGoldmineDays = YZTools.getData<int>(data, "days");
		strGoldmineKey = string.Format("goldmine_get_{0}", nUID);
		strGoldmineTime = PlayerPrefs.GetString(strGoldmineKey, string.Empty);
		nOnlineRewardTotalTime = YZTools.getData<int>(data, "linetime");

		
	}

//  "gifts": [{
//	"id": 11099,
//	"num": 1
//},
//{
//	"id": 226,
//	"num": 99
//}]
	public void initUserData(JsonData data) {
		if (data == null) {
			return;
		}
		// Coupon and room-card counts are stored in propsNum under their fixed ids rather than in
		// fields.
		long nFamilyCoupon = YZTools.getData<int>(data, "coupon");
		setFamilyCoupon(nFamilyCoupon);
		long nLotteryCoupon = YZTools.getData<int>(data, "ticketcard");
		setLotteryCoupon(nLotteryCoupon);
		JsonData honourVO = data["honor"];
		if (honourVO != null) {
			nDonateHonour = YZTools.getData<long>(honourVO, "dhonor");
			nPlayHonour = YZTools.getData<long>(honourVO, "phonor");
			nHistoryHonour = YZTools.getData<long>(honourVO, "hisor");
		}
		nApplyingFamilyUID = YZTools.getData<long>(data, "applyfid", 0L);
		nSignInRewardFlag = YZTools.getData<int>(data, "flag");
		// A flag of 1 stamps today so hasGetSignInReward reports the reward taken for the rest of
		// the day.
		if (nSignInRewardFlag == 1) {
			strSignInTime = YZTools.getToday();
		}
		nSignInTimes = YZTools.getData<int>(data, "days");
		bAllGold = YZTools.getData<int>(data, "isflow") == 1;
		nVipRewardFlag = YZTools.getData<int>(data, "vipflag");
		if (nVipRewardFlag == 1) {
			strVipTime = YZTools.getToday();
		}

		// Missing keys default to three shares, zero gold per share and zero shares used.
		nShareRewardTotalTimes = YZTools.getData<int>(data, "sharecount" , 3);
		nEachShareReward = YZTools.getData<long>(data, "sharegold" , 0);
		nShareRewardCurrTimes = YZTools.getData<int>(data, "tdmycount" , 0 );

		long roomcard = YZTools.getData<long>(data, "roomcard", 0);
		setRoomCard(roomcard);

		if (data["usermedal"] != null) {
			// medaltype 奖牌的类型
			// num 奖牌的数量
			JsonData usermedal = data["usermedal"];
			for (int index = 0; index < usermedal.Count; index ++) {
				JsonData usermedalData = usermedal[index];
				if (usermedalData == null) {
					continue;
				}
				// Each medal count goes to propsNum under medaltype plus MEDAL_BASE; for example
				// medaltype 2 with num 5 sets propsNum[102] to 5, replacing any earlier count.
				long medaltype = YZTools.getData<int>(usermedalData, "medaltype");
				long num = YZTools.getData<long>(usermedalData, "num");
				setPropsNum((int)(medaltype + MEDAL_BASE) , num);
			}
		}

	//	"switch": [0, 1],
	//	"larik":"关闭 看牌、加注，0: 看牌、加注； 1: 比牌",
		JsonData switchData = data["switch"];
		// Each id goes to updateCloseTotal; only 0 has an effect, and it can only set the flag, so
		// the flag stays true until setUserLookCardOrGoldUp(false) is called.
		if (switchData != null && switchData.Count != 0) {
			for (int index = 0; index < switchData.Count; index ++) {
				int nCloseID = YZTools.getData<int>(switchData, index);
				updateCloseTotal(nCloseID);
			}
		}
	}

	void updateCloseTotal(int nCloseID) {
		switch (nCloseID) {
		case 0:
			setUserLookCardOrGoldUp(true);
			break;
		case 1:
			break;
		default:
			break;
		}
	}
	
	public int getBankruptTotalTimes() {
		return nBankruptTotalTimes;
	}

	public void updateGoldInfo(JsonData data) {
		if (data == null) {
			return;
		}
		// Messages for another uid are ignored; each of crystal, gold and score changes, and fires
		// its own event, only when its key is present, so a message with just uid and gold fires
		// only the gold event.
		int nUID = YZTools.getData<int>(data , "uid");
		if (nUID != this.nUID) {
			return;
		}
		if (data["crystal"] != null) {
			nCrystal = YZTools.getData<long>(data, "crystal");
			YZEvent.pushEvent(YZEvent.EVENT_CRYSTAL_CHANGE);
		}
		if (data["gold"] != null) {
			nGold = YZTools.getData<long>(data, "gold");
			YZEvent.pushEvent(YZEvent.EVENT_GOLD_CHANGE);
		}
		if (data["score"] != null) {
			nScore = YZTools.getData<long>(data, "score");
			YZEvent.pushEvent(YZEvent.EVENT_SCORE_CHANGE);
		}
	}

	public JsonData getNoticeData() {
		return noticeData;
	}

	public void setNoticeData(JsonData noticeData) {
		this.noticeData = noticeData;
	}

	public JsonData getRoomData() {
		return roomData;
	}

	public void setRoomData(JsonData roomData) {
		this.roomData = roomData;
	}
	
	public int getOnlineRewardTotalTime() {
		return nOnlineRewardTotalTime;
	}

	public int[] getMaxCard() {
		return nMaxCard;
	}

	public void updateMaxCard(JsonData data) {
		if (data != null) {
			string maxcards = YZTools.getData<string>(data, "maxcards");
			setMaxCard(maxcards);
		}
	}

	/// <summary>
	/// Fills slots in order and stops at the shorter of the parts and the three slots: "12,7" on
	/// fresh data gives [12, 7, -1], and a fourth part is ignored. Each part must parse as an int
	/// or Convert.ToInt32 throws.
	/// </summary>
	void setMaxCard(string strMaxCard) {
		if (string.IsNullOrEmpty(strMaxCard)) {
			return;
		}
		string[] cards = strMaxCard.Split(',');
		for (int index = 0; index < cards.Length && index < nMaxCard.Length; ++index) {
			nMaxCard[index] = Convert.ToInt32(cards[index]);
		}
	}

	Dictionary<int, long> giftNum;

	/// <summary>
	/// Replaces the whole gift set: the dictionary is cleared first, so gifts missing from the
	/// message read as 0 afterwards, and entries without id or num are skipped.
	/// </summary>
	public void updateGiftInfo(JsonData giftData) {
		if (giftData == null) {
			return;
		}
		giftNum.Clear();
		for (int index = 0; index < giftData.Count; index ++) {
			JsonData giftItemData = giftData[index];
			if (giftItemData == null) {
				continue;
			}
			if (giftItemData["id"] == null || giftItemData["num"] == null) {
				continue;
			}
			int nID = YZTools.getData<int>(giftItemData, "id" );
			long nNum = YZTools.getData<long>(giftItemData, "num" );
			setGiftNum(nID, nNum);
		}
	}

	public void setGiftNum(int nID , long nNum) {
		if (giftNum.ContainsKey(nID)) {
			giftNum[nID] = nNum;
		} else {
			giftNum.Add(nID , nNum);
		}
	}

	public long getGiftNum(int nID) {
		if (giftNum.ContainsKey(nID)) {
			return giftNum[nID];
		}
		return 0;
	}

//	 "props": [{
//		"id": 8001, // 道具ID
//		"num": 100	// 拥有的数量
//	},
//	{
//		"id": 8002,
//		"num": 340
//	},
//	{
//		"id": 8007,
//		"num": 8
//	}],
	Dictionary<int, long> propsNum;

	/// <summary>
	/// Unlike updateGiftInfo this merges: listed ids are overwritten and unlisted props keep their
	/// counts.
	/// </summary>
	public void updatePropsInfo(JsonData propsData) {
		if (propsData == null) {
			return;
		}
		for (int index = 0; index < propsData.Count; index ++) {
			JsonData propsItemData = propsData[index];
			if (propsItemData == null) {
				continue;
			}
			if (propsItemData["id"] == null || propsItemData["num"] == null) {
				continue;
			}
			int nID = YZTools.getData<int>(propsItemData, "id" );
			long nNum = YZTools.getData<long>(propsItemData, "num" );
			setPropsNum(nID, nNum);
		}
	}

	public void setPropsNum(int nID , long nNum) {
		if (propsNum.ContainsKey(nID)) {
			propsNum[nID] = nNum;
		} else {
			propsNum.Add(nID , nNum);
		}
	}

	/// <summary>
	/// Unknown ids read as 0, so a room card or coupon count not yet received reads as 0.
	/// </summary>
	public long getPropsNum(int nID) {
		if (propsNum.ContainsKey(nID)) {
			return propsNum[nID];
		}
		return 0;
	}

	bool bInitUserData;
	
	public bool hasInitUserData() {
		return bInitUserData;
	}
	
	public void setInitUserData(bool bInitUserData) {
		this.bInitUserData = bInitUserData;
	}

	public int getKeFuUID() {
		return nKeFuUID;
	}

	Dictionary<int, int> dictOnlineNum;
	
	/// <summary>
	/// Sums the online counts of the comma-separated room ids; empty parts are skipped and unknown
	/// ids add 0, so "3,,5" with only room 3 at 10 gives 10. A non-numeric part makes
	/// Convert.ToInt32 throw.
	/// </summary>
	public int getOnlineNum(string strRoomID) {
		string[] roomIDArray = strRoomID.Split(',');
		int nNum = 0;
		for (int index = 0; index < roomIDArray.Length; ++index) {
			if (string.IsNullOrEmpty(roomIDArray[index])) {
				continue;
			}
			int nRoomID = Convert.ToInt32(roomIDArray[index]);
			if (dictOnlineNum.ContainsKey(nRoomID)) {
				nNum = nNum + dictOnlineNum[nRoomID];
			}
		}
		return nNum;
	}

	/// <summary>
	/// Copies each room's id and num from roomData into dictOnlineNum, overwriting known ids; rooms
	/// missing from roomData keep their old counts because the dictionary is not cleared here.
	/// </summary>
	public void parserRoomInfo() {
		if (roomData == null) {
			return;
		}
		for (int index = 0; index < roomData.Count; ++index) {
			dictOnlineNum[YZTools.getData<int>(roomData[index], "id")] = YZTools.getData<int>(roomData[index], "num");
		}
	}

	List<string> broadcastHistory;
	
	List<string> broadcastUser;
	
	object broadcastLock;
	
	object broadcastUserLock;
	
	/// <summary>
	/// Every message enters the history and type 1 also enters the user list; each list keeps its
	/// newest 15, so the 16th add removes the oldest. Each list has its own lock, so the two
	/// updates are not one atomic step.
	/// </summary>
	public void addNewBroadcast(string strMsg, int nType) {
		lock (broadcastLock) {
			broadcastHistory.Add(strMsg);
			if (broadcastHistory.Count > 15) {
				broadcastHistory.RemoveAt(0);
			}
		}
		if (nType == 1) {
			lock (broadcastUserLock) {
				broadcastUser.Add(strMsg);
				if (broadcastUser.Count > 15) {
					broadcastUser.RemoveAt(0);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns a copy taken under the lock, so callers can read it while other threads add
	/// messages.
	/// </summary>
	public string[] getHistoryBroadcast() {
		lock (broadcastLock) {
			return broadcastHistory.ToArray();
		}
	}
	
	public string[] getUserBroadcast() {
		lock (broadcastUserLock) {
			return broadcastUser.ToArray();
		}
	}

	/// <summary>
	/// Maps a bet index to its amount; valid indexes are 0 to 4, so index 2 gives 10 and index 5
	/// throws IndexOutOfRangeException.
	/// </summary>
	public int getLotteryEachBets(int nEachIdx) {
		int[] betArray = { 1, 5, 10, 20, 50 };
		return betArray[nEachIdx];
	}

	public int getCurrLotteryEachBets() {
		int nEachIdx = getLotteryEachIdx();
		return getLotteryEachBets(nEachIdx);
	}

	/// <summary>
	/// The index persists in PlayerPrefs under one key shared by every user and defaults to 0, a
	/// bet of 1.
	/// </summary>
	public int getLotteryEachIdx() {
		int nEachIdx = PlayerPrefs.GetInt("ticket_idx", 0);
		return nEachIdx;
	}

	public void setLotteryEachIdx(int nEachIdx) {
		PlayerPrefs.SetInt("ticket_idx", nEachIdx);
	}

	int nKeFuLevel;

	public void setKeFuLevel(int nLevel) {
		nKeFuLevel = nLevel;
	}

	public int getKeFuLevel() {
		return nKeFuLevel;
	}

	string strActivityPopupTime;

	public void setActivityPopupTime(string strTime) {
		strActivityPopupTime = strTime;
	}

	/// <summary>
	/// True until setActivityPopupTime records today's string, and never while functions are
	/// closed; setSwitchAccount(true) clears the record.
	/// </summary>
	public bool needPopupActivityWidget() {
		return strActivityPopupTime != YZTools.getToday() && bAllFunctionOpen;
	}

	bool bKickoutAsTimeout;

	public void setKickoutAsTimeout(bool bTimeout) {
		bKickoutAsTimeout = bTimeout;
	}

	public bool isKickoutAsTimeout() {
		return bKickoutAsTimeout;
	}

	/// <summary>
	/// Keeps a per-day counter in PlayerPrefs as "day,count" under a key prefixed with the UID. A
	/// missing value, a value without exactly two parts, or one from another day is reset to today
	/// with 0 and 0 is returned; "&lt;today&gt;,3" returns 3.
	/// </summary>
	public int getOnlineGetNum() {
		string cacheKey = string.Format("{0}onlineGetNum" , getUID());
		string cacheValue = PlayerPrefs.GetString(cacheKey, string.Empty);
		string strToday = YZTools.getToday();
		int num = 0;
		if (string.IsNullOrEmpty(cacheValue)) {
			PlayerPrefs.SetString(cacheKey , string.Format("{0},{1}" , strToday , num));
			return num;
		}
		string[] valueArray = cacheValue.Split(',');
		if (valueArray.Length != 2 || strToday != valueArray[0]) {
			PlayerPrefs.SetString(cacheKey , string.Format("{0},{1}" , strToday , num));
			return num;
		}
		num = Convert.ToInt32(valueArray[1]);
		return num;
	}

	/// <summary>
	/// Stamps today with the count, so getOnlineGetNum reads it back only on the same day.
	/// </summary>
	public void setOnlineGetNum(int nNum) {
		string cacheKey = string.Format("{0}onlineGetNum" , getUID());
		string strToday = YZTools.getToday();
		PlayerPrefs.SetString(cacheKey , string.Format("{0},{1}" , strToday , nNum));
	}

	/// <summary>
	/// Login state rests on nUID alone; clearUID resets it without clearing any other field.
	/// </summary>
	public bool isLogin() {
		return nUID != 0;
	}
	
	public void clearUID() {
		nUID = 0;
	}

	public bool isUserLookCardOrGoldUp() {
		return bUserLookCardOrGoldUp;
	}

	public void setUserLookCardOrGoldUp(bool isUserLookCardOrGoldUp) {
		bUserLookCardOrGoldUp = isUserLookCardOrGoldUp;
	}

	/// <summary>
	/// Copies platform and device identity strings from data, replacing the empty values set by the
	/// constructor.
	/// </summary>
	public void setBaseInfo(JsonData data) {
		strPlatUID = YZTools.getData<string>(data, "platuid");
		strPlatID = YZTools.getData<string>(data, "plat");
		strCID = YZTools.getData<string>(data, "cid");
		strVersion = YZTools.getData<string>(data, "version");
		strIMSI = YZTools.getData<string>(data, "imsi");
		strDeviceUID = YZTools.getData<string>(data, "deviceuid");
		strModel = YZTools.getData<string>(data, "model");
		strSSID = YZTools.getData<string>(data, "ssid");
	}

	string strPlatUID;
	public string getPlatUID() {
		return strPlatUID;
	}
	
	string strPlatID;
	public string getPlatID() {
		return strPlatID;
	}
	
	string strCID;
	public string getCID() {
		return strCID;
	}
	
	string strIMSI;
	public string getIMSI() {
		return strIMSI;
	}
	
	string strDeviceUID;
	public string getDeviceUID() {
		return strDeviceUID;
	}

	string strModel;
	
	string strSSID;
	public string getSSID() {
		return strSSID;
	}
	
	string strVersion;
	public string getVersion() {
		return strVersion;
	}
}

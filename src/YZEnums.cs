/// <summary>
/// msgType of the JSON sent to the SDK.
/// </summary>
public enum SDKDataType
{
    kReady  = 0,
    kLogin  = 1,
}

public enum LoginType
{
    kLoginTypeFacebook,
}

/// <summary>
/// A new login scene starts in kExtracting, so its first socket connection starts extraction.
/// </summary>
public enum InitFileState
{
    kExtracting,
    kUpdateFileStart,
    kUpdateFileEnd,
}

public enum NewTipsType
{
    kTag,
}

/// <summary>
/// Gives the count that a YZNewTips badge shows.
/// </summary>
public delegate long CheckFun();

/// <summary>
/// Indexes YZTools.btnOutline, in its order.
/// </summary>
public enum OutlineColor
{
    kGray,
    kBrown,
    kRed,
}

/// <summary>
/// The "golded" value of a recharge order: 0 ordinary player, 1 VIP.
/// </summary>
public enum RechargeMode
{
    kNormal = 0,
    kVip    = 1,
}

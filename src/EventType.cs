/// <summary>
/// Events of the login scene; each value is the YZEvent id that is pushed for it.
/// </summary>
public enum EventType
{
    DialogLoginClosed       = YZEvent.EVENT_SHOW_LOGIN_UI,
    LOGIN_SUCCESS           = YZEvent.EVENT_LOGIN_SUCCESS,
    CHECK_DOMAIN_SUCCESS    = YZEvent.EVENT_CHECK_DOMAIN_SUCCESS,
    CHECK_DOMAIN_FAILED     = YZEvent.EVENT_CHECK_DOMAIN_FAILED,
    SERVER_CLOSE            = YZEvent.EVENT_SERVER_BEEN_CLOSED,
    NET_CLIENT__SUCCESS     = YZEvent.EVENT_CONNECT_CLIENT_SOCKET_SUCCESS,
    NoNeedForceUpgrade      = YZEvent.EVENT_NO_NEED_FORCE_UPGRADE,
    FILE_LOADED_PROGRESS    = YZEvent.EVENT_UPDATE_EXTRACT_PROGRESS,
    APP_UPDATE_PROGRESS     = YZEvent.EVENT_UPDATE_UPGRADE_PROGRESS,
    HIDE_LOGIN              = YZEvent.EVENT_SYSTEM_BASE + 19,
    DOWNLOAD_FAIL           = YZEvent.EVENT_SYSTEM_BASE + 20,
}

/// <summary>
/// Event ids pushed without a cast.
/// </summary>
public class YZEventType
{
    // A failed download: LoginScene.downLoadFail answers it with its retry prompt.
    public const int DOWNLOAD_FAIL      = (int)EventType.DOWNLOAD_FAIL;

    // The network error popup's Sure button: YZNetwork reconnects on it.
    public const int RECONNECT_NETWORK  = YZEvent.EVENT_RECONNECT_NETWORK;
}

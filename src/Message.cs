using LitJson;

/// <summary>
/// Receives every message read from the game server (Constant.callback_onRecvData).
/// </summary>
public delegate void NETWORK_DATA_DELEGATE(Message msg);

/// <summary>
/// One message from the game server: its command id and its JSON body.
/// </summary>
public class Message
{
    public int nCmdId;
    public string strBody;

    public Message(int nCmdId, string strBody)
    {
        this.nCmdId = nCmdId;
        this.strBody = strBody;
    }

    /// <summary>
    /// Parses the body on every call, so each caller gets its own JsonData; an empty body gives null.
    /// </summary>
    public JsonData getJData()
    {
        if (string.IsNullOrEmpty(strBody))
        {
            return null;
        }
        return JsonMapper.ToObject(strBody);
    }
}

/// <summary>
/// Network command ids of the login scene's requests.
/// </summary>
public class YZProtocol
{
    public const int SC_BASE_INFO   = Constant.COMM_GET_USER_DATA;
    public const int CS_Mall_Data   = Constant.COMM_INIT_USER_DATA;
}

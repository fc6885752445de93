-- Network command ids the scripts send and listen for (the numbers of the C# Constant class).
NetData = {
    COMM_BROADCAST = 101,
    COMM_RECONNECT_DATA = 999,
    COMM_GET_USER_DATA = 1000,
    COMM_CREATE_RECHARGE_ORDER = 1003,
    COMM_INIT_USER_DATA = 5201,
    COMM_SHARE_RESULT = 10102,
    COMM_SHARE_SUCCEED = 10103,
    COMM_HEARTBEAN = 20000,
}

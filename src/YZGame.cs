/*
 * Holds build-wide settings as statics. The test-server flag selects the server config file name
 * and the resource URL template, and bUseByteExt picks the Lua file extension.
 */
using UnityEngine;

public static class YZGame
{
    public static bool bUseTestServer   = false;
	
    public static bool bOutputLog       = true;

    public static bool bUseByteExt      = false;
    
    public static bool bExtraceResource
    {
        get { return true; }
    }

    public static bool bUpdateResource
    {
        get { return false; }
    }

    public static bool bUseBundle
    {
        get { return true; }
    }

    public static string strJsonFile
    {
        get 
        {
            if (bUseTestServer)
            {
                return "server_test_test.json";
            }

            return "server.json";
        }
    }

    public static string strJsonFormat
    {
        get
        {
            // Each template takes three String.Format arguments as {0}, {1} and {2}. The test
            // switch changes the path only in RESOURCE_URL.
            return bUseTestServer ? "https://gamedown.{0}/zjh/{1}?t={2}" : "https://gamedown.{0}/zjh/{1}?t={2}";
        }
    }

    public static string RESOURCE_URL
    {
        get
        {
            return bUseTestServer ? "https://gamedown.{0}/zjh/game_test/{1}?t={2}" : "https://gamedown.{0}/zjh/game/{1}?t={2}";
        }
    }

    public static string strLuaExt
    {
        get 
        { 
            return bUseByteExt ? ".lua.bytes" : ".lua"; 
        }
    }
    
    public static string SYSTEM_DB = "system.db";
    
    public static string USER_DB = "user.db";
    
    public static string MD5_FILE = "files.txt";
}

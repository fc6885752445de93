/*
 * Picks the address and address family used to reach a server: GetIpType asks GetIPv6 for an
 * "address&&type" string, splits it, and either takes the returned IPv6 address or resolves the
 * host through DNS and classifies the first result.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

public class CompatibilityIP
{
    [DllImport("__Internal")]
    private extern static string getIPv6(string host, string port);

    /// <summary>
    /// Returns the host tagged "&amp;&amp;ipv4", so for a host without "&amp;&amp;" GetIpType takes
    /// the DNS branch.
    /// </summary>
    private static string GetIPv6 (string host, string port){
	   return host + "&&ipv4";
    }

	public static Boolean GetIpType(String serverIp, String serverPort, out String newServerIp, out AddressFamily newServerAddressFamily)
	{
		// Defaults are set first so that on a throw the caller still gets the input host as IPv4.
		newServerAddressFamily = AddressFamily.InterNetwork;
		newServerIp = serverIp;
		Boolean result = true;
		try {
			string hostip =  GetIPv6(serverIp, serverPort);
			if (!string.IsNullOrEmpty(hostip)){
				string[] data = Regex.Split(hostip, "&&");
				if (data.Length >= 2){
					string ipType = data[1];
					if (ipType == "ipv6") {
						newServerIp = data[0];
						newServerAddressFamily = AddressFamily.InterNetworkV6;
					} else if (ipType == "ipv4") {
						IPHostEntry host = Dns.GetHostEntry(serverIp);
						newServerIp = host.AddressList [0].ToString();
						// Counted as IPv6 wherever "::" appears, "::1" included.
						if(newServerIp.IndexOf("::")>=0)
						{
							// IPV6
							newServerAddressFamily = AddressFamily.InterNetworkV6;
						}else {
							// IPV4
							newServerAddressFamily = AddressFamily.InterNetwork;
						}

					};
                }
            }
		}catch (Exception ex){
			result = false;
			Debug.LogError (ex.Message);
		}
        return result;
	}
}

/*
 * Base for MonoBehaviour network handlers: sclient fetches the SocketClient singleton through
 * initNetWork on first access, and each subclass must implement netError.
 */
using UnityEngine;

/// <summary>
/// 网络请求消息回调抽象类，管理网络请求
/// </summary>
public abstract class AbstractNetCallback : MonoBehaviour
{
    protected SocketClient client;

    public SocketClient sclient
    {
        get
        {
            if (client == null)
            {
                initNetWork();
            }
            return client;
        }
    }

    /// <summary>
    /// 初始化网络连接实例
    /// </summary>
    public void initNetWork()
    {
        client = SocketClient.GetInstance();
    }

    /// <summary>
    /// 网络请求发生未知错误，抽象方法，子类需实现方法
    /// </summary>
    public abstract void netError();
}

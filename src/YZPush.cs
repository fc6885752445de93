using UnityEngine;

/// <summary>
/// The constructor is empty, and init is where the user data is set up.
/// </summary>
public class YZPush : MonoBehaviour 
{

    //功能：负责监听服务器信息推送
    //关键词：服务器消息推送

    public YZPush () {}

    // 用户脚本初始化，避免没有调用Awake函数的问题
    public void init() {
        // Marks the user data as not yet set up.
        YZSingleton<YZUserInfo>.getInstance().setInitUserData(false);
    }

	// Use this for initialization
	void Start () 
    {	
	}
	
	void OnDestroy()
    {		
	}

}

using UnityEngine;
/// <summary>
/// 全部非monoBehaviour单例
/// </summary>
/// <typeparam name="T"></typeparam>
public class YZSingleton<T> where T : new()
{
    private static T _instance;
    private static object _lock = new object();
    /// <summary>
    /// Creates the instance lazily on first call; the lock means that threads calling at the same
    /// moment share one instance.
    /// </summary>
    public static T getInstance()
    {
        lock (_lock)
        {
            if (_instance == null)
            {
                _instance = new T() ;
            }
            return _instance;
        }
    }
}
// 全部monoBehaviour单例
/// <summary>
/// 泛型参数T约束为MonoBehaviour ,即将YZSingletonMonoBehaviour约束为一个MonoBehaviour的子类
/// </summary>
/// <typeparam name="T"></typeparam>
public class YZSingletonMonoBehaviour<T>
    where T : MonoBehaviour
{
    private static T _instance = null;
    private static object _lock = new object();

    /// <summary>
    /// Creates the instance on the first call, on a new GameObject, under the lock.
    /// </summary>
    public static T getInstance()
    {
        lock (_lock)
        {       //此加锁主要确保单例的原子性,但此加锁会使效率降低一些
            if (_instance == null)
            {
                _instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return _instance;
        }
    }

}

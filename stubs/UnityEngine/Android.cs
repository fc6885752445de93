// Stand-in for the Unity engine: AndroidJavaClass (hands static calls to the Sdk assembly) and UnityPlayer.UnitySendMessage.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class AndroidJavaClass : IDisposable
    {
        string strClassName;

        public AndroidJavaClass(string className)
        {
            strClassName = className;
        }

        // The public static method of that name and arity in type Sdk.<last part of the Java class name>.
        public void CallStatic(string methodName, params object[] args)
        {
            if (args == null) args = new object[0];
            string strType = "Sdk." + strClassName.Substring(strClassName.LastIndexOf('.') + 1);
            Type type = Assembly.Load("Sdk").GetType(strType, true);
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.Name != methodName || method.GetParameters().Length != args.Length) continue;
                try
                {
                    method.Invoke(null, args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return;
            }
            throw new MissingMethodException(strType, methodName);
        }

        public void Dispose()
        {
        }
    }

    public static class UnityPlayer
    {
        // Thread-safe: at the next frame, GameObject.Find(strObject).SendMessage(strMethod, strArg).
        public static void UnitySendMessage(string strObject, string strMethod, string strArg)
        {
            EngineLoop.post(delegate
            {
                GameObject go = GameObject.Find(strObject);
                if (go == null) Debug.LogError("SendMessage: object " + strObject + " not found!");
                else go.SendMessage(strMethod, strArg);
            });
        }
    }
}

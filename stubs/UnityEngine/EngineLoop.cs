// Stand-in for the Unity engine: the frame loop (life-cycle messages, coroutines, Invoke, destroys), Time and yields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float fSeconds;

        public WaitForSeconds(float seconds) { fSeconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mbOwner;
        internal IEnumerator routine;
        internal string strName;
        internal bool bDone;
        internal object objWait;
        internal int nStepFrame;
        internal double dResumeAt;
    }

    public static class EngineLoop
    {
        const double TIME_EPSILON = 1e-5;

        class InvokeEntry
        {
            public MonoBehaviour mbTarget;
            public string strMethod;
            public double dDue;
        }

        internal static List<GameObject> lstObjects = new List<GameObject>();
        internal static List<MonoBehaviour> lstBehaviours = new List<MonoBehaviour>();
        static List<Coroutine> lstCoroutines = new List<Coroutine>();
        static List<InvokeEntry> lstInvokes = new List<InvokeEntry>();
        static List<KeyValuePair<Object, double>> lstDestroys = new List<KeyValuePair<Object, double>>();
        static Queue<Action> queuePosted = new Queue<Action>();
        static Dictionary<Type, Dictionary<string, MethodInfo>> mapMethods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static int nFrame;
        static double dTime;

        // Thread-safe: the action runs on the main thread at the next frame.
        public static void post(Action action)
        {
            lock (queuePosted) queuePosted.Enqueue(action);
        }

        // One frame of fDelta seconds.
        public static void step(float fDelta)
        {
            nFrame++;
            dTime += fDelta;
            Time.time = (float)dTime;
            Time.deltaTime = fDelta;

            Action[] arrPosted;
            lock (queuePosted)
            {
                arrPosted = queuePosted.ToArray();
                queuePosted.Clear();
            }
            foreach (Action action in arrPosted)
            {
                try { action(); }
                catch (Exception e) { Debug.LogError(e); }
            }

            MonoBehaviour[] arrBehaviours = lstBehaviours.ToArray();
            foreach (MonoBehaviour mb in arrBehaviours)
            {
                if (!mb.bStarted && isRunning(mb))
                {
                    mb.bStarted = true;
                    sendTo(mb, "Start", null);
                }
            }
            // Only Start and Update are sent from the frame; unlike Unity, no FixedUpdate or
            // LateUpdate is ever called.
            foreach (MonoBehaviour mb in arrBehaviours)
            {
                if (mb.bStarted && isRunning(mb)) sendTo(mb, "Update", null);
            }

            foreach (InvokeEntry entry in lstInvokes.ToArray())
            {
                if (entry.dDue <= dTime + TIME_EPSILON && lstInvokes.Remove(entry) && !entry.mbTarget.bDestroyed
                    && !sendTo(entry.mbTarget, entry.strMethod, null))
                {
                    Debug.LogError("Trying to Invoke method: " + entry.mbTarget.GetType().Name + "." + entry.strMethod + " couldn't be called.");
                }
            }

            runCoroutines(false);
            // Nothing is rendered here, so a WaitForEndOfFrame resumes right after the other
            // coroutines of the same step, not after the cameras draw as in Unity.
            runCoroutines(true);

            while (true)
            {
                int nIdx = lstDestroys.FindIndex(pair => pair.Value <= dTime + TIME_EPSILON);
                if (nIdx < 0) break;
                Object obj = lstDestroys[nIdx].Key;
                lstDestroys.RemoveAt(nIdx);
                destroyNow(obj);
            }
        }

        // Frames in real time at 60 fps until quit() is true.
        public static void run(Func<bool> quit)
        {
            Stopwatch watch = Stopwatch.StartNew();
            double dLast = -1.0 / 60.0;
            while (!quit())
            {
                double dNow = watch.Elapsed.TotalSeconds;
                step((float)(dNow - dLast));
                dLast = dNow;
                int nSleep = (int)((dNow + 1.0 / 60.0 - watch.Elapsed.TotalSeconds) * 1000.0);
                if (nSleep > 0) Thread.Sleep(nSleep);
            }
        }

        static bool isRunning(MonoBehaviour mb)
        {
            return !mb.bDestroyed && mb.bAwoken && mb.bEnabled && mb.goOwner.activeInHierarchy;
        }

        // ---- messages ----

        // The first instance method of that name (any visibility), from the type up through its bases.
        internal static MethodInfo findMethod(Type type, string strMethod)
        {
            Dictionary<string, MethodInfo> mapType;
            if (!mapMethods.TryGetValue(type, out mapType))
            {
                mapType = new Dictionary<string, MethodInfo>();
                mapMethods[type] = mapType;
            }
            MethodInfo method;
            if (mapType.TryGetValue(strMethod, out method)) return method;
            for (Type t = type; t != null && method == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == strMethod && m.GetParameters().Length <= 1)
                    {
                        method = m;
                        break;
                    }
                }
            }
            mapType[strMethod] = method;
            return method;
        }

        // Calls the method if the target has it; an exception it throws is logged. False when there is no such method.
        internal static bool sendTo(object target, string strMethod, object value)
        {
            MethodInfo method = findMethod(target.GetType(), strMethod);
            if (method == null) return false;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            return true;
        }

        // ---- activation ----

        internal static void activateComponent(Component comp)
        {
            if (!comp.bAwoken)
            {
                comp.bAwoken = true;
                sendTo(comp, "Awake", null);
            }
            Behaviour b = comp as Behaviour;
            if (b != null && b.bEnabled && !b.bEnableCalled && !b.bDestroyed && b.goOwner.activeInHierarchy)
            {
                b.bEnableCalled = true;
                sendTo(b, "OnEnable", null);
            }
        }

        internal static void disableBehaviour(Behaviour b)
        {
            if (!b.bEnableCalled) return;
            b.bEnableCalled = false;
            sendTo(b, "OnDisable", null);
        }

        // The object's active-in-hierarchy state changed: wake/enable or disable its components and its children's.
        internal static void setHierarchyActive(GameObject go, bool bActive)
        {
            foreach (Component comp in go.lstComponents.ToArray())
            {
                if (comp.bDestroyed) continue;
                if (bActive)
                {
                    if (!go.activeInHierarchy) return;
                    activateComponent(comp);
                }
                else
                {
                    Behaviour b = comp as Behaviour;
                    if (b != null) disableBehaviour(b);
                    if (comp is MonoBehaviour) stopCoroutines((MonoBehaviour)comp, null, null);
                }
            }
            foreach (Transform tfChild in go.transform.lstChildren.ToArray())
            {
                if (tfChild.goOwner.bActiveSelf) setHierarchyActive(tfChild.goOwner, bActive);
            }
        }

        // ---- destroy ----

        internal static void scheduleDestroy(Object obj, float fDelay)
        {
            lstDestroys.Add(new KeyValuePair<Object, double>(obj, dTime + fDelay));
        }

        static void destroyNow(Object obj)
        {
            if (obj.bDestroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy) setHierarchyActive(go, false);
                destroyTree(go);
                Transform tfParent = go.transform.tfParent;
                if (tfParent != null) tfParent.lstChildren.Remove(go.transform);
            }
            else if (comp is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (comp != null)
            {
                if (comp is Behaviour) disableBehaviour((Behaviour)comp);
                destroyComponent(comp);
                comp.goOwner.lstComponents.Remove(comp);
            }
            else
            {
                obj.bDestroyed = true;
            }
        }

        static void destroyTree(GameObject go)
        {
            foreach (Component comp in go.lstComponents.ToArray()) destroyComponent(comp);
            foreach (Transform tfChild in go.transform.lstChildren.ToArray()) destroyTree(tfChild.goOwner);
            go.bDestroyed = true;
            lstObjects.Remove(go);
        }

        static void destroyComponent(Component comp)
        {
            if (comp.bDestroyed) return;
            if (comp.bAwoken) sendTo(comp, "OnDestroy", null);
            comp.bDestroyed = true;
            MonoBehaviour mb = comp as MonoBehaviour;
            if (mb != null)
            {
                stopCoroutines(mb, null, null);
                cancelInvoke(mb, null);
                lstBehaviours.Remove(mb);
            }
        }

        // ---- Invoke ----

        internal static void addInvoke(MonoBehaviour mb, string strMethod, float fDelay)
        {
            InvokeEntry entry = new InvokeEntry();
            entry.mbTarget = mb;
            entry.strMethod = strMethod;
            entry.dDue = dTime + fDelay;
            lstInvokes.Add(entry);
        }

        internal static void cancelInvoke(MonoBehaviour mb, string strMethod)
        {
            lstInvokes.RemoveAll(entry => ReferenceEquals(entry.mbTarget, mb) && (strMethod == null || entry.strMethod == strMethod));
        }

        // ---- coroutines ----

        // The first step runs at once; an inactive object gets an error and no coroutine.
        internal static Coroutine startCoroutine(MonoBehaviour mb, IEnumerator routine, string strName)
        {
            if (!mb.goOwner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            if (routine == null) return null;
            Coroutine co = new Coroutine();
            co.mbOwner = mb;
            co.routine = routine;
            co.strName = strName;
            lstCoroutines.Add(co);
            stepCoroutine(co);
            return co;
        }

        internal static void stopCoroutines(MonoBehaviour mb, string strName, IEnumerator routine)
        {
            foreach (Coroutine co in lstCoroutines.ToArray())
            {
                if (ReferenceEquals(co.mbOwner, mb) && (strName == null || co.strName == strName) && (routine == null || co.routine == routine))
                {
                    finishCoroutine(co);
                }
            }
        }

        static void finishCoroutine(Coroutine co)
        {
            co.bDone = true;
            lstCoroutines.Remove(co);
        }

        static void stepCoroutine(Coroutine co)
        {
            co.nStepFrame = nFrame;
            bool bMore;
            try
            {
                bMore = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                bMore = false;
            }
            if (!bMore || co.bDone)
            {
                finishCoroutine(co);
                return;
            }
            object objWait = co.routine.Current;
            if (objWait is WaitForSeconds) co.dResumeAt = dTime + ((WaitForSeconds)objWait).fSeconds;
            if (objWait is IEnumerator) objWait = co.mbOwner.StartCoroutine((IEnumerator)objWait);
            co.objWait = objWait;
        }

        static bool isReady(Coroutine co)
        {
            if (nFrame <= co.nStepFrame) return false;
            object objWait = co.objWait;
            if (objWait is WaitForSeconds) return dTime + TIME_EPSILON >= co.dResumeAt;
            if (objWait is WWW) return ((WWW)objWait).isDone;
            if (objWait is Coroutine) return ((Coroutine)objWait).bDone;
            return true;
        }

        static void runCoroutines(bool bEndOfFrame)
        {
            foreach (Coroutine co in lstCoroutines.ToArray())
            {
                if (co.bDone || (co.objWait is WaitForEndOfFrame) != bEndOfFrame) continue;
                if (!bEndOfFrame && !isReady(co)) continue;
                if (co.mbOwner.bDestroyed || !co.mbOwner.goOwner.activeInHierarchy)
                {
                    finishCoroutine(co);
                    continue;
                }
                stepCoroutine(co);
            }
        }
    }
}

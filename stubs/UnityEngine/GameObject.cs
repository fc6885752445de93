// Stand-in for the Unity engine: GameObject (components, activation, Find, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> lstComponents = new List<Component>();
        internal bool bActiveSelf = true;
        internal bool bPrefab;          // an asset (e.g. loaded from a bundle): never active, never runs
        Transform tfSelf;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            tfSelf = new Transform();
            tfSelf.goOwner = this;
            lstComponents.Add(tfSelf);
            EngineLoop.lstObjects.Add(this);
        }

        public Transform transform { get { return tfSelf; } }

        public bool activeSelf { get { return bActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (GameObject go = this; go != null; go = go.tfSelf.tfParent == null ? null : go.tfSelf.tfParent.goOwner)
                {
                    if (!go.bActiveSelf || go.bPrefab || go.bDestroyed) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (bActiveSelf == value) return;
            bool bBefore = activeInHierarchy;
            bActiveSelf = value;
            bool bAfter = activeInHierarchy;
            if (bBefore != bAfter) EngineLoop.setHierarchyActive(this, bAfter);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Required components come first; on an active object the new one wakes at once (Awake, OnEnable).
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null) AddComponent(t);
                }
            }
            Component comp = addComponentRaw(componentType);
            if (activeInHierarchy) EngineLoop.activateComponent(comp);
            return comp;
        }

        internal Component addComponentRaw(Type componentType)
        {
            Component comp = (Component)Activator.CreateInstance(componentType, true);
            comp.goOwner = this;
            lstComponents.Add(comp);
            MonoBehaviour mb = comp as MonoBehaviour;
            if (mb != null) EngineLoop.lstBehaviours.Add(mb);
            return comp;
        }

        public T GetComponent<T>() where T : Component
        {
            return GetComponent(typeof(T)) as T;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component comp in lstComponents)
            {
                if (type.IsInstanceOfType(comp)) return comp;
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component comp in lstComponents)
            {
                if (comp.GetType().Name == type) return comp;
            }
            return null;
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) where T : Component
        {
            result.Clear();
            collectInChildren(this, includeInactive, result);
        }

        static void collectInChildren<T>(GameObject go, bool bIncludeInactive, List<T> lstResult) where T : Component
        {
            if (!bIncludeInactive && !go.activeInHierarchy) return;
            foreach (Component comp in go.lstComponents)
            {
                if (comp is T) lstResult.Add((T)comp);
            }
            foreach (Transform tfChild in go.tfSelf.lstChildren)
            {
                collectInChildren(tfChild.goOwner, bIncludeInactive, lstResult);
            }
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        // Calls the method (any visibility) on every script of the object that has it; inactive objects get nothing.
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            foreach (Component comp in lstComponents.ToArray())
            {
                // When no script has the method, nothing happens here, unlike Unity, whose default
                // options log an error that the message had no receiver.
                if (comp is MonoBehaviour && !comp.bDestroyed) EngineLoop.sendTo(comp, methodName, value);
            }
        }

        // Active objects only, by name or by a path "a/b" ("/a/b": a is a root).
        public static GameObject Find(string name)
        {
            string strPath = name.TrimStart('/');
            int nSlash = strPath.IndexOf('/');
            string strFirst = nSlash < 0 ? strPath : strPath.Substring(0, nSlash);
            foreach (GameObject go in EngineLoop.lstObjects.ToArray())
            {
                if (go.name != strFirst || !go.activeInHierarchy) continue;
                if (name.StartsWith("/") && go.tfSelf.tfParent != null) continue;
                if (nSlash < 0) return go;
                Transform tf = go.tfSelf.FindChild(strPath.Substring(nSlash + 1));
                if (tf != null && tf.goOwner.activeInHierarchy) return tf.goOwner;
            }
            return null;
        }
    }
}

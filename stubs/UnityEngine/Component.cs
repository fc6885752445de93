// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour (coroutines, Invoke) and Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject goOwner;
        internal bool bAwoken;

        public GameObject gameObject { get { return goOwner; } }
        public Transform transform { get { return goOwner.transform; } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        public override string name
        {
            get { return goOwner == null ? base.name : goOwner.name; }
            set { if (goOwner == null) base.name = value; else goOwner.name = value; }
        }

        public T GetComponent<T>() where T : Component { return goOwner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return goOwner.GetComponent(type); }
        public Component GetComponent(string type) { return goOwner.GetComponent(type); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) where T : Component
        {
            goOwner.GetComponentsInChildren<T>(includeInactive, result);
        }

        public void SendMessage(string methodName) { goOwner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { goOwner.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool bEnabled = true;
        internal bool bEnableCalled;    // OnEnable ran and OnDisable has not yet

        public bool enabled
        {
            get { return bEnabled; }
            set
            {
                if (bEnabled == value) return;
                bEnabled = value;
                if (!bAwoken || bDestroyed || !goOwner.activeInHierarchy) return;
                if (value) EngineLoop.activateComponent(this);
                else EngineLoop.disableBehaviour(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool bStarted;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.startCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        // The method is found by name, any visibility.
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = EngineLoop.findMethod(GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!goOwner.activeInHierarchy)
            {
                return EngineLoop.startCoroutine(this, null, methodName);
            }
            object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
            return EngineLoop.startCoroutine(this, (IEnumerator)method.Invoke(this, args), methodName);
        }

        public void StopCoroutine(string methodName) { EngineLoop.stopCoroutines(this, methodName, null); }
        public void StopCoroutine(IEnumerator routine) { EngineLoop.stopCoroutines(this, null, routine); }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) EngineLoop.stopCoroutines(this, null, routine.routine);
        }

        public void StopAllCoroutines() { EngineLoop.stopCoroutines(this, null, null); }

        public void Invoke(string methodName, float time) { EngineLoop.addInvoke(this, methodName, time); }
        public void CancelInvoke() { EngineLoop.cancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { EngineLoop.cancelInvoke(this, methodName); }
    }

    public class Transform : Component
    {
        internal Transform tfParent;
        internal List<Transform> lstChildren = new List<Transform>();

        internal Transform()
        {
            localRotation = Quaternion.identity;
            localScale = Vector3.one;
        }

        /// <summary>
        /// Local values are only stored as given: this stub keeps no world position or rotation and
        /// never combines a transform with its parent's, as Unity's Transform does.
        /// </summary>
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; }

        // Moving under another parent may activate or deactivate the object.
        public Transform parent
        {
            get { return tfParent; }
            set
            {
                if (ReferenceEquals(tfParent, value)) return;
                bool bBefore = goOwner.activeInHierarchy;
                if (tfParent != null) tfParent.lstChildren.Remove(this);
                tfParent = value;
                if (value != null) value.lstChildren.Add(this);
                bool bAfter = goOwner.activeInHierarchy;
                if (bBefore != bAfter) EngineLoop.setHierarchyActive(goOwner, bAfter);
            }
        }

        public int childCount { get { return lstChildren.Count; } }

        public Transform GetChild(int index) { return lstChildren[index]; }

        // A path of child names "a/b", inactive children included.
        public Transform FindChild(string name)
        {
            Transform tf = this;
            foreach (string strPart in name.Split('/'))
            {
                Transform tfFound = null;
                foreach (Transform tfChild in tf.lstChildren)
                {
                    if (tfChild.goOwner.name == strPart)
                    {
                        tfFound = tfChild;
                        break;
                    }
                }
                if (tfFound == null) return null;
                tf = tfFound;
            }
            return tf;
        }

        public Transform Find(string name) { return FindChild(name); }

        public void DetachChildren()
        {
            foreach (Transform tfChild in lstChildren.ToArray()) tfChild.parent = null;
        }
    }
}

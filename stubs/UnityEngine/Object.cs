// Stand-in for the Unity engine: the base Object (equal to null once destroyed), Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public class Object
    {
        internal bool bDestroyed;
        string strName = string.Empty;

        public virtual string name
        {
            get { return strName; }
            set { strName = value; }
        }

        public override string ToString() { return bDestroyed ? "null" : name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        static bool isNull(Object obj) { return ReferenceEquals(obj, null) || obj.bDestroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool bNullX = isNull(x), bNullY = isNull(y);
            if (bNullX || bNullY) return bNullX && bNullY;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object obj) { return !isNull(obj); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        // The object leaves at the end of the frame (or t seconds later); OnDestroy runs then.
        public static void Destroy(Object obj, float t)
        {
            if (!isNull(obj)) EngineLoop.scheduleDestroy(obj, t);
        }

        /// <summary>
        /// This stub has an empty body, whereas Unity keeps the object alive when a new scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        // A deep copy following the serialization rules; the copy wakes after its fields are set.
        public static Object Instantiate(Object original)
        {
            if (isNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            Component compSrc = original as Component;
            GameObject goSrc = compSrc != null ? compSrc.gameObject : original as GameObject;
            if (goSrc == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> mapCopies = new Dictionary<Object, Object>();
            GameObject goCopy = cloneTree(goSrc, null, mapCopies);
            foreach (KeyValuePair<Object, Object> pair in mapCopies)
            {
                Component comp = pair.Key as Component;
                if (comp is Transform)
                {
                    Transform tfSrc = (Transform)comp, tfCopy = (Transform)pair.Value;
                    tfCopy.localPosition = tfSrc.localPosition;
                    tfCopy.localRotation = tfSrc.localRotation;
                    tfCopy.localScale = tfSrc.localScale;
                }
                else if (comp != null)
                {
                    if (comp is Behaviour) ((Behaviour)pair.Value).bEnabled = ((Behaviour)comp).bEnabled;
                    copyFields(comp, pair.Value, mapCopies, 0);
                }
            }
            goCopy.name = goSrc.name + "(Clone)";
            if (goSrc.activeSelf) goCopy.SetActive(true);
            return compSrc != null ? mapCopies[compSrc] : goCopy;
        }

        // The root copy starts inactive, so no component wakes before its fields are set.
        static GameObject cloneTree(GameObject goSrc, Transform tfParent, Dictionary<Object, Object> mapCopies)
        {
            GameObject goCopy = new GameObject(goSrc.name);
            goCopy.bActiveSelf = tfParent != null && goSrc.activeSelf;
            if (tfParent != null)
            {
                goCopy.transform.tfParent = tfParent;
                tfParent.lstChildren.Add(goCopy.transform);
            }
            mapCopies[goSrc] = goCopy;
            foreach (Component comp in goSrc.lstComponents)
            {
                mapCopies[comp] = comp is Transform ? goCopy.transform : goCopy.addComponentRaw(comp.GetType());
            }
            foreach (Transform tfChild in goSrc.transform.lstChildren)
            {
                cloneTree(tfChild.gameObject, goCopy.transform, mapCopies);
            }
            return goCopy;
        }

        static Dictionary<Type, List<FieldInfo>> mapSerializedFields = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> serializedFields(Type type)
        {
            List<FieldInfo> lstFields;
            if (mapSerializedFields.TryGetValue(type, out lstFields)) return lstFields;
            lstFields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly
                        && isSerializable(f.FieldType))
                    {
                        lstFields.Add(f);
                    }
                }
            }
            mapSerializedFields[type] = lstFields;
            return lstFields;
        }

        static bool isSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return t.Namespace == "UnityEngine";
            if (t.IsArray) return t.GetArrayRank() == 1 && isSerializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && isSerializable(t.GetGenericArguments()[0]);
            return t.IsClass && t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && t.Assembly != typeof(Uri).Assembly;
        }

        static void copyFields(object src, object dst, Dictionary<Object, Object> mapCopies, int nDepth)
        {
            foreach (FieldInfo f in serializedFields(src.GetType()))
            {
                f.SetValue(dst, cloneValue(f.GetValue(src), mapCopies, nDepth));
            }
        }

        static object cloneValue(object value, Dictionary<Object, Object> mapCopies, int nDepth)
        {
            if (value == null) return null;
            Object obj = value as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object copy;
                return mapCopies.TryGetValue(obj, out copy) ? copy : obj;
            }
            Type t = value.GetType();
            if (t.IsValueType || value is string) return value;
            if (t.IsArray)
            {
                Array arrSrc = (Array)value;
                Array arrCopy = Array.CreateInstance(t.GetElementType(), arrSrc.Length);
                for (int i = 0; i < arrSrc.Length; i++) arrCopy.SetValue(cloneValue(arrSrc.GetValue(i), mapCopies, nDepth), i);
                return arrCopy;
            }
            if (value is IList)
            {
                IList lstCopy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) lstCopy.Add(cloneValue(item, mapCopies, nDepth));
                return lstCopy;
            }
            if (nDepth >= 7) return null;
            object objCopy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
            copyFields(value, objCopy, mapCopies, nDepth + 1);
            return objCopy;
        }
    }
}

// Stand-in for the Unity engine (not Unity's code): Object, GameObject, Component, Behaviour and
// MonoBehaviour with the scene, lifecycle (Awake, OnEnable, Start, Update), deferred Destroy and
// Instantiate's clone that remaps references inside the cloned hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    /// <summary>
    /// This stub discards the min and max it is given, unlike Unity's RangeAttribute, which keeps
    /// them in its public min and max fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public class Object
    {
        static int sNextId;
        readonly int mId = ++sNextId;
        [NonSerialized] internal bool mDestroyed;
        [NonSerialized] string mName = "";

        public virtual string name { get { return mName; } set { mName = value; } }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return mId; }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (!IsNull(obj)) EngineLoop.QueueDestroy(obj); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T lClone = (T)Clone(original, null, false);
            Transform lTr = lClone is GameObject g ? g.transform : (lClone as Component).transform;
            lTr.position = position;
            lTr.rotation = rotation;
            return lClone;
        }
        public static Object Instantiate(Object original) { return Clone(original, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false); }

        static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
                return original.CloneAsset();
            GameObject lSource = original is GameObject go ? go : ((Component)original).gameObject;
            var lMap = new Dictionary<Object, Object>();
            GameObject lClone = CloneHierarchy(lSource, lMap);
            lClone.name = lSource.name + "(Clone)";
            foreach (var lPair in lMap)
                if (lPair.Key is Component lFrom) CopyFields(lFrom, (Component)lPair.Value, lMap);
            if (parent != null) lClone.transform.SetParent(parent, worldPositionStays);
            lClone.MakeLive();
            return lMap[original];
        }

        /// <summary>Assets (materials, textures) are copied field by field.</summary>
        internal virtual Object CloneAsset()
        {
            // The copy keeps the original's name unchanged, unlike Unity's Instantiate, which adds
            // "(Clone)" to the name of a cloned asset too.
            var lCopy = (Object)MemberwiseClone();
            lCopy.mDestroyed = false;
            return lCopy;
        }

        static GameObject CloneHierarchy(GameObject pSource, Dictionary<Object, Object> pMap)
        {
            var lGo = new GameObject(pSource.name, false, pSource.transform is RectTransform);
            lGo.mActiveSelf = pSource.mActiveSelf;
            lGo.layer = pSource.layer;
            lGo.tag = pSource.tag;
            lGo.isStatic = pSource.isStatic;
            pMap[pSource] = lGo;
            pMap[pSource.transform] = lGo.transform;
            foreach (var lComp in pSource.mComponents)
            {
                if (lComp is Transform) continue;
                var lNew = (Component)Activator.CreateInstance(lComp.GetType(), true);
                lNew.Attach(lGo);
                pMap[lComp] = lNew;
            }
            foreach (Transform lChild in pSource.transform.mChildren)
            {
                GameObject lChildClone = CloneHierarchy(lChild.gameObject, pMap);
                lChildClone.transform.SetParentRaw(lGo.transform);
            }
            return lGo;
        }

        static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] SerializedFields(Type pType)
        {
            if (sFields.TryGetValue(pType, out var lFields)) return lFields;
            var lList = new List<FieldInfo>();
            for (Type t = pType; t != null && t != typeof(Object); t = t.BaseType)
            {
                bool lEngine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) continue;
                    if (lEngine || f.IsPublic || f.IsDefined(typeof(SerializeField))) lList.Add(f);
                }
            }
            return sFields[pType] = lList.ToArray();
        }

        static void CopyFields(Component pFrom, Component pTo, Dictionary<Object, Object> pMap)
        {
            foreach (var f in SerializedFields(pFrom.GetType()))
            {
                object lValue = f.GetValue(pFrom);
                if (TryCopyValue(lValue, f.FieldType, pMap, pFrom.GetType().Assembly == typeof(Object).Assembly, out object lCopy))
                    f.SetValue(pTo, lCopy);
            }
            pTo.OnCloned(pFrom);
        }

        /// <summary>Values Unity serializes: plain values, assets and references (remapped into the
        /// clone), events, and lists or arrays of those.</summary>
        static bool TryCopyValue(object pValue, Type pType, Dictionary<Object, Object> pMap, bool pEngine, out object pCopy)
        {
            pCopy = pValue;
            if (pValue == null) return pType.IsValueType == false && (pEngine || typeof(Object).IsAssignableFrom(pType));
            if (pValue is Object lObj) { pCopy = pMap.TryGetValue(lObj, out var lMapped) ? lMapped : lObj; return true; }
            if (pValue is Events.UnityEventBase lEvent) { pCopy = lEvent.CloneRemapped(pMap); return true; }
            Type lType = pValue.GetType();
            if (lType.IsPrimitive || lType.IsEnum || pValue is string || lType.IsValueType) return true;
            if (pValue is Array lArray)
            {
                var lNew = Array.CreateInstance(lType.GetElementType(), lArray.Length);
                for (int i = 0; i < lArray.Length; i++)
                {
                    if (!TryCopyValue(lArray.GetValue(i), lType.GetElementType(), pMap, pEngine, out object lItem)) return false;
                    lNew.SetValue(lItem, i);
                }
                pCopy = lNew;
                return true;
            }
            if (lType.IsGenericType && lType.GetGenericTypeDefinition() == typeof(List<>))
            {
                var lList = (IList)Activator.CreateInstance(lType);
                foreach (var lItem in (IList)pValue)
                {
                    if (!TryCopyValue(lItem, lType.GetGenericArguments()[0], pMap, pEngine, out object lItemCopy)) return false;
                    lList.Add(lItemCopy);
                }
                pCopy = lList;
                return true;
            }
            // A field holding an instance of a plain script-side class is not copied in this stub,
            // so the clone keeps whatever its own field initializer set. A list or array that
            // contains such items is skipped whole. Unity instead deep-copies such fields when the
            // class is marked Serializable.
            return pEngine;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> mComponents = new List<Component>();
        [NonSerialized] internal bool mActiveSelf = true;
        /// <summary>False for the prefabs Resources loads: they are not in the scene and never run.</summary>
        [NonSerialized] internal bool mLive;
        public int layer;
        public string tag = "Untagged";
        public bool isStatic;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true, false) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string pName, bool pLive, bool pRect)
        {
            name = pName;
            var lTr = pRect ? new RectTransform() : new Transform();
            lTr.Attach(this);
            mLive = pLive;
            if (pLive) EngineLoop.Register(this);
        }

        public Transform transform { get { return (Transform)mComponents[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return mActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            if (!value) EngineLoop.OnHierarchyDeactivating(this);
            mActiveSelf = value;
            if (value) EngineLoop.OnHierarchyActivated(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || (typeof(Component).IsAssignableFrom(componentType) && NeedsRect(componentType)))
                ToRectTransform();
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform)) return transform;
            var lComp = (Component)Activator.CreateInstance(componentType, true);
            lComp.Attach(this);
            if (mLive) EngineLoop.OnComponentAdded(lComp);
            return lComp;
        }

        static bool NeedsRect(Type t)
        {
            return typeof(UI.Graphic).IsAssignableFrom(t) || typeof(Canvas).IsAssignableFrom(t);
        }

        /// <summary>Adding a UI component swaps the plain Transform for a RectTransform, as Unity does.</summary>
        internal void ToRectTransform()
        {
            if (transform is RectTransform) return;
            var lOld = transform;
            var lNew = new RectTransform();
            lNew.mGameObject = this;
            mComponents[0] = lNew;
            lNew.mParent = lOld.mParent;
            if (lOld.mParent != null) lOld.mParent.mChildren[lOld.mParent.mChildren.IndexOf(lOld)] = lNew;
            lNew.mChildren.AddRange(lOld.mChildren);
            foreach (var c in lNew.mChildren) c.mParent = lNew;
            lNew.mLocalRotation = lOld.mLocalRotation;
            lNew.mLocalScale = lOld.mLocalScale;
            lNew.localPosition = lOld.mLocalPosition;
        }

        public T GetComponent<T>() { return mComponents.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return mComponents.FirstOrDefault(c => type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return mComponents.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var lResult = new List<T>();
            // The object itself is always searched; below it, only active children (as Unity documents).
            Collect(this, lResult, includeInactive);
            return lResult.ToArray();
        }
        static void Collect<T>(GameObject pGo, List<T> pResult, bool pInactive)
        {
            pResult.AddRange(pGo.mComponents.OfType<T>());
            foreach (var lChild in pGo.transform.mChildren)
                if (pInactive || lChild.gameObject.mActiveSelf) Collect(lChild.gameObject, pResult, pInactive);
        }
        public T GetComponentInParent<T>()
        {
            // This stub also returns components found on inactive objects. Unity's
            // GetComponentInParent skips inactive objects by default.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>Finds an active object of the scene by name, or by a path of names.</summary>
        public static GameObject Find(string name)
        {
            foreach (var lGo in EngineLoop.LiveObjects())
            {
                if (!lGo.activeInHierarchy) continue;
                if (name.Contains('/'))
                {
                    if (lGo.transform.parent == null)
                    {
                        Transform lFound = lGo.transform.Find(name.TrimStart('/').Substring(name.TrimStart('/').IndexOf('/') + 1));
                        if (name.TrimStart('/').StartsWith(lGo.name + "/") && lFound != null && lFound.gameObject.activeInHierarchy) return lFound.gameObject;
                    }
                }
                else if (lGo.name == name) return lGo;
            }
            return null;
        }

        internal void MakeLive()
        {
            foreach (var lGo in Descendants(this))
            {
                lGo.mLive = true;
                EngineLoop.Register(lGo);
            }
            EngineLoop.OnHierarchyActivated(this);
        }

        internal static IEnumerable<GameObject> Descendants(GameObject pRoot)
        {
            yield return pRoot;
            foreach (var lChild in pRoot.transform.mChildren.ToArray())
                foreach (var lGo in Descendants(lChild.gameObject)) yield return lGo;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject mGameObject;

        internal void Attach(GameObject pGo)
        {
            mGameObject = pGo;
            pGo.mComponents.Add(this);
        }
        /// <summary>Called on a clone after its serialized fields were copied.</summary>
        internal virtual void OnCloned(Component pSource) { }

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.transform; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        [NonSerialized] bool mEnabled = true;
        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                if (this is MonoBehaviour m && gameObject.mLive && gameObject.activeInHierarchy) EngineLoop.OnEnabledChanged(m, value);
            }
        }
        public bool isActiveAndEnabled { get { return mEnabled && gameObject.activeInHierarchy; } }
        internal override void OnCloned(Component pSource) { mEnabled = ((Behaviour)pSource).mEnabled; }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool mAwoken, mStarted;

        /// <summary>Runs the routine to its first yield at once; it stops with its object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.mStopped = true; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal bool mDone, mStopped;
        internal int mResumeFrame;
        internal Coroutine mWaitingOn;
    }
}

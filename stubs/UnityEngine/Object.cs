// Stand-in for the game engine's (Unity's) object model: Object, GameObject, Component,
// MonoBehaviour, Transform, RectTransform. One scene, kept by Engine; a destroyed object compares
// equal to null.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }

        /// <summary>
        /// Does nothing here because there is only one scene. In Unity this keeps the object alive
        /// when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.Scene)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (type.IsInstanceOfType(c) && !c.destroyed)
                        {
                            return c;
                        }
                    }
                }
            }
            return null;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        Transform _transform;
        bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            Attach(_transform);
            Engine.Scene.Add(this);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed; }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public static GameObject Find(string name)
        {
            return Engine.Scene.Find(go => go.name == name && go.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            if (component is Transform)
            {
                components.Remove(_transform);
                _transform = component as Transform;
            }
            Attach(component);
            if (component is MonoBehaviour)
            {
                Engine.Add(component as MonoBehaviour);
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    return (T)c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() where T : Component
        {
            return components.FindAll(c => c is T && !c.destroyed).ConvertAll(c => (T)c).ToArray();
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            component.name = name;
            components.Add(component);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// position and localPosition are separate fields here and are never kept in step. In Unity
        /// they are linked through the parent.
        /// </summary>
        public Vector3 position;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        /// <summary>
        /// Only scales and offsets by this transform's own position. Unlike Unity, it ignores
        /// rotation and parent transforms.
        /// </summary>
        public Vector3 TransformPoint(float x, float y, float z)
        {
            return new Vector3(position.x + localScale.x * x, position.y + localScale.y * y, position.z + localScale.z * z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.Repeat(this, methodName, time, repeatRate);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int waitFrame;
        internal float waitUntil;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }
}

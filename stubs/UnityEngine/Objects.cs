// Stand-in for the Unity engine (not on these machines): the object model (Object, GameObject, Component,
// Behaviour, MonoBehaviour, Camera) and Debug logging. GameObjects made with new GameObject(name) form the
// scene that GameObject.Find searches; AddComponent creates the component and ties it to its object;
// SendMessage calls the named method on each component through reflection, which is how the host delivers
// Unity's messages (Awake, Start, Update, OnApplicationPause, OnApplicationQuit) to the game's scripts.
// Camera keeps what it is given and draws nothing.
//
// Stand-in extras (not Unity API, for the host program and tests):
//   GameObject.StandInClearScene()  forgets every scene object, so a new run starts from an empty scene.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        // Nothing is destroyed here, so only a null reference compares equal to null.
        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            var otherObject = other as Object;
            if (ReferenceEquals(otherObject, null) && other != null)
            {
                return false;
            }
            return this == otherObject;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return (name ?? "") + " (" + GetType().FullName + ")";
        }
    }

    public sealed class GameObject : Object
    {
        static readonly List<GameObject> scene = new List<GameObject>();
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            lock (scene)
            {
                scene.Add(this);
            }
        }

        /// <summary>The first scene object with that name, or null.</summary>
        public static GameObject Find(string name)
        {
            lock (scene)
            {
                foreach (var go in scene)
                {
                    if (go.name == name)
                    {
                        return go;
                    }
                }
            }
            return null;
        }

        /// <summary>Stand-in extra: empties the scene list.</summary>
        public static void StandInClearScene()
        {
            lock (scene)
            {
                scene.Clear();
            }
        }

        /// <summary>The Camera component of this object, or null (Unity's legacy shortcut).</summary>
        public Camera camera { get { return GetComponent<Camera>(); } }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: " + (componentType == null ? "null" : componentType.FullName) + " is not a component type");
                return null;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            SendMessageCore(methodName, null, false);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessageCore(methodName, value, true);
        }

        /// <summary>
        /// Calls methodName (public or not, declared on the component's class or a base class) on every
        /// component that has it. A method with one parameter gets value; a method with none is called without
        /// it. When no component has the method, an error line is written, as Unity does. An exception thrown by
        /// the method is passed on to the caller unchanged (Unity would log it and go on; a host wants to know).
        /// </summary>
        void SendMessageCore(string methodName, object value, bool hasValue)
        {
            bool received = false;
            foreach (var component in components.ToArray())
            {
                if (component == null)
                {
                    continue;
                }
                MethodInfo method = FindMessageMethod(component.GetType(), methodName, value, hasValue);
                if (method == null)
                {
                    continue;
                }
                received = true;
                object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
                try
                {
                    method.Invoke(component, args);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        static MethodInfo FindMessageMethod(Type type, string methodName, object value, bool hasValue)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                MethodInfo noArgs = null;
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name != methodName || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    var parameters = m.GetParameters();
                    if (parameters.Length == 1 && hasValue)
                    {
                        var pType = parameters[0].ParameterType;
                        if (value == null ? !pType.IsValueType || Nullable.GetUnderlyingType(pType) != null : pType.IsInstanceOfType(value))
                        {
                            return m;
                        }
                    }
                    else if (parameters.Length == 0)
                    {
                        noArgs = m;
                    }
                }
                if (noArgs != null)
                {
                    return noArgs;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
            internal set { owner = value; name = value != null ? value.name : null; }
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }
    }

    /// <summary>
    /// Base of the game's engine scripts. Unity's messages (Awake, Start, Update…) are not called by this class;
    /// the host delivers them with GameObject.SendMessage.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>Keeps its settings; Render draws nothing (the renderer is not rebuilt here).</summary>
    public sealed class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        public Rect pixelRect { get; set; }

        public void Render()
        {
        }
    }

    /// <summary>Writes every message to standard output, warnings and errors with a prefix.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Write(null, message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        static void Write(string prefix, object message)
        {
            string text = message != null ? message.ToString() : "Null";
            Console.Out.WriteLine(prefix == null ? text : prefix + text);
        }
    }
}

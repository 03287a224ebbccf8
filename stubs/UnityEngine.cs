// A stand-in for the Unity engine, not the engine: what the scripts and the example call, in one .NET process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => (bool)a || (bool)b ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = new GameObject(original.name);
            clone.transform.SetPositionAndRotation(position, rotation);
            foreach (var c in original.components.Skip(1))
                Engine.Copy(c, clone.Attach(c.GetType()));
            clone.components.ForEach(Engine.Wake);
            return clone;
        }

        /// <summary>
        /// Destruction is immediate here: the object leaves the scene and OnDestroy runs at once,
        /// while Unity destroys at the end of the frame; a destroyed component is also not removed
        /// from its GameObject.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is not GameObject go) return;
            Engine.Objects.Remove(go);
            foreach (var c in go.components)
            {
                c.destroyed = true;
                Engine.Call(c, "OnDestroy");
            }
        }

        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public Transform transform { get; }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = (Transform)Attach(typeof(Transform));
            if (inScene) Engine.Objects.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            foreach (var required in type.GetCustomAttributes<RequireComponent>(true))
                if (!components.Any(required.type.IsInstanceOfType)) AddComponent(required.type);
            var c = Attach(type);
            Engine.Wake(c);
            return c;
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToList()) Engine.Call(c, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            transform.Tree().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled calls no OnEnable or OnDisable, and Frame still starts and updates
        /// disabled behaviours, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        Vector3 worldPosition;
        Transform parentTransform;
        readonly List<Transform> children = new();

        /// <summary>
        /// Rotation is a plain value here: it neither follows the parent nor turns children, unlike
        /// Unity.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 forward => rotation * Vector3.forward;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                (parentTransform = value)?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => worldPosition;
            set
            {
                children.ForEach(c => c.position += value - worldPosition);
                worldPosition = value;
            }
        }

        /// <summary>
        /// Offsets by the parent's position only, ignoring its rotation and scale, and has no
        /// getter, unlike Unity.
        /// </summary>
        public Vector3 localPosition
        {
            set => position = parent == null ? value : parent.position + value;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) =>
            (this.position, this.rotation) = (position, rotation);

        internal IEnumerable<Transform> Tree() => children.SelectMany(c => c.Tree()).Prepend(this);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 forward => new(0, 0, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        /// <summary>
        /// Equals uses the same 1e-5 tolerance as ==, whereas Unity's Equals compares components
        /// exactly.
        /// </summary>
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => 0;
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");

        public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        /// <summary>
        /// There is no maxSpeed and no overshoot guard, and a smoothTime of zero divides by zero,
        /// while Unity clamps it to a small minimum.
        /// </summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            float omega = 2f / smoothTime, x = omega * Time.deltaTime;
            float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            var change = current - target;
            var step = (currentVelocity + omega * change) * Time.deltaTime;
            currentVelocity = (currentVelocity - omega * step) * decay;
            return target + (change + step) * decay;
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

        public static Quaternion identity => new(0, 0, 0, 1);
        public static Quaternion LookRotation(Vector3 forward)
        {
            float yaw = MathF.Atan2(forward.x, forward.z) / 2;
            float pitch = -MathF.Atan2(forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z)) / 2;
            var (sy, cy, sp, cp) = (MathF.Sin(yaw), MathF.Cos(yaw), MathF.Sin(pitch), MathF.Cos(pitch));
            return new(cy * sp, sy * cp, -sy * sp, cy * cp);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var axis = new Vector3(q.x, q.y, q.z);
            var t = 2f * Vector3.Cross(axis, v);
            return v + q.w * t + Vector3.Cross(axis, t);
        }
    }

    /// <summary>
    /// Nothing integrates these velocities; they change only when code sets them, unlike Unity's
    /// physics.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }
    }

    /// <summary>
    /// No collision detection: OnCollisionEnter comes only from a SendMessage such as Arena.Hit.
    /// </summary>
    public class Collider : Behaviour { }

    public class CharacterController : Collider { }

    public class Collision
    {
        public Collision(Collider collider) => this.collider = collider;
        public Collider collider { get; }
    }

    public class Material : Object
    {
        public Material(string name) => this.name = name;
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Takes the first camera in the scene list with no MainCamera tag check, unlike Unity.
        /// </summary>
        public static Camera main => Engine.Objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Log("Error: " + message);
    }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) => this.type = type;
    }

    // The host's part: the scene (a prefab stays out of it), frames, and serialized fields.
    public static class Engine
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        public static readonly List<GameObject> Objects = new();

        public static GameObject Prefab(string name) => new(name, false);

        public static void Clear() => Objects.ToList().ForEach(Object.Destroy);

        public static void Frame(float deltaTime = 1 / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var live = Objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var b in live.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var step in new[] { "Update", "LateUpdate" })
                foreach (var b in live.Where(b => b)) Call(b, step);
        }

        public static void Set(Object target, string field, object value) => Field(target.GetType(), field).SetValue(target, value);

        public static T Get<T>(Object target, string field) => (T)Field(target.GetType(), field).GetValue(target);

        static FieldInfo Field(Type type, string name) =>
            type.GetField(name, All) ?? Field(type.BaseType, name);

        internal static void Copy(Component from, Component to)
        {
            for (var t = from.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField))) f.SetValue(to, f.GetValue(from));
        }

        internal static void Wake(Component c)
        {
            Call(c, "Awake");
            Call(c, "OnEnable");
        }

        internal static void Call(Component c, string method, params object[] args) =>
            c.GetType().GetMethod(method, All)?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T>
    {
        Action<T> calls;

        public void AddListener(Action<T> call) => calls += call;
        public void RemoveListener(Action<T> call) => calls -= call;
        public void Invoke(T arg) => calls?.Invoke(arg);
    }
}

// A stand-in for the Unity engine: only what src/, the example and the tests call, with no physics or rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object exists) => exists != null && !exists.destroyed;

        // The object goes at the end of the frame.
        public static void Destroy(GameObject obj) => obj.doomed = true;

        // Places a copy of the object, with its components and their field values, in the scene.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = (GameObject)original.MemberwiseClone();
            copy.transform = new Transform { position = position, rotation = rotation };
            copy.components = original.components.Select(component => (Component)component.MemberwiseClone()).ToList();
            copy.components.ForEach(component => component.gameObject = copy);
            Engine.scene.Add(copy);
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component { }

    public class Collider : Component { }

    public class Collision
    {
        public GameObject gameObject;
    }

    public enum SendMessageOptions { DontRequireReceiver }

    // Made with new, a GameObject is a prefab: it stays out of the frames.
    public class GameObject : Object
    {
        public Transform transform = new Transform();
        internal List<Component> components = new List<Component>();
        internal bool doomed;

        public GameObject(string name) => this.name = name;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Calls the named method, private ones too, on each component, passing the value where it takes one.
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in components.ToArray())
                Engine.Call(component, methodName, value);
        }

        // As SendMessage, to this object and those below it in the scene.
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (GameObject obj in Engine.scene.Where(obj => obj.transform.IsChildOf(transform)).ToArray())
                obj.SendMessage(methodName, value);
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent;

        internal bool IsChildOf(Transform other) => this == other || parent != null && parent.IsChildOf(other);

        // Turns forward (+z) toward the point.
        public void LookAt(Vector3 worldPosition)
        {
            System.Numerics.Vector3 d = worldPosition.numerics - position.numerics;
            rotation.value = System.Numerics.Quaternion.CreateFromYawPitchRoll(MathF.Atan2(d.X, d.Z), -MathF.Atan2(d.Y, MathF.Sqrt(d.X * d.X + d.Z * d.Z)), 0);
        }

        // Moves in local space.
        public void Translate(Vector3 translation)
        {
            System.Numerics.Vector3 moved = System.Numerics.Vector3.Transform(translation.numerics, rotation.value);
            position += new Vector3(moved.X, moved.Y, moved.Z);
        }

        // Turns in local space by euler angles in degrees, applied z, then x, then y.
        public void Rotate(Vector3 eulers)
        {
            float toRadians = MathF.PI / 180;
            rotation.value *= System.Numerics.Quaternion.CreateFromYawPitchRoll(eulers.y * toRadians, eulers.x * toRadians, eulers.z * toRadians);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        internal System.Numerics.Vector3 numerics => new System.Numerics.Vector3(x, y, z);

        public static Vector3 forward => new Vector3(0, 0, 1);

        public static float Distance(Vector3 a, Vector3 b) => System.Numerics.Vector3.Distance(a.numerics, b.numerics);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        internal System.Numerics.Quaternion value;
        public static Quaternion identity => new Quaternion { value = System.Numerics.Quaternion.Identity };
    }

    public static class Time
    {
        public static float time, deltaTime, timeScale = 1;
    }

    public static class Random
    {
        public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
    }

    // The engine's own part, which Unity has no call for: whoever plays the engine runs the frames and quits.
    public static class Engine
    {
        public static readonly List<GameObject> scene = new List<GameObject>();

        // Time advances by dt, scaled; new components get Start, all get Update, then what Destroy marked goes.
        public static void Frame(float dt)
        {
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            GameObject[] live = scene.ToArray();
            foreach (Component component in live.SelectMany(obj => obj.components).Where(component => !component.started).ToArray())
            {
                component.started = true;
                Call(component, "Start", null);
            }
            foreach (GameObject obj in live)
                obj.SendMessage("Update", null);
            Sweep();
        }

        // OnApplicationQuit to every component, then every object is destroyed.
        public static void Quit()
        {
            scene.ForEach(obj => obj.SendMessage("OnApplicationQuit", null));
            scene.ForEach(Object.Destroy);
            Sweep();
        }

        // Removes what Destroy marked, with OnDestroy, which may itself instantiate.
        static void Sweep()
        {
            foreach (GameObject obj in scene.FindAll(obj => obj.doomed))
            {
                scene.Remove(obj);
                obj.destroyed = true;
                obj.SendMessage("OnDestroy", null);
            }
        }

        internal static void Call(Component component, string methodName, object value)
        {
            MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
        }
    }
}

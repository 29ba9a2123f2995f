// Stand-in for the Unity engine (UnityEngine.dll), which no registry serves: only the members
// that the plug-in and its host call. It renders and animates nothing.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name { get; set; } = "";
    }

    public class MonoBehaviour : Object {
    }

    public class GameObject : Object {
        // As the engine does, creates the component and calls its Awake.
        public T AddComponent<T>() where T : MonoBehaviour, new() {
            T component = new T();
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }
    }

    public class Animator {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) {
            bools[name] = value;
        }

        public bool GetBool(string name) {
            return bools.TryGetValue(name, out bool value) && value;
        }
    }
}

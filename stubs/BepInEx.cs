// Stand-in for BepInEx, the mod loader that hosts the plug-in, which no registry serves: only the
// members that the plug-in calls.
using System;
using UnityEngine;

namespace BepInEx {
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute {
        public BepInPlugin(string GUID, string Name, string Version) {
        }
    }

    public class ManualLogSource {
        public void LogInfo(object data) {
            Console.WriteLine(data);
        }
    }

    public class BaseUnityPlugin : MonoBehaviour {
        protected ManualLogSource Logger { get; } = new ManualLogSource();
    }
}

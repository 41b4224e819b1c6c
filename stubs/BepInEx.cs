// Stand-in for BepInEx, the mod loader: the plugin attributes, the plugin base class with its logger, and
// config entries.
using System;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The guid and version are dropped here, while BepInEx keeps all three in the plugin's
        /// metadata.
        /// </summary>
        public BepInPlugin(string guid, string name, string version) => Name = name;

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        public BepInProcess(string processName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }

        public BepInDependency(string dependencyGuid, DependencyFlags flags)
        {
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin() => Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);

        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _sourceName;

        public ManualLogSource(string sourceName) => _sourceName = sourceName;

        /// <summary>
        /// Writes straight to the console, while BepInEx hands the message to its log listeners.
        /// </summary>
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{_sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }
}

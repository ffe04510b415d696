// Stand-in for the BepInEx mod loader: only what the plugin and SmarterHoe's stand-in call.
using System;
using System.Reflection;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The GUID and version are dropped here; BepInEx's own attribute keeps them as properties.
        /// </summary>
        public BepInPlugin(string guid, string name, string version) => Name = name;
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
        public BepInDependency(string guid, DependencyFlags flags = DependencyFlags.HardDependency) { }
    }

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected BaseUnityPlugin() => Logger = new Logging.ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        protected Logging.ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    // Prints each line to the console under the plugin's name.
    public class ManualLogSource
    {
        private readonly string name;
        public ManualLogSource(string name) => this.name = name;
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{name}] {data}");
        public void LogError(object data) => Console.WriteLine($"[Error  :{name}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        /// <summary>
        /// A plain property here; BepInEx's entry also raises SettingChanged when Value is set.
        /// </summary>
        public T Value { get; set; }
    }
}

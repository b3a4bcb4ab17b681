// Stand-in for BepInEx, the loader that creates the plug-in: BepInPlugin's metadata, the base
// plug-in class with its Info and Logger, and a log source that prints each line with its level.
using System;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public Version Version { get; }
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = new Version(Version);
        }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        public PluginInfo Info { get; }
        protected Logging.ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            var metadata = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Info = new PluginInfo { Metadata = metadata };
            Logger = new Logging.ManualLogSource(metadata?.Name ?? GetType().Name);
        }
    }
}

namespace BepInEx.Logging
{
    /// <summary>
    /// No Fatal or Message levels and no flag values here, unlike BepInEx, whose LogLevel is a
    /// flags enum.
    /// </summary>
    public enum LogLevel { Error, Warning, Info, Debug }

    public class ManualLogSource
    {
        public string SourceName { get; }
        public ManualLogSource(string sourceName) => SourceName = sourceName;

        /// <summary>
        /// Prints straight to the console, while BepInEx instead raises a log event that its
        /// registered listeners write out.
        /// </summary>
        public void Log(LogLevel level, object data) => Console.WriteLine($"[{level,-7}:{SourceName}] {data}");
        public void LogError(object data) => Log(LogLevel.Error, data);
        public void LogWarning(object data) => Log(LogLevel.Warning, data);
        public void LogInfo(object data) => Log(LogLevel.Info, data);
        public void LogDebug(object data) => Log(LogLevel.Debug, data);
    }
}

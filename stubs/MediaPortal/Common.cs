// Stand-in for MediaPortal 2's MediaPortal.Common, not the host itself: only the members that
// PictureOfTheDay and its start use, with small services that do their work in plain folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace MediaPortal.Common
{
    public static class ServiceRegistration
    {
        private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

        public static T Get<T>()
        {
            return (T) Services[typeof (T)];
        }

        public static void Set<T>(T service)
        {
            Services[typeof (T)] = service;
        }
    }
}

namespace MediaPortal.Common.Settings
{
    public enum SettingScope
    {
        User
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SettingAttribute : Attribute
    {
        public SettingAttribute(SettingScope scope, object defaultValue)
        {
        }
    }

    public interface ISettingsManager
    {
        T Load<T>() where T : class, new();
        void Save(object settings);
    }

    /// <summary>
    /// Stores each settings object as an XML file named after its type in the given folder; a
    /// type with nothing stored loads as a new object.
    /// </summary>
    public class SettingsManager : ISettingsManager
    {
        private readonly string _folder;

        public SettingsManager(string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
        }

        public T Load<T>() where T : class, new()
        {
            var file = FileOf(typeof (T));
            if (!File.Exists(file))
                return new T();
            using (var stream = File.OpenRead(file))
                return (T) new XmlSerializer(typeof (T)).Deserialize(stream);
        }

        public void Save(object settings)
        {
            using (var stream = File.Create(FileOf(settings.GetType())))
                new XmlSerializer(settings.GetType()).Serialize(stream, settings);
        }

        private string FileOf(Type type)
        {
            return Path.Combine(_folder, type.FullName + ".xml");
        }
    }
}

namespace MediaPortal.Common.PathManager
{
    public interface IPathManager
    {
        string GetPath(string label);
    }

    /// <summary>
    /// Resolves the label "&lt;DATA&gt;" to the data folder it is given.
    /// </summary>
    public class PathManager : IPathManager
    {
        private readonly string _dataFolder;

        public PathManager(string dataFolder)
        {
            _dataFolder = dataFolder;
        }

        public string GetPath(string label)
        {
            return label.Replace("<DATA>", _dataFolder);
        }
    }
}

namespace MediaPortal.Common.PluginManager
{
    public class PluginRuntime
    {
    }

    public interface IPluginStateTracker
    {
        void Activated(PluginRuntime pluginRuntime);
        void Shutdown();
    }
}

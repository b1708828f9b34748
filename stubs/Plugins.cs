// Stand-in for the host program's plug-in API (the host can't be had here): the plug-in base class,
// its input definitions and attributes, and the host's part of keeping a plug-in's attributes and
// making its data object from them. Attributes are kept in a plain text file per plug-in in the
// working folder: "<plug-in name>.attributes" (a named preset: "<plug-in name>.<preset>.attributes"),
// one "name=value" line each, numbers in the invariant culture.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Tekla.Structures.Plugins
{
    public abstract class PluginBase
    {
        public enum InputObjectDependency
        {
            GEOMETRY_DEPENDENT,
        }

        public class InputDefinition
        {
            private readonly object input;
            public InputDefinition(Identifier id) { input = id; }
            public InputDefinition(ArrayList points) { input = points; }
            public object GetInput() { return input; }
        }

        public abstract List<InputDefinition> DefineInput();
        public abstract bool Run(List<InputDefinition> Input);

        // The host leaves int.MinValue in unset int and double fields and "" in unset strings.
        protected static bool IsDefaultValue(int value) { return value == int.MinValue; }
        protected static bool IsDefaultValue(double value) { return value == int.MinValue; }
        protected static bool IsDefaultValue(string value) { return value == string.Empty; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginUserInterfaceAttribute : Attribute
    {
        public PluginUserInterfaceAttribute(string description) { Description = description; }
        public string Description { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class InputObjectDependencyAttribute : Attribute
    {
        public InputObjectDependencyAttribute(PluginBase.InputObjectDependency dependency) { Dependency = dependency; }
        public PluginBase.InputObjectDependency Dependency { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class StructuresFieldAttribute : Attribute
    {
        public StructuresFieldAttribute(string attributeName) { AttributeName = attributeName; }
        public string AttributeName { get; }
    }

    /// <summary>The host's store of plug-in attributes, and its making of a plug-in's data object.</summary>
    public static class AttributeStore
    {
        public static string FileName(string pluginName, string preset = null)
        {
            return preset == null ? pluginName + ".attributes" : pluginName + "." + preset + ".attributes";
        }

        public static Dictionary<string, string> Read(string pluginName, string preset = null)
        {
            var values = new Dictionary<string, string>();
            string file = FileName(pluginName, preset);
            if (!File.Exists(file))
                return values;
            foreach (string line in File.ReadAllLines(file))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                    values[line.Substring(0, split)] = line.Substring(split + 1);
            }
            return values;
        }

        public static void Write(string pluginName, IDictionary<string, string> values, string preset = null)
        {
            File.WriteAllLines(FileName(pluginName, preset), values.Select(v => v.Key + "=" + v.Value));
        }

        /// <summary>The name of the plug-in whose dialog is the given form type.</summary>
        public static string PluginNameOf(Type formType)
        {
            foreach (Type type in formType.Assembly.GetTypes())
            {
                var ui = type.GetCustomAttribute<PluginUserInterfaceAttribute>();
                var plugin = type.GetCustomAttribute<PluginAttribute>();
                if (ui != null && plugin != null && ui.Description == formType.FullName)
                    return plugin.Name;
            }
            return formType.Name;
        }

        /// <summary>Makes a plug-in's data object as the host does: each field named by StructuresField
        /// takes its stored attribute value, and the others hold the host's unset values.</summary>
        public static object CreateData(Type dataType, string pluginName)
        {
            var stored = Read(pluginName);
            object data = Activator.CreateInstance(dataType);
            foreach (FieldInfo field in dataType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var attribute = field.GetCustomAttribute<StructuresFieldAttribute>();
                if (attribute == null)
                    continue;
                stored.TryGetValue(attribute.AttributeName, out string text);
                if (field.FieldType == typeof(string))
                    field.SetValue(data, text ?? string.Empty);
                else if (field.FieldType == typeof(int))
                    field.SetValue(data, int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : int.MinValue);
                else if (field.FieldType == typeof(double))
                    field.SetValue(data, double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : int.MinValue);
            }
            return data;
        }
    }
}

// Stand-in for the host program's dialog API (the host can't be had here): the base forms of a
// plug-in dialog. Each value control is bound to a plug-in attribute (name, value type, control
// property) and may have a filter check box. The controls themselves hold the dialog's values;
// Apply/Modify/Get move them to and from the attribute store of the plug-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using Tekla.Structures.Plugins;

// Imported by the dialog but none of its types is used; a namespace needs a type to exist.
namespace Tekla.Structures.Datatype
{
    internal static class NamespaceMarker { }
}

namespace Tekla.Structures.Filtering.Categories
{
    internal static class NamespaceMarker { }
}

namespace Tekla.Structures.Dialog
{
    public class FormBase : Form
    {
        private sealed class Binding
        {
            public Control Control;
            public string Name;
            public Type Type;
            public PropertyInfo Property;
            public CheckBox Filter;
        }

        private readonly List<Binding> bindings = new List<Binding>();

        /// <summary>Ties a control's property ("Text", "SelectedIndex" or "Checked") to an attribute
        /// of type int, double or string.</summary>
        protected void BindAttribute(Control control, string attributeName, Type attributeType, string propertyName)
        {
            PropertyInfo property = control.GetType().GetProperty(propertyName);
            if (property == null)
                throw new ArgumentException(control.GetType().Name + " has no property " + propertyName);
            bindings.RemoveAll(b => b.Control == control);
            bindings.Add(new Binding { Control = control, Name = attributeName, Type = attributeType, Property = property });
        }

        /// <summary>Makes the check box the filter check box of the attribute (used by Modify).</summary>
        protected void BindFilter(CheckBox check, string attributeName)
        {
            foreach (Binding b in bindings)
                if (b.Name == attributeName)
                    b.Filter = check;
        }

        internal string PluginName
        {
            get { return AttributeStore.PluginNameOf(GetType()); }
        }

        /// <summary>Stores all bound values as the attributes of the plug-in's next run.</summary>
        public bool Apply()
        {
            AttributeStore.Write(PluginName, GetBoundValues());
            return true;
        }

        /// <summary>Stores the bound values whose filter check box is checked, keeping the other stored ones.</summary>
        public bool Modify()
        {
            Dictionary<string, string> stored = AttributeStore.Read(PluginName);
            foreach (Binding b in bindings)
            {
                if (b.Filter == null || !b.Filter.Checked)
                    continue;
                string text = ToText(ReadValue(b));
                if (text == null)
                    stored.Remove(b.Name);
                else
                    stored[b.Name] = text;
            }
            AttributeStore.Write(PluginName, stored);
            return true;
        }

        /// <summary>Loads the stored attributes back into the controls.</summary>
        public bool Get()
        {
            SetBoundValues(AttributeStore.Read(PluginName));
            return true;
        }

        /// <summary>Flips every filter check box.</summary>
        public void ToggleSelection()
        {
            foreach (Binding b in bindings)
                if (b.Filter != null)
                    b.Filter.Checked = !b.Filter.Checked;
        }

        public T GetAttributeValue<T>(Control c)
        {
            object value = Parse(ReadValue(Find(c)), typeof(T));
            return value == null ? default(T) : (T)value;
        }

        public void SetAttributeValue(Control c, object value)
        {
            WriteValue(Find(c), value);
        }

        /// <summary>The bound values as invariant-culture strings; unset values are left out.</summary>
        internal Dictionary<string, string> GetBoundValues()
        {
            var values = new Dictionary<string, string>();
            foreach (Binding b in bindings)
            {
                string text = ToText(ReadValue(b));
                if (text != null)
                    values[b.Name] = text;
            }
            return values;
        }

        /// <summary>Puts the given values into the bound controls; attributes not given are left as they are.</summary>
        internal void SetBoundValues(IDictionary<string, string> values)
        {
            foreach (Binding b in bindings)
            {
                string text;
                if (values.TryGetValue(b.Name, out text))
                    WriteValue(b, text);
            }
        }

        private Binding Find(Control c)
        {
            // An unbound control is treated as a string attribute in its Text.
            return bindings.Find(b => b.Control == c)
                ?? new Binding { Control = c, Name = c.Name, Type = typeof(string), Property = c.GetType().GetProperty("Text") };
        }

        /// <summary>The control's value as the attribute type (int, double or string), or null when unset.</summary>
        private static object ReadValue(Binding b)
        {
            object raw = b.Property.GetValue(b.Control, null);
            if (raw is bool)
                raw = (bool)raw ? 1 : 0;
            if (b.Property.Name == "SelectedIndex" && (int)raw < 0)
                return null; // no selection: unset
            return Parse(raw, b.Type);
        }

        private static void WriteValue(Binding b, object value)
        {
            object typed = Parse(value, b.Type);
            Type target = b.Property.PropertyType;
            object converted;
            if (target == typeof(string))
                converted = ToText(typed) ?? string.Empty;
            else if (typed == null)
                return;
            else if (target == typeof(bool))
                converted = Convert.ToDouble(typed, CultureInfo.InvariantCulture) != 0;
            else
                converted = Convert.ChangeType(typed, target, CultureInfo.InvariantCulture);
            try
            {
                b.Property.SetValue(b.Control, converted, null);
            }
            catch (TargetInvocationException e) when (e.InnerException is ArgumentException)
            {
                // e.g. a combo index without an item: the control keeps its value
            }
        }

        private static object Parse(object value, Type type)
        {
            if (value == null)
                return null;
            if (type == typeof(string))
                return ToText(value);
            string text = value as string;
            if (text == null)
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (type == typeof(int))
            {
                int i;
                return int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? (object)i : null;
            }
            double d;
            return double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (object)d : null;
        }

        private static string ToText(object value)
        {
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public class PluginFormBase : FormBase
    {
        public PluginFormBase()
        {
        }
    }
}

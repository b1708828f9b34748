// Stand-in for the host program's API (the host can't be had here): object identifiers, the list
// enumerators, and advanced options (read from environment variables of the same name).
using System;

namespace Tekla.Structures
{
    /// <summary>Identifies a model object by its id number (0: not in the model).</summary>
    public class Identifier
    {
        public int ID { get; set; }

        public Identifier() { }
        public Identifier(int id) { ID = id; }
    }

    /// <summary>The enumerators of the API over a ready list: MoveNext, then Current (null past the end).</summary>
    public abstract class ListEnumerator<T> where T : class
    {
        private readonly System.Collections.Generic.List<T> items;
        private int index = -1;
        internal ListEnumerator(System.Collections.Generic.List<T> items) { this.items = items; }
        public bool MoveNext() { return ++index < items.Count; }
        public T Current { get { return index >= 0 && index < items.Count ? items[index] : null; } }
    }

    public static class TeklaStructuresSettings
    {
        /// <summary>Sets value from the environment variable <paramref name="name"/>; leaves it untouched when unset.</summary>
        public static bool GetAdvancedOption(string name, ref string value)
        {
            string set = string.IsNullOrEmpty(name) ? null : Environment.GetEnvironmentVariable(name);
            if (set == null) return false;
            value = set;
            return true;
        }
    }
}

// Stand-in for the host program's API (the host can't be had here): object identifiers and
// advanced options (read from environment variables of the same name).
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

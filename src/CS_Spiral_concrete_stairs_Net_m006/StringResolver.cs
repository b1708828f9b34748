// The plug-in's strings are hidden from a reader on purpose: their table is not part of this
// source. This resolver decodes nothing; it returns a placeholder made of the id, "#" followed
// by the id, the same each time.
namespace CS_Spiral_concrete_stairs_Net_m006
{
    internal static class StringResolver
    {
        internal static string LookupString(int id)
        {
            return "#" + id;
        }
    }
}

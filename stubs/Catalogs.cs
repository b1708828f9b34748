// Stand-in for the host program's API (the host can't be had here): material, profile and rebar
// catalogs, read from catalog.txt next to the HostApi assembly (its format is described in the
// file's first line).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Tekla.Structures.Catalogs
{
    public static class CatalogFile
    {
        private static List<string[]> entries;

        /// <summary>The entries of catalog.txt, split into fields (comment and blank lines left out).</summary>
        internal static List<string[]> Entries(string kind)
        {
            if (entries == null)
            {
                string path = Folders().Select(d => Path.Combine(d, "catalog.txt")).FirstOrDefault(File.Exists);
                entries = path == null ? new List<string[]>() : File.ReadAllLines(path)
                    .Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#"))
                    .Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)).ToList();
            }
            return entries.Where(e => string.Equals(e[0], kind, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>The HostApi assembly's folder; then, for shadow-copied runs, its original folder and the application's.</summary>
        private static IEnumerable<string> Folders()
        {
            var assembly = typeof(CatalogFile).Assembly;
            if (!string.IsNullOrEmpty(assembly.Location)) yield return Path.GetDirectoryName(assembly.Location);
            if (Uri.TryCreate(assembly.CodeBase, UriKind.Absolute, out Uri codeBase) && codeBase.IsFile)
                yield return Path.GetDirectoryName(codeBase.LocalPath);
            yield return AppDomain.CurrentDomain.BaseDirectory;
        }

        public static List<string> MaterialNames() { return Entries("MATERIAL").Where(e => e.Length > 1).Select(e => e[1]).ToList(); }
        public static List<string> ProfileNames() { return Entries("PROFILE").Where(e => e.Length > 1).Select(e => e[1]).ToList(); }
    }

    public class MaterialItem
    {
        public enum MaterialItemTypeEnum { MATERIAL_UNDEFINED, MATERIAL_STEEL, MATERIAL_CONCRETE }

        public MaterialItemTypeEnum Type { get; private set; }

        /// <summary>Loads the catalog material of that name; false (and Type left alone) if there is none.</summary>
        public bool Select(string name)
        {
            string[] e = CatalogFile.Entries("MATERIAL").FirstOrDefault(x => x.Length > 2 && x[1] == name);
            if (e == null) return false;
            Type = e[2].Equals("CONCRETE", StringComparison.OrdinalIgnoreCase) ? MaterialItemTypeEnum.MATERIAL_CONCRETE
                : e[2].Equals("STEEL", StringComparison.OrdinalIgnoreCase) ? MaterialItemTypeEnum.MATERIAL_STEEL
                : MaterialItemTypeEnum.MATERIAL_UNDEFINED;
            return true;
        }
    }

    public class RebarItem
    {
        public string Size { get; internal set; }
        public string Grade { get; internal set; }
        public double BendRadius { get; internal set; }
    }

    public class RebarItemEnumerator : ListEnumerator<RebarItem>
    {
        internal RebarItemEnumerator(List<RebarItem> items) : base(items) { }
    }

    public class CatalogHandler
    {
        public RebarItemEnumerator GetRebarItems()
        {
            double r;
            return new RebarItemEnumerator(CatalogFile.Entries("REBAR")
                .Where(e => e.Length > 3 && double.TryParse(e[3], NumberStyles.Float, CultureInfo.InvariantCulture, out r))
                .Select(e => new RebarItem { Size = e[1], Grade = e[2], BendRadius = double.Parse(e[3], CultureInfo.InvariantCulture) })
                .ToList());
        }
    }
}

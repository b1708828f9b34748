// The start: a short program that does the host program's part for this plug-in, and no more.
//   dialog             shows the plug-in's dialog; Apply or Save stores its values
//   run <plate file>   puts the landing plate into the stand-in model, makes the plug-in's data
//                      from the stored attributes, picks from standard input, runs the plug-in
//                      and lists what is in the model
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;

internal static class Program
{
    [STAThread]
    private static int Main(string[] args)
    {
        System.Reflection.Assembly assembly = System.Reflection.Assembly.Load("CS_Spiral_concrete_stairs_Net_m006");
        Type pluginType = assembly.GetTypes().First(t => t.GetCustomAttribute<PluginAttribute>() != null);
        string pluginName = pluginType.GetCustomAttribute<PluginAttribute>().Name;
        if (args.Length == 1 && args[0] == "dialog")
        {
            Type formType = assembly.GetType(pluginType.GetCustomAttribute<PluginUserInterfaceAttribute>().Description);
            Application.Run((Form)Activator.CreateInstance(formType));
            return 0;
        }
        if (args.Length != 2 || args[0] != "run")
        {
            Console.Error.WriteLine("usage: Example.exe dialog | run <plate file>");
            return 2;
        }
        ContourPlate plate = ReadPlate(args[1]);
        plate.Insert();
        Console.WriteLine("landing plate: " + plate.Identifier.ID);
        Type dataType = pluginType.GetConstructors()[0].GetParameters()[0].ParameterType;
        var plugin = (PluginBase)Activator.CreateInstance(pluginType, AttributeStore.CreateData(dataType, pluginName));
        plugin.Run(plugin.DefineInput());
        Console.WriteLine("objects in the model:");
        foreach (ModelObject item in new Model().GetModelObjectSelector().GetAllObjects())
            Console.WriteLine(Describe(item));
        return 0;
    }

    /// <summary>Plate file: "profile", "material" and "depth" lines, then one contour point "x y z" a line.</summary>
    private static ContourPlate ReadPlate(string file)
    {
        var plate = new ContourPlate();
        foreach (string line in File.ReadAllLines(file).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words[0] == "profile")
                plate.Profile.ProfileString = words[1];
            else if (words[0] == "material")
                plate.Material.MaterialString = words[1];
            else if (words[0] == "depth")
                plate.Position.Depth = (Position.DepthEnum)Enum.Parse(typeof(Position.DepthEnum), words[1]);
            else
            {
                double[] xyz = words.Select(w => double.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                plate.AddContourPoint(new ContourPoint(new Point(xyz[0], xyz[1], xyz[2]), null));
            }
        }
        return plate;
    }

    private static string Describe(ModelObject item)
    {
        var text = item.GetType().Name + " " + item.Identifier.ID;
        var points = new List<Point>();
        if (item is Part part)
        {
            text += " name=" + part.Name + " profile=" + part.Profile.ProfileString + " material=" + part.Material.MaterialString + " class=" + part.Class;
            if (part is ContourPlate contourPlate)
                points.AddRange(contourPlate.Contour.ContourPoints.Cast<Point>());
            if (part is Beam beam)
                points.AddRange(new[] { beam.StartPoint, beam.EndPoint });
        }
        return text + string.Concat(points.Select(p => string.Format(CultureInfo.InvariantCulture, " ({0:0.#} {1:0.#} {2:0.#})", p.X, p.Y, p.Z)));
    }
}

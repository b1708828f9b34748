using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CS_Spiral_concrete_stairs_Net_m006;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Xunit;

// The stand-in model is one per process, so tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Does the host's part for the tests: the model, the plug-in's data and its input.</summary>
    internal static class TestSupport
    {
        internal const string PluginName = "CS_Spiral_concrete_stairs_Net_m006";

        internal static void ClearModel()
        {
            new WorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane());
            foreach (ModelObject item in new Model().GetModelObjectSelector().GetAllObjects().Cast<ModelObject>().ToList())
                item.Delete();
        }

        internal static List<ModelObject> AllObjects()
        {
            return new Model().GetModelObjectSelector().GetAllObjects().Cast<ModelObject>().ToList();
        }

        /// <summary>A flat landing plate, PL200 below its contour, over the given corners.</summary>
        internal static ContourPlate InsertPlate(params double[] xy)
        {
            var plate = new ContourPlate();
            plate.Profile.ProfileString = "PL200";
            plate.Material.MaterialString = "C30/37";
            plate.Position.Depth = Position.DepthEnum.BEHIND;
            for (int i = 0; i < xy.Length; i += 2)
                plate.AddContourPoint(new ContourPoint(new Point(xy[i], xy[i + 1], 0), null));
            plate.Insert();
            return plate;
        }

        /// <summary>The plug-in's data as the host makes it from the stored attributes.</summary>
        internal static PluginData Data(params (string name, object value)[] attributes)
        {
            AttributeStore.Write(PluginName, attributes.ToDictionary(a => a.name, a => System.Convert.ToString(a.value, System.Globalization.CultureInfo.InvariantCulture)));
            return (PluginData)AttributeStore.CreateData(typeof(PluginData), PluginName);
        }

        /// <summary>A 3000 x 1200 plate with step lines every 600 across it; start at X 0, end at X 3000, Z 1200.</summary>
        internal static ContourPlate Build(PluginData data, int lines = 6)
        {
            ClearModel();
            ContourPlate plate = InsertPlate(0, 0, 3000, 0, 3000, 1200, 0, 1200);
            var points = new ArrayList { new Point(0, 600, 0), new Point(3000, 600, 1200) };
            for (int i = 0; i < lines; i++)
            {
                points.Add(new Point(i * 3000.0 / (lines - 1), -100, 0));
                points.Add(new Point(i * 3000.0 / (lines - 1), 1300, 0));
            }
            var input = new List<PluginBase.InputDefinition> { new PluginBase.InputDefinition(plate.Identifier), new PluginBase.InputDefinition(points) };
            new CS_Spiral_concrete_stairs_Net_m006.CS_Spiral_concrete_stairs_Net_m006(data).BuildStairs(input);
            return plate;
        }
    }
}

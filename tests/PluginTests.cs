/*
 * Checks that Run, refused by the licence, leaves the model exactly as it was. The same plate and
 * step lines first go through TestSupport.Build to show they do produce objects. Run is then
 * called on a fresh copy, and the object identifiers before and after are compared.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CS_Spiral_concrete_stairs_Net_m006;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Xunit;

namespace Tests
{
    /// <summary>The licence check guards the build.</summary>
    public class PluginTests
    {
        [Fact]
        public void RunRefusedByTheLicenceBuildsNothing()
        {
            PluginData data = TestSupport.Data();
            TestSupport.Build(data); // the same input builds steps when the licence is not asked
            int built = TestSupport.AllObjects().Count;

            TestSupport.ClearModel();
            ContourPlate plate = TestSupport.InsertPlate(0, 0, 3000, 0, 3000, 1200, 0, 1200);
            var points = new ArrayList { new Point(0, 600, 0), new Point(3000, 600, 1200) };
            for (int i = 0; i < 6; i++)
            {
                points.Add(new Point(i * 600.0, -100, 0));
                points.Add(new Point(i * 600.0, 1300, 0));
            }
            var input = new List<PluginBase.InputDefinition> { new PluginBase.InputDefinition(plate.Identifier), new PluginBase.InputDefinition(points) };
            List<int> before = TestSupport.AllObjects().Select(o => o.Identifier.ID).ToList();
            // Build's count includes the landing plate, so more than the plate alone means an
            // unchanged list after Run shows nothing was built.
            Assert.True(built > before.Count);

            new CS_Spiral_concrete_stairs_Net_m006.CS_Spiral_concrete_stairs_Net_m006(TestSupport.Data()).Run(input);

            Assert.Equal(before, TestSupport.AllObjects().Select(o => o.Identifier.ID).ToList());
            TestSupport.ClearModel();
            // Removes the attribute file that TestSupport.Data wrote under the plug-in's name.
            File.Delete(AttributeStore.FileName(TestSupport.PluginName));
        }
    }
}

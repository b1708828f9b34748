using Tekla.Structures.Geometry3d;
using TSM = Tekla.Structures.Model;

namespace cs_net_lib
{
   /// <summary>Part helpers. Callers that also import the host's model namespace need an alias for the host's Model class.</summary>
   public static class Model
   {
      /// <summary>A new, uninserted beam with the source's points, profile, material, class, name, position, numbering and offsets.</summary>
      public static TSM.Beam CopyBeam(TSM.Beam source)
      {
         var copy = new TSM.Beam();
         CopyPartProperties(source, copy);
         copy.StartPoint = Copy(source.StartPoint);
         copy.EndPoint = Copy(source.EndPoint);
         copy.StartPointOffset = Extensions.Extensions.CopyValues(source.StartPointOffset);
         copy.EndPointOffset = Extensions.Extensions.CopyValues(source.EndPointOffset);
         return copy;
      }

      /// <summary>
      /// Cuts partToCut by the shape of cuttingPart: a boolean cut whose operative part is an
      /// inserted copy of the cutter, deleted again afterwards. The cutter itself stays.
      /// </summary>
      public static bool PartCutByExistingPart(TSM.Part partToCut, TSM.Part cuttingPart)
      {
         TSM.Part cutter = CopyPart(cuttingPart);
         if (partToCut == null || cutter == null)
            return false;
         cutter.Class = BooleanClass;
         if (!cutter.Insert())
            return false;
         var cut = new TSM.BooleanPart();
         cut.Father = partToCut;
         cut.OperativePart = cutter;
         bool inserted = cut.Insert();
         cutter.Delete();
         return inserted;
      }

      /// <summary>The class given to temporary operative parts.</summary>
      const string BooleanClass = "BOOLEAN";

      static TSM.Part CopyPart(TSM.Part source)
      {
         if (source is TSM.Beam beam)
            return CopyBeam(beam);
         if (source is TSM.ContourPlate plate)
         {
            var copy = new TSM.ContourPlate();
            CopyPartProperties(plate, copy);
            var contour = new TSM.Contour();
            if (plate.Contour != null && plate.Contour.ContourPoints != null)
            {
               foreach (object item in plate.Contour.ContourPoints)
               {
                  if (item is TSM.ContourPoint cp)
                     contour.AddContourPoint(new TSM.ContourPoint(Copy(cp), Extensions.Extensions.CopyValues(cp.Chamfer)));
               }
            }
            copy.Contour = contour;
            return copy;
         }
         return null;
      }

      static void CopyPartProperties(TSM.Part source, TSM.Part copy)
      {
         copy.Name = source.Name;
         copy.Class = source.Class;
         copy.Finish = source.Finish;
         copy.Profile = Extensions.Extensions.CopyValues(source.Profile);
         copy.Material = Extensions.Extensions.CopyValues(source.Material);
         copy.Position = Extensions.Extensions.CopyValues(source.Position);
         copy.PartNumber = Extensions.Extensions.CopyValues(source.PartNumber);
         copy.AssemblyNumber = Extensions.Extensions.CopyValues(source.AssemblyNumber);
      }

      static Point Copy(Point p)
      {
         return p == null ? null : new Point(p.X, p.Y, p.Z);
      }
   }
}

using System.Collections.Generic;
using Tekla.Structures.Geometry3d;

namespace cs_net_lib
{
   /// <summary>Operations on rows of points.</summary>
   public static class PolygonOperation
   {
      /// <summary>Removes, in place, repeated points and middle points that lie on the line between their neighbours.</summary>
      public static void RemoveUnnecessaryPolygonPoints(List<Point> points)
      {
         for (int i = points.Count - 1; i > 0; i--)
         {
            if (Geo.CompareTwoPoints3D(points[i], points[i - 1]))
               points.RemoveAt(i);
         }
         for (int i = points.Count - 2; i > 0; i--)
         {
            if (Geo.IsPointInLineSegment3D(points[i - 1], points[i + 1], points[i]))
               points.RemoveAt(i);
         }
      }
   }
}

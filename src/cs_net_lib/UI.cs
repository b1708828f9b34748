using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model.UI;

namespace cs_net_lib
{
   /// <summary>Debug drawing in the model view, in current work-plane coordinates.</summary>
   public static class UI
   {
      const double CrossSize = 50.0;
      const double AxisLength = 1000.0;

      /// <summary>Draws the segment a-b with text at each end.</summary>
      public static void DrawLine(Point a, Point b, string textA, string textB)
      {
         var drawer = new GraphicsDrawer();
         drawer.DrawLineSegment(a, b);
         if (!string.IsNullOrEmpty(textA))
            drawer.DrawText(a, textA);
         if (!string.IsNullOrEmpty(textB))
            drawer.DrawText(b, textB);
      }

      /// <summary>Draws a small cross at p, labelled with text.</summary>
      public static void DrawPoint(Point p, string text)
      {
         var drawer = new GraphicsDrawer();
         drawer.DrawLineSegment(new Point(p.X - CrossSize, p.Y, p.Z), new Point(p.X + CrossSize, p.Y, p.Z));
         drawer.DrawLineSegment(new Point(p.X, p.Y - CrossSize, p.Z), new Point(p.X, p.Y + CrossSize, p.Z));
         drawer.DrawLineSegment(new Point(p.X, p.Y, p.Z - CrossSize), new Point(p.X, p.Y, p.Z + CrossSize));
         if (!string.IsNullOrEmpty(text))
            drawer.DrawText(p, text);
      }

      /// <summary>Draws the axes of the current work plane.</summary>
      public static void DrawPlane()
      {
         var origin = new Point(0, 0, 0);
         DrawLine(origin, new Point(AxisLength, 0, 0), null, "X");
         DrawLine(origin, new Point(0, AxisLength, 0), null, "Y");
         DrawLine(origin, new Point(0, 0, AxisLength), null, "Z");
      }
   }
}

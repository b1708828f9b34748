using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Tekla.Structures.Geometry3d;
using TSM = Tekla.Structures.Model;

namespace cs_net_lib
{
   /// <summary>
   /// Works in a local coordinate system. Add registers point objects; Begin switches the model's
   /// work plane to a system and turns every registered point, in place, into it; End turns them
   /// back and restores the previous work plane. Instances nest like a stack.
   /// </summary>
   public class SetPlane
   {
      readonly TSM.Model _model;
      readonly List<Point> _points = new List<Point>();
      readonly HashSet<Point> _known = new HashSet<Point>(new ByReference());
      TSM.TransformationPlane _previous;
      TSM.TransformationPlane _plane;

      public SetPlane(TSM.Model model) { _model = model; }

      /// <summary>
      /// Registers the points found in items (points, segments, polygons, contours and nested
      /// collections of them), each object once. Points added while begun are taken as local.
      /// </summary>
      public void Add(IEnumerable items)
      {
         Register(items);
      }

      /// <summary>Begins the system given in the current work plane's coordinates.</summary>
      public void Begin(CoordinateSystem cs)
      {
         Begin(cs.Origin, cs.AxisX, cs.AxisY);
      }

      /// <summary>Begins the system with that origin and axes (current coordinates; made orthonormal).</summary>
      public void Begin(Point origin, Vector axisX, Vector axisY)
      {
         if (_plane != null)
            End();
         TSM.WorkPlaneHandler handler = _model.GetWorkPlaneHandler();
         TSM.TransformationPlane previous = handler.GetCurrentTransformationPlane();
         Matrix toGlobal = previous.TransformationMatrixToGlobal;
         // the system is read before any point moves: its origin may be a registered point
         Point o = toGlobal.Transform(origin);
         Vector x = new Vector(toGlobal.Transform(origin + axisX) - o);
         Vector y = new Vector(toGlobal.Transform(origin + axisY) - o);
         x = x.GetNormal();
         Vector z = x.Cross(y).GetNormal();
         if (z.GetLength() == 0)
            z = x.Cross(System.Math.Abs(x.Z) < 0.9 ? new Vector(0, 0, 1) : new Vector(1, 0, 0)).GetNormal();
         y = z.Cross(x);

         var plane = new TSM.TransformationPlane(new CoordinateSystem(o, x, y));
         Move(previous.TransformationMatrixToGlobal, plane.TransformationMatrixToLocal);
         handler.SetCurrentTransformationPlane(plane);
         _previous = previous;
         _plane = plane;
      }

      /// <summary>Turns the registered points back and restores the work plane current before Begin.</summary>
      public void End()
      {
         if (_plane == null)
            return;
         Move(_plane.TransformationMatrixToGlobal, _previous.TransformationMatrixToLocal);
         _model.GetWorkPlaneHandler().SetCurrentTransformationPlane(_previous);
         _plane = null;
         _previous = null;
      }

      void Move(Matrix toGlobal, Matrix toLocal)
      {
         foreach (Point p in _points)
         {
            Point moved = toLocal.Transform(toGlobal.Transform(p));
            p.X = moved.X;
            p.Y = moved.Y;
            p.Z = moved.Z;
         }
      }

      void Register(object item)
      {
         if (item == null || item is string)
            return;
         if (item is Point point)
         {
            if (_known.Add(point))
               _points.Add(point);
         }
         else if (item is LineSegment segment)
         {
            Register(segment.Point1);
            Register(segment.Point2);
         }
         else if (item is TSM.Polygon polygon)
            Register(polygon.Points);
         else if (item is TSM.Contour contour)
            Register(contour.ContourPoints);
         else if (item is IEnumerable items)
         {
            foreach (object inner in items)
               Register(inner);
         }
      }

      sealed class ByReference : IEqualityComparer<Point>
      {
         public bool Equals(Point a, Point b) { return ReferenceEquals(a, b); }
         public int GetHashCode(Point p) { return RuntimeHelpers.GetHashCode(p); }
      }
   }
}

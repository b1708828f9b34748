using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using TSM = Tekla.Structures.Model;

namespace cs_net_lib
{
   /// <summary>Point and line geometry. Results are new points; the inputs are left unchanged.</summary>
   public static class Geo
   {
      #region - Comparison
      /// <summary>Tolerant equality of X and Y; Z is ignored.</summary>
      public static bool CompareTwoPoints2D(Point a, Point b)
      {
         return Compare.EQ(a.X, b.X) && Compare.EQ(a.Y, b.Y);
      }

      /// <summary>Tolerant equality of X, Y and Z.</summary>
      public static bool CompareTwoPoints3D(Point a, Point b)
      {
         return CompareTwoPoints2D(a, b) && Compare.EQ(a.Z, b.Z);
      }

      /// <summary>The same segment, its ends matched in either order.</summary>
      public static bool CompareTwoLinesSegment3D(LineSegment a, LineSegment b)
      {
         return (CompareTwoPoints3D(a.Point1, b.Point1) && CompareTwoPoints3D(a.Point2, b.Point2))
            || (CompareTwoPoints3D(a.Point1, b.Point2) && CompareTwoPoints3D(a.Point2, b.Point1));
      }

      /// <summary>True when p lies on the segment from start to end, within tolerance.</summary>
      public static bool IsPointInLineSegment3D(Point start, Point end, Point p)
      {
         return Compare.ZR(GetDistanceBeetveenTwoPoints3D(p, ClosestOnSegment(start, end, p)));
      }
      #endregion

      #region - Points
      /// <summary>Copies of the polygon's points, as a typed list.</summary>
      public static List<Point> ConvertPolygon(TSM.Polygon polygon)
      {
         if (polygon == null || polygon.Points == null)
            return new List<Point>();
         return polygon.Points.OfType<Point>().Select(p => new Point(p.X, p.Y, p.Z)).ToList();
      }

      /// <summary>Copies X, Y and Z of source into target.</summary>
      public static void CopyPointPosition(Point target, Point source)
      {
         target.X = source.X;
         target.Y = source.Y;
         target.Z = source.Z;
      }

      /// <summary>Midpoint in plan (Z is the mean Z).</summary>
      public static Point GetCenterPoint2D(Point a, Point b)
      {
         return GetCenterPoint3D(a, b);
      }

      /// <summary>A new point halfway between a and b.</summary>
      public static Point GetCenterPoint3D(Point a, Point b)
      {
         return new Point((a.X + b.X) / 2.0, (a.Y + b.Y) / 2.0, (a.Z + b.Z) / 2.0);
      }

      /// <summary>A new point: p moved by distance along the direction.</summary>
      public static Point MovePoint(Point p, Vector direction, double distance)
      {
         return p + direction.GetNormal() * distance;
      }

      /// <summary>A new point at distance from 'from' toward 'toward' (negative: away from it).</summary>
      public static Point MovePointOnLine(Point from, Point toward, double distance)
      {
         return from + new Vector(toward - from).GetNormal() * distance;
      }

      /// <summary>Sorts the list in place by plan distance from reference, nearest first.</summary>
      public static void SortPoints2D(List<Point> points, Point reference)
      {
         List<Point> sorted = points.OrderBy(p => GetDistanceBeetveenTwoPoints2D(p, reference)).ToList();
         points.Clear();
         points.AddRange(sorted);
      }
      #endregion

      #region - Distances and angles
      public static double GetDistanceBeetveenTwoPoints2D(Point a, Point b)
      {
         return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
      }

      public static double GetDistanceBeetveenTwoPoints3D(Point a, Point b)
      {
         return new Vector(a - b).GetLength();
      }

      /// <summary>Distance from p to the infinite line.</summary>
      public static double GetDistancePointFromLine(Point p, Line line)
      {
         return Distance.PointToLine(p, line);
      }

      /// <summary>Plan angle at vertex between the rays to a and b, in radians (0 to pi).</summary>
      public static double GetAngle2D(Point vertex, Point a, Point b)
      {
         return Angle(new Vector(a.X - vertex.X, a.Y - vertex.Y, 0), new Vector(b.X - vertex.X, b.Y - vertex.Y, 0));
      }

      /// <summary>Angle at vertex between the rays to a and b, in radians (0 to pi).</summary>
      public static double GetAngle3D(Point vertex, Point a, Point b)
      {
         return Angle(new Vector(a - vertex), new Vector(b - vertex));
      }

      /// <summary>
      /// Closest points between two segments; [0] lies on the first, [1] on the second. With
      /// asLines they are taken as infinite lines.
      /// </summary>
      public static List<Point> GetClosestPointsBetweenTwoLineSegments3D(LineSegment a, LineSegment b, bool asLines)
      {
         return GetClosestPointsBetweenTwoLineSegments3D(a.Point1, a.Point2, b.Point1, b.Point2, asLines);
      }

      /// <summary>Same as the segment overload, for segments a1-a2 and b1-b2.</summary>
      public static List<Point> GetClosestPointsBetweenTwoLineSegments3D(Point a1, Point a2, Point b1, Point b2, bool asLines)
      {
         double s, t;
         ClosestParameters(a1, a2, b1, b2, !asLines, out s, out t);
         return new List<Point> { a1 + new Vector(a2 - a1) * s, b1 + new Vector(b2 - b1) * t };
      }
      #endregion

      #region - Helpers (internal)
      internal static double Angle(Vector u, Vector v)
      {
         if (u.GetLength() == 0 || v.GetLength() == 0)
            return 0.0;
         return Math.Atan2(u.Cross(v).GetLength(), u.Dot(v));
      }

      internal static Point ClosestOnSegment(Point start, Point end, Point p)
      {
         Vector d = new Vector(end - start);
         double ll = d.Dot(d);
         double t = ll > 0 ? Math.Max(0.0, Math.Min(1.0, new Vector(p - start).Dot(d) / ll)) : 0.0;
         return start + d * t;
      }

      /// <summary>
      /// Parameters s (on a1-a2) and t (on b1-b2) of the closest points, clamped to [0, 1] when
      /// clamp is set. Parallel or degenerate input takes s = 0 and projects.
      /// </summary>
      internal static void ClosestParameters(Point a1, Point a2, Point b1, Point b2, bool clamp, out double s, out double t)
      {
         Vector d1 = new Vector(a2 - a1), d2 = new Vector(b2 - b1), r = new Vector(a1 - b1);
         double a = d1.Dot(d1), e = d2.Dot(d2), f = d2.Dot(r), c = d1.Dot(r), b = d1.Dot(d2);
         double denom = a * e - b * b;
         s = 0.0;
         t = 0.0;
         if (a == 0 && e == 0)
            return;
         if (a == 0)
         {
            t = f / e;
         }
         else if (e == 0)
         {
            s = -c / a;
         }
         else
         {
            if (denom > 1e-12 * a * e)
               s = (b * f - c * e) / denom;
            if (clamp)
               s = Clamp(s);
            t = (b * s + f) / e;
            if (clamp && (t < 0 || t > 1))
            {
               t = Clamp(t);
               s = Clamp((t * b - c) / a);
            }
            return;
         }
         if (clamp)
         {
            s = Clamp(s);
            t = Clamp(t);
         }
      }

      static double Clamp(double x) { return Math.Max(0.0, Math.Min(1.0, x)); }
      #endregion
   }
}

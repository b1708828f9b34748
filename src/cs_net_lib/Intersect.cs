using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using TSM = Tekla.Structures.Model;
using TSS = Tekla.Structures.Solid;

namespace cs_net_lib
{
   /// <summary>Crossings of lines, segments, planes and part solids, in current work-plane coordinates.</summary>
   public class Intersect
   {
      #region - Solids
      /// <summary>Crossings of a line with a part's solid.</summary>
      public class LineSolidIntersect
      {
         readonly TSM.Model _model;

         public LineSolidIntersect(TSM.Model model) { _model = model; }

         /// <summary>The hits of the line through p1 and p2 (past both) with the part's solid, ordered from p1 toward p2; never null.</summary>
         public List<Point> LineIntersect(TSM.Part part, Point p1, Point p2, TSM.Solid.SolidCreationTypeEnum type)
         {
            var result = new List<Point>();
            TSM.Solid solid = part == null ? null : part.GetSolid(type);
            Vector dir = new Vector(p2 - p1);
            ArrayList hits = solid == null ? null : solid.Intersect(p1 + dir.GetNormal() * -1.0e7, p2 + dir.GetNormal() * 1.0e7);
            if (hits == null)
               return result;
            foreach (Point hit in hits.OfType<Point>().OrderBy(h => new Vector(h - p1).Dot(dir)))
            {
               if (result.Count == 0 || !Geo.CompareTwoPoints3D(result[result.Count - 1], hit))
                  result.Add(hit);
            }
            return result;
         }

         /// <summary>The hits of the infinite line with the part's solid, ordered along its direction; never null.</summary>
         public List<Point> LineIntersect(TSM.Part part, Line line, TSM.Solid.SolidCreationTypeEnum type)
         {
            const double reach = 1.0e7;
            Vector dir = line.Direction.GetNormal();
            if (dir.GetLength() == 0)
               return new List<Point>();
            return LineIntersect(part, line.Origin + dir * -reach, line.Origin + dir * reach, type);
         }
      }

      /// <summary>Section of a part's solid by a plane.</summary>
      public class PlaneSolidIntersect
      {
         readonly TSM.Model _model;

         public PlaneSolidIntersect(TSM.Model model) { _model = model; }

         /// <summary>
         /// Outlines where the plane through origin, onAxisX and onAxisY cuts the part, each an
         /// ArrayList of Points in order around it, largest first. A plane lying on a face gives
         /// that face's outline. Item 0 always exists (empty when the plane misses the part).
         /// </summary>
         public ArrayList PlaneIntersect(TSM.Part part, Point origin, Point onAxisX, Point onAxisY, TSM.Solid.SolidCreationTypeEnum type)
         {
            Vector normal = new Vector(onAxisX - origin).Cross(new Vector(onAxisY - origin)).GetNormal();
            List<List<List<Point>>> faces = ReadFaces(part == null ? null : part.GetSolid(type));
            Func<Point, double> side = p => new Vector(p - origin).Dot(normal);

            List<List<Point>> loops = faces
               .Where(f => f.Count > 0 && f[0].Count > 2 && f[0].All(p => Compare.ZR(side(p))))
               .Select(f => f[0].Select(p => new Point(p.X, p.Y, p.Z)).ToList()).ToList();
            if (loops.Count == 0 && normal.GetLength() > 0)
               loops = ChainSegments(faces.SelectMany(f => CutFace(f, side, normal)).ToList());

            var result = new ArrayList();
            foreach (List<Point> loop in loops.OrderByDescending(l => AreaVector(l).GetLength()))
               result.Add(new ArrayList(loop));
            if (result.Count == 0)
               result.Add(new ArrayList());
            return result;
         }

         internal static List<List<List<Point>>> ReadFaces(TSM.Solid solid)
         {
            var faces = new List<List<List<Point>>>();
            TSS.FaceEnumerator faceEnum = solid == null ? null : solid.GetFaceEnumerator();
            while (faceEnum != null && faceEnum.MoveNext())
            {
               var loops = new List<List<Point>>();
               TSS.LoopEnumerator loopEnum = faceEnum.Current.GetLoopEnumerator();
               while (loopEnum != null && loopEnum.MoveNext())
               {
                  var loop = new List<Point>();
                  TSS.VertexEnumerator vertexEnum = loopEnum.Current.GetVertexEnumerator();
                  while (vertexEnum != null && vertexEnum.MoveNext())
                     loop.Add(vertexEnum.Current);
                  loops.Add(loop);
               }
               faces.Add(loops);
            }
            return faces;
         }

         /// <summary>
         /// The pieces of one face that lie on the plane. A vertex on the plane counts as lying on
         /// the positive side, so neighbouring faces give matching end points.
         /// </summary>
         static IEnumerable<Point[]> CutFace(List<List<Point>> loops, Func<Point, double> side, Vector normal)
         {
            var crossings = new List<Point>();
            foreach (List<Point> loop in loops)
            {
               for (int i = 0; i < loop.Count; i++)
               {
                  Point a = loop[i], b = loop[(i + 1) % loop.Count];
                  double da = side(a), db = side(b);
                  if ((da < -Compare.EPS) == (db < -Compare.EPS))
                     continue;
                  if (da > db)
                  {
                     Point tp = a; a = b; b = tp;
                     double td = da; da = db; db = td;
                  }
                  // from the negative end, so both faces of the edge compute the same point
                  crossings.Add(db <= Compare.EPS ? new Point(b.X, b.Y, b.Z) : a + new Vector(b - a) * (da / (da - db)));
               }
            }
            if (crossings.Count < 2)
               yield break;
            Vector along = normal.Cross(AreaVector(loops[0]));
            if (along.GetLength() == 0)
               along = new Vector(crossings[crossings.Count - 1] - crossings[0]);
            List<Point> sorted = crossings.OrderBy(p => new Vector(p).Dot(along)).ToList();
            for (int i = 0; i + 1 < sorted.Count; i += 2)
            {
               if (!Geo.CompareTwoPoints3D(sorted[i], sorted[i + 1]))
                  yield return new[] { sorted[i], sorted[i + 1] };
            }
         }

         /// <summary>Joins segments that share end points into closed loops.</summary>
         static List<List<Point>> ChainSegments(List<Point[]> segments)
         {
            var loops = new List<List<Point>>();
            while (segments.Count > 0)
            {
               var loop = new List<Point> { segments[0][0], segments[0][1] };
               segments.RemoveAt(0);
               bool extended = true;
               while (extended && !Geo.CompareTwoPoints3D(loop[0], loop[loop.Count - 1]))
               {
                  extended = false;
                  for (int i = 0; i < segments.Count; i++)
                  {
                     Point last = loop[loop.Count - 1];
                     int at = Geo.CompareTwoPoints3D(segments[i][0], last) ? 1 : Geo.CompareTwoPoints3D(segments[i][1], last) ? 0 : -1;
                     if (at < 0)
                        continue;
                     loop.Add(segments[i][at]);
                     segments.RemoveAt(i);
                     extended = true;
                     break;
                  }
               }
               if (loop.Count > 2 && Geo.CompareTwoPoints3D(loop[0], loop[loop.Count - 1]))
                  loop.RemoveAt(loop.Count - 1);
               if (loop.Count > 2)
                  loops.Add(loop);
            }
            return loops;
         }

         /// <summary>Twice the area times the unit normal of a loop (Newell's method).</summary>
         static Vector AreaVector(List<Point> loop)
         {
            var sum = new Vector(0, 0, 0);
            for (int i = 0; i < loop.Count; i++)
            {
               Vector c = new Vector(loop[i]).Cross(new Vector(loop[(i + 1) % loop.Count]));
               sum = new Vector(sum.X + c.X, sum.Y + c.Y, sum.Z + c.Z);
            }
            return sum;
         }
      }
      #endregion

      #region - Lines and segments
      /// <summary>Plan (XY) crossing of segments a1-a2 and b1-b2, appended to result; Z is taken on the first.</summary>
      public static bool IntersectLineSegmentToLineSegment2D(Point a1, Point a2, Point b1, Point b2, ref List<Point> result)
      {
         return Crossing2D(a1, a2, b1, b2, true, true, ref result);
      }

      /// <summary>Same for two LineSegments; with asLines they are taken as infinite lines.</summary>
      public static bool IntersectLineSegmentToLineSegment2D(LineSegment a, LineSegment b, ref List<Point> result, bool asLines)
      {
         return Crossing2D(a.Point1, a.Point2, b.Point1, b.Point2, !asLines, !asLines, ref result);
      }

      /// <summary>Plan crossing of the infinite line l1-l2 with the segment s1-s2.</summary>
      public static bool IntersectLineToLineSegment2D(Point l1, Point l2, Point s1, Point s2, ref List<Point> result)
      {
         return Crossing2D(l1, l2, s1, s2, false, true, ref result);
      }

      /// <summary>3D crossing of two segments (they must meet within tolerance).</summary>
      public static bool IntersectLineSegmentToLineSegment3D(LineSegment a, LineSegment b, ref List<Point> result)
      {
         return Crossing3D(a.Point1, a.Point2, b.Point1, b.Point2, true, ref result);
      }

      /// <summary>3D crossing of the infinite line l1-l2 with the segment s1-s2; a zero-length segment counts when it lies on the line.</summary>
      public static bool IntersectLineToLineSegment3D(Point l1, Point l2, Point s1, Point s2, ref List<Point> result)
      {
         return Crossing3D(l1, l2, s1, s2, false, ref result);
      }

      static bool Crossing3D(Point a1, Point a2, Point b1, Point b2, bool aIsSegment, ref List<Point> result)
      {
         if (result == null)
            result = new List<Point>();
         Vector da = new Vector(a2 - a1), db = new Vector(b2 - b1);
         double la = da.GetLength(), lb = db.GetLength();
         if (la == 0)
            return false;
         bool bIsPoint = lb < 1e-9;
         if (!bIsPoint && da.GetNormal().Cross(db.GetNormal()).GetLength() < 1e-9)
            return false;
         double s, t;
         Geo.ClosestParameters(a1, a2, b1, bIsPoint ? b1 : b2, false, out s, out t);
         Point onA = a1 + da * s;
         Point onB = bIsPoint ? new Point(b1.X, b1.Y, b1.Z) : b1 + db * t;
         if (!Compare.ZR(Geo.GetDistanceBeetveenTwoPoints3D(onA, onB))
            || aIsSegment && !InRange(s, la) || !bIsPoint && !InRange(t, lb))
            return false;
         result.Add(bIsPoint ? onB : onA);
         return true;
      }

      static bool Crossing2D(Point a1, Point a2, Point b1, Point b2, bool clampA, bool clampB, ref List<Point> result)
      {
         if (result == null)
            result = new List<Point>();
         double dax = a2.X - a1.X, day = a2.Y - a1.Y, dbx = b2.X - b1.X, dby = b2.Y - b1.Y;
         double la = Math.Sqrt(dax * dax + day * day), lb = Math.Sqrt(dbx * dbx + dby * dby);
         if (la == 0 && lb == 0)
            return false;
         if (la == 0 || lb == 0)
         {
            // a zero-length one crosses where it lies on the other
            bool aIsPoint = la == 0;
            Point p = aIsPoint ? a1 : b1, q1 = aIsPoint ? b1 : a1, q2 = aIsPoint ? b2 : a2;
            double len = aIsPoint ? lb : la;
            double u = ((p.X - q1.X) * (q2.X - q1.X) + (p.Y - q1.Y) * (q2.Y - q1.Y)) / (len * len);
            double fx = q1.X + (q2.X - q1.X) * u, fy = q1.Y + (q2.Y - q1.Y) * u;
            if (!Compare.ZR(Math.Sqrt((p.X - fx) * (p.X - fx) + (p.Y - fy) * (p.Y - fy)))
               || (aIsPoint ? clampB : clampA) && !InRange(u, len))
               return false;
            result.Add(new Point(p.X, p.Y, aIsPoint ? a1.Z : a1.Z + (a2.Z - a1.Z) * u));
            return true;
         }
         double denom = dax * dby - day * dbx;
         if (Math.Abs(denom) <= 1e-12 * la * lb)
            return false;
         double rx = b1.X - a1.X, ry = b1.Y - a1.Y;
         double s = (rx * dby - ry * dbx) / denom;
         double t = (rx * day - ry * dax) / denom;
         if (clampA && !InRange(s, la) || clampB && !InRange(t, lb))
            return false;
         result.Add(new Point(a1.X + dax * s, a1.Y + day * s, a1.Z + (a2.Z - a1.Z) * s));
         return true;
      }

      /// <summary>Whether a parameter lies on a segment of that length, within tolerance.</summary>
      static bool InRange(double u, double length)
      {
         double tol = Compare.EPS / length;
         return u >= -tol && u <= 1 + tol;
      }
      #endregion
   }
}

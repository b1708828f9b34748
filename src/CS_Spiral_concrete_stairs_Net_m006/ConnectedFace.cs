/*
 * Copies each face of a Tekla Structures solid into a polygon with its own Guid, its vertex loops,
 * an averaged center, a unit normal and an area, and links faces that share an edge into a
 * neighbor graph. GetFaces reads every face of a solid, then tests each pair once and links the
 * pairs whose loops share a segment. Connect and Disconnect change both sides of a link together.
 * GetAllNodeFaces walks that graph depth first and uses CustomData on each face as a scratch
 * counter, so CustomData must be null on every reachable face before a walk starts.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using cs_net_lib;
using Tekla.Structures;
using Tekla.Structures.Model;
using Tekla.Structures.Solid;
using Tekla.Structures.Geometry3d;

namespace CS_Spiral_concrete_stairs_Net_m006
{
    public class ConnectedFace
    {
        #region Fields

        /// <summary>
        /// Links are added and removed in pairs, so a face listed here also lists this face among
        /// its neighbors.
        /// </summary>
        private ICollection<ConnectedFace> _neighbors = new List<ConnectedFace>();

        #endregion

        #region Constructors

        /// <summary>
        /// Each vertex of the source loops is copied into a new Point and the Guid is kept. The
        /// neighbor list starts empty, because only the field initializer fills _neighbors here.
        /// </summary>
        public ConnectedFace(ConnectedFace connectedFace)
        {
            Guid = connectedFace.Guid;
            OriginPartId = connectedFace.OriginPartId;
            Loops = connectedFace.Loops.Select(a => a.Select(b => new Point(b)).ToList()).ToList();
            Center = connectedFace.Center;
            Normal = connectedFace.Normal;
            CalculateArea();
        }

        /// <summary>
        /// Constructor is making a copy of Tekla Structures Face
        /// </summary>
        /// <param name="face"></param>
        public ConnectedFace(Face face)
        {
            if (face is null) throw new NullReferenceException("Faces is null");

            _neighbors = new List<ConnectedFace>();

            Guid = Guid.NewGuid();
            OriginPartId = face.OriginPartId;

            Loops = new List<List<Point>>();

            LoopEnumerator lEnum = face.GetLoopEnumerator();

            // Center is the plain average of every vertex in every loop, inner loops included. For
            // example, a square with vertices (0,0,0), (2,0,0), (2,2,0) and (0,2,0) gives (1,1,0).
            Point sumPoint = new Point();
            int count = 0;
            while (lEnum.MoveNext())
            {
                VertexEnumerator vEnum = lEnum.Current.GetVertexEnumerator();
                var subLoop = new List<Point>();
                while (vEnum.MoveNext())
                {
                    sumPoint += vEnum.Current;
                    subLoop.Add(vEnum.Current);
                    count += 1;
                }

                Loops.Add(subLoop);
            }

            Center = new Point(sumPoint.X / count,
                               sumPoint.Y / count,
                               sumPoint.Z / count);

            // Normal has to be set before CalculateArea, because the area is measured along it.
            Normal = CalculateNormal();

            CalculateArea();
        }

        #endregion

        #region Properties

        public double Area { get; private set; }

        public Point Center { get; private set; }

        /// <summary>
        /// GetAllNodeFaces stores an int here while a walk runs and sets it back to null when it
        /// leaves a face.
        /// </summary>
        public object CustomData { get; set; }

        public Guid Guid { get; private set; }

        /// <summary>
        /// For use in algorithms where it is important to mark a face as bad.
        /// </summary>
        public bool InValidFace { get; set; } = false;

        public List<List<Point>> Loops { get; private set; }

        public IEnumerable<ConnectedFace> Neighbors { get => _neighbors; }

        public Vector Normal { get; private set; }

        public Identifier OriginPartId { get; private set; }

        public bool Used { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Each pair of faces is tested once, so n faces cost n(n-1)/2 shared-edge checks.
        /// statusUpdate receives the total count and the number of faces finished so far.
        /// </summary>
        public static IEnumerable<ConnectedFace> GetFaces(Solid solid, bool connectFaces = true, Action<int, int> statusUpdate = null)
        {
            var faces = GetTSFaces(solid).ToList<ConnectedFace>();
            int index = 0;

            foreach (ConnectedFace f in faces)
            {
                // index is incremented before Skip runs. Face 0 is therefore paired with faces 1
                // to n-1, face 1 with faces 2 to n-1, and so on.
                foreach (ConnectedFace n in faces.Skip(index += 1))
                {
                    if (f.IsNeighbor(n))
                    {
                        f._neighbors.Add(n);
                        n._neighbors.Add(f);
                    }
                }

                if (statusUpdate != null) statusUpdate(faces.Count, index);
            }

            return faces;
        }

        public void Connect(ConnectedFace otherFace)
        {
            _neighbors.Add(otherFace);
            otherFace._neighbors.Add(this);
        }

        public void Disconnect(ConnectedFace neighbor)
        {
            _neighbors.Remove(neighbor);
            neighbor._neighbors.Remove(this);
        }

        /// <summary>
        /// Finds the neighbor by edge.
        /// </summary>
        /// <param name="edge">The line segment.</param>
        /// <param name="exclude">The set of <see cref="Guid"/> to exclude from the search.</param>
        /// <returns>A reference to the matching <see cref="ConnectedFace"/> or
        /// <b>null</b> if no match is found.</returns>
        public ConnectedFace FindNeighborByEdge(LineSegment edge, SortedSet<Guid> exclude = null)
        {
            // Neighbors are searched in the order they were linked. The first one with a shared
            // segment that Geo.CompareTwoLinesSegment3D matches to edge is returned.
            foreach (ConnectedFace cf in _neighbors.Where(a => exclude == null || !exclude.Contains(a.Guid)))
            {
                var sharedEdges = GetSharedSegments(cf);
                if (sharedEdges.Count() <= 0) continue;
                if (sharedEdges.FirstOrDefault(a => Geo.CompareTwoLinesSegment3D(edge, a)) != null) return cf;
            }

            return null;
        }

        public IEnumerable<ConnectedFace> GetAllNodeFaces(Func<ConnectedFace, ConnectedFace, bool> filter = null)
        {
            // The stack holds the current path. appended records every face already collected, so
            // a face reached by two routes is returned once. The result starts with this face and
            // follows discovery order.
            var appended = new SortedSet<Guid>();
            var nodes = new List<ConnectedFace>();
            var findStack = new Stack<ConnectedFace>();

            findStack.Push(this);
            while (findStack.Count > 0)
            {
                var cf = findStack.Peek();

                // custom data holds the index of the neighbor currently visited.
                if (cf.CustomData is null)
                {
                    cf.CustomData = 0;
                    appended.Add(cf.Guid);
                    nodes.Add(cf);
                }
                else
                {
                    // Each later visit to the top of the stack moves on to the next neighbor
                    // index.
                    cf.CustomData = (int)cf.CustomData + 1;
                }

                // Once every neighbor has been tried, CustomData is reset to null and the face is
                // popped. This leaves the faces ready for another walk.
                if ((int)cf.CustomData >= cf.Neighbors.Count())
                {
                    cf.CustomData = null;
                    findStack.Pop();
                    continue;
                }

                var n = cf.Neighbors.ElementAt((int)(cf.CustomData));

                // The counter has already advanced, so a visited neighbor is skipped simply by
                // looping again.
                if (appended.Contains(n.Guid)) continue;
                // filter(from, to) decides whether to step from cf to n. A rejected neighbor is
                // not marked as visited and can still be reached through another face.
                if (filter != null && filter(cf, n))
                {
                    findStack.Push(n);
                }
                else if (filter == null)
                {
                    findStack.Push(n);
                }
            }

            return nodes;
        }

        /// <summary>
        /// Retrieves all the segments of this face. Segments that occur more than once
        /// are removed if "removeInternal" is selected.
        /// </summary>
        /// <param name="removeInternal">if set to <b>true</b> repeated segments will be removed.</param>
        /// <returns>Returns a list of all matching line segments connecting points on this face.</returns>
        public IEnumerable<LineSegment> GetAllSegments(bool removeInternal = false)
        {
            // Every loop is closed by pairing its last point with its first. A loop of four points
            // therefore gives four segments.
            var segments = new List<LineSegment>();
            var repeatedSegments = new List<LineSegment>();

            Loops.ToList().ForEach(a =>
                                        {
                                            for (var i = 0; i < a.Count; i++)
                                            {
                                                var p1 = a[i];
                                                var p2 = a[i == a.Count - 1 ? 0 : i + 1];

                                                var l = new LineSegment(new Point(p1), new Point(p2));

                                                // The second and later copies of a repeated segment
                                                // are recorded here. Every segment equal to a
                                                // recorded copy is removed later, so an edge
                                                // listed twice vanishes entirely.
                                                if (removeInternal)
                                                    if (segments.Any(j => Geo.CompareTwoLinesSegment3D(j, l)))
                                                        repeatedSegments.Add(l);

                                                segments.Add(l);
                                            }
                                        });
            // With removeInternal false, repeatedSegments stays empty and nothing is removed.
            segments.RemoveAll(s => repeatedSegments.Any(a => Geo.CompareTwoLinesSegment3D(a, s)));

            return segments;
        }

        /// <summary>
        /// Every edge of this face's loops is compared with every edge of the neighbor's loops. Two
        /// edges match when their endpoints are equal in the same or the reversed order. Each
        /// returned segment keeps this face's point order.
        /// </summary>
        public IEnumerable<LineSegment> GetSharedSegments(ConnectedFace neighbor)
        {
            var sharedSegments = new List<LineSegment>();

            Loops.ToList().ForEach(pLoop =>
            {
                for (var i = 0; i < pLoop.Count; i++)
                {
                    var cp1 = pLoop[i];
                    var cp2 = pLoop[i == pLoop.Count - 1 ? 0 : i + 1];

                    neighbor.Loops.ToList().ForEach(nLoop =>
                    {
                        for (int j = 0; j < nLoop.Count; j++)
                        {
                            var np1 = nLoop[j];
                            var np2 = nLoop[j == nLoop.Count - 1 ? 0 : j + 1];

                            if (cp1 == np1 && cp2 == np2 || cp1 == np2 && cp2 == np1)
                                sharedSegments.Add(new LineSegment(new Point(cp1), new Point(cp2)));
                        }
                    });
                }
            });

            return sharedSegments;
        }

        /// <summary>
        /// Determines whether the specified face is a neighbor face.
        /// </summary>
        /// <param name="potentialNeighbor">The face to test against.</param>
        /// <returns>
        /// <c>true</c> if the specified face is a neighbor; otherwise, <c>false</c>.
        /// </returns>
        public bool IsNeighbor(ConnectedFace potentialNeighbor)
        {
            // A face, or a copy made with the copy constructor, has the same Guid as itself, so it
            // never counts as its own neighbor.
            if (Guid == potentialNeighbor.Guid) return false;

            return GetSharedSegments(potentialNeighbor).Count() > 0;
        }

        /// <summary>
        /// Call this after moving points in Loops, so that Center, Normal and Area again describe
        /// the polygon.
        /// </summary>
        public void Update()
        {
            Center = new Point();
            int count = 0;
            Loops.ToList().ForEach(a => a.ToList().ForEach(b => { Center += b; count += 1; }));
            Center = new Point(Center.X / count, Center.Y / count, Center.Z / count);

            Normal = CalculateNormal();
            CalculateArea();
        }

        private static IEnumerable<ConnectedFace> GetTSFaces(Solid solid)
        {
            var faceEnum = solid.GetFaceEnumerator();

            var result = new List<ConnectedFace>();
            while (faceEnum.MoveNext()) result.Add(new ConnectedFace(faceEnum.Current));

            return result;
        }

        /// <summary>
        /// Only the first loop is used, so inner loops do not reduce the area.
        /// </summary>
        private void CalculateArea()
        {
            var pts = Loops.First().ToList();

            Vector sumCross = new Vector();
            // Using shoelace formula to convert 3D face shape into 2D.
            // This causes the face to be specific to the point of reference selected
            // for the connectedFace.
            for (int j = 0; j < pts.Count; j++)
            {
                var p1 = new Vector(pts[j]);
                var p2 = new Vector(pts[(j + 1) % pts.Count]);

                sumCross = new Vector(sumCross + p1.Cross(p2));
            }

            // The summed cross products give twice the vector area of the polygon, and the dot
            // product with the unit normal gives twice its area. For example, a square of side 2
            // in the XY plane with normal (0,0,-1) sums to (0,0,8) or (0,0,-8), depending on its
            // winding, and Abs of the dot product divided by 2 gives 4.
            Area = Math.Abs(sumCross.Dot(Normal) / 2);
        }

        /// <summary>
        /// Each vertex of the first loop contributes the unit cross product of its edge to the
        /// previous point with its edge to the next point. These are averaged and then normalized.
        /// </summary>
        private Vector CalculateNormal()
        {
            var sumNormal = new Vector();
            var pts = Loops.First().ToList();

            var count = 0;
            // i runs from 1 to Count, and i % Count wraps vertex 0 in last, so each vertex is
            // visited once.
            for (var i = 1;
                 i <= pts.Count;
                 i++)
            {
                // For the square (0,0,0), (2,0,0), (2,2,0), (0,2,0) at vertex (2,0,0), v1 =
                // (-1,0,0) and v2 = (0,1,0), whose cross product is (0,0,-1). This order of points
                // therefore yields a normal pointing toward -Z.
                var v1 = new Vector(pts[(i - 1) % pts.Count] - pts[i % pts.Count]).GetNormal();
                var v2 = new Vector(pts[(i + 1) % pts.Count] - pts[i % pts.Count]).GetNormal();

                // if exterior angle is colinear, then skip it.
                if (Compare.NZ(v1.GetAngleBetween(v2) * Constants.RAD_TO_DEG) &&
                    Compare.NZ(v1.GetAngleBetween(v2 * -1) * Constants.RAD_TO_DEG))
                {
                    sumNormal = new Vector(sumNormal + v1.Cross(v2).GetNormal());
                    count += 1;
                }
            }

            // When every vertex lies on a straight run, nothing is summed and the zero vector is
            // returned. CalculateArea then gives 0.
            if (count == 0)
                return sumNormal;
            else
                return new Vector(sumNormal.X / count, sumNormal.Y / count, sumNormal.Z / count).GetNormal();
        }

        #endregion
    }
}

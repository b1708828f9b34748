// Stand-in for the host program's API (the host can't be had here): the model, work planes and
// model objects. Every `new Model()` reaches the one model of the process, a static store that
// keeps deep copies of the inserted objects in GLOBAL coordinates. Every point written or read
// (Insert, Modify, Select, GetSolid, GetCoordinateSystem) is in the current work plane.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public class Model
    {
        /// <summary>The object with that id number, in the current plane; null if there is none.</summary>
        public ModelObject SelectModelObject(Identifier id) { return id == null ? null : ModelStore.Select(id.ID); }
        public WorkPlaneHandler GetWorkPlaneHandler() { return new WorkPlaneHandler(); }
        public ModelObjectSelector GetModelObjectSelector() { return new ModelObjectSelector(); }
    }

    public class WorkPlaneHandler
    {
        public TransformationPlane GetCurrentTransformationPlane() { return ModelStore.Plane; }
        public bool SetCurrentTransformationPlane(TransformationPlane plane)
        {
            ModelStore.Plane = plane ?? new TransformationPlane();
            return true;
        }
    }

    public class TransformationPlane
    {
        /// <summary>The global plane.</summary>
        public TransformationPlane()
        {
            TransformationMatrixToGlobal = new Matrix();
            TransformationMatrixToLocal = new Matrix();
        }

        /// <summary>cs in GLOBAL coordinates; X is normalised, Y made orthogonal to X in the X-Y plane, Z = X x Y.</summary>
        public TransformationPlane(CoordinateSystem cs)
        {
            Vector x = cs.AxisX.GetNormal();
            if (x.GetLength() == 0) x = new Vector(1, 0, 0);
            Vector y = new Vector(cs.AxisY - x * cs.AxisY.Dot(x)).GetNormal();
            if (y.GetLength() == 0) y = Shapes.Perpendicular(x);
            TransformationMatrixToGlobal = Matrix.FromFrame(cs.Origin, x, y, x.Cross(y));
            TransformationMatrixToLocal = TransformationMatrixToGlobal.Inverse();
        }

        public Matrix TransformationMatrixToGlobal { get; }
        public Matrix TransformationMatrixToLocal { get; }
    }

    /// <summary>The process-wide model: global copies of the objects by id number, and the current work plane.</summary>
    internal static class ModelStore
    {
        private static readonly SortedDictionary<int, ModelObject> objects = new SortedDictionary<int, ModelObject>();
        private static int lastId;
        internal static TransformationPlane Plane = new TransformationPlane();

        internal static Matrix ToGlobal { get { return Plane.TransformationMatrixToGlobal; } }
        internal static Matrix ToLocal { get { return Plane.TransformationMatrixToLocal; } }

        internal static ModelObject Get(int id)
        {
            ModelObject o;
            return objects.TryGetValue(id, out o) ? o : null;
        }

        /// <summary>The stored copy of the caller's object (same id and type), or null.</summary>
        internal static ModelObject Stored(ModelObject o)
        {
            ModelObject s = o == null || o.Identifier == null ? null : Get(o.Identifier.ID);
            return s != null && s.GetType() == o.GetType() ? s : null;
        }

        internal static int Add(ModelObject stored)
        {
            int id = ++lastId;
            stored.Identifier = new Identifier(id);
            objects[id] = stored;
            return id;
        }

        internal static void Replace(int id, ModelObject stored)
        {
            stored.Identifier = new Identifier(id);
            objects[id] = stored;
        }

        /// <summary>A fresh object read from the model in the current plane.</summary>
        internal static ModelObject Select(int id)
        {
            ModelObject s = Get(id);
            if (s == null) return null;
            var o = (ModelObject)Activator.CreateInstance(s.GetType());
            o.Load(s, ToLocal);
            o.Identifier = new Identifier(id);
            return o;
        }

        internal static List<int> Ids() { return objects.Keys.ToList(); }
        internal static List<T> All<T>() where T : ModelObject { return objects.Values.OfType<T>().ToList(); }

        /// <summary>Removes the object, its cuts, rebars and welds, and its membership of assemblies
        /// (an assembly left empty goes too). Members of a deleted assembly stay, without assembly.</summary>
        internal static bool Delete(int id)
        {
            if (!objects.Remove(id)) return false;
            foreach (Assembly a in All<Assembly>())
                if (a.MemberIds.Remove(id) && a.MemberIds.Count == 0)
                    Delete(a.Identifier.ID);
            foreach (ModelObject o in objects.Values.ToList())
            {
                bool dependent = o is BooleanPart b && b.FatherId == id || o is SingleRebar r && r.FatherId == id
                    || o is Weld w && (w.MainId == id || w.SecondaryId == id);
                if (dependent) Delete(o.Identifier.ID);
            }
            return true;
        }

        /// <summary>Writes the stored points, transformed, into the caller's list: the objects already
        /// there are kept and updated in place (with a fresh chamfer copy), missing ones are added.</summary>
        internal static void LoadPoints(ArrayList target, ArrayList stored, Matrix m, bool contour)
        {
            for (int i = 0; i < stored.Count; i++)
            {
                var src = (Point)stored[i];
                Point t = m.Transform(src);
                var existing = i < target.Count ? target[i] as Point : null;
                if (existing == null || contour && !(existing is ContourPoint))
                {
                    existing = contour ? new ContourPoint() : new Point();
                    if (i < target.Count) target[i] = existing; else target.Add(existing);
                }
                existing.X = t.X; existing.Y = t.Y; existing.Z = t.Z;
                if (contour) ((ContourPoint)existing).Chamfer = ((ContourPoint)src).Chamfer.Clone();
            }
            if (target.Count > stored.Count) target.RemoveRange(stored.Count, target.Count - stored.Count);
        }
    }

    public abstract class ModelObject
    {
        public Identifier Identifier { get; set; } = new Identifier();

        /// <summary>Stores a new global copy (always a new object with a new id).</summary>
        public bool Insert()
        {
            ModelObject stored = ToStored(ModelStore.ToGlobal, null);
            if (stored == null) return false;
            Identifier = new Identifier(ModelStore.Add(stored));
            AfterStore(stored, true);
            return true;
        }

        public bool Modify()
        {
            ModelObject old = ModelStore.Stored(this);
            ModelObject stored = old == null ? null : ToStored(ModelStore.ToGlobal, old);
            if (stored == null) return false;
            ModelStore.Replace(old.Identifier.ID, stored);
            AfterStore(stored, false);
            return true;
        }

        /// <summary>False (never throws) for an object that is not in the model.</summary>
        public bool Delete()
        {
            ModelObject old = ModelStore.Stored(this);
            return old != null && ModelStore.Delete(old.Identifier.ID);
        }

        /// <summary>Re-reads this object from the model, in the current plane.</summary>
        public bool Select()
        {
            ModelObject stored = ModelStore.Stored(this);
            if (stored == null) return false;
            Load(stored, ModelStore.ToLocal);
            return true;
        }

        /// <summary>A deep copy in global coordinates (references kept as ids), or null if it cannot be stored.</summary>
        internal abstract ModelObject ToStored(Matrix toGlobal, ModelObject old);
        /// <summary>Updates this object from its stored copy.</summary>
        internal abstract void Load(ModelObject stored, Matrix toLocal);
        internal virtual void AfterStore(ModelObject stored, bool inserted) { }
    }

    public class Material
    {
        public string MaterialString { get; set; } = string.Empty;
        internal Material Clone() { return (Material)MemberwiseClone(); }
    }

    public class Profile
    {
        public string ProfileString { get; set; } = string.Empty;
        internal Profile Clone() { return (Profile)MemberwiseClone(); }
    }

    public class NumberingSeries
    {
        public string Prefix { get; set; } = string.Empty;
        public int StartNumber { get; set; } = 1;
        internal NumberingSeries Clone() { return (NumberingSeries)MemberwiseClone(); }
    }

    /// <summary>Moves a beam end along the beam axis by Dx.</summary>
    public class Offset
    {
        public double Dx { get; set; }
        internal Offset Clone() { return (Offset)MemberwiseClone(); }
    }

    /// <summary>Placement of a part about its reference line or contour (Depth along the work plane's Z,
    /// Plane sideways, Rotation of the profile about the beam axis in steps of 90 degrees).</summary>
    public class Position
    {
        public enum DepthEnum { MIDDLE, FRONT, BEHIND }
        public enum PlaneEnum { MIDDLE, LEFT, RIGHT }
        public enum RotationEnum { FRONT, TOP, BACK, BELOW }

        public DepthEnum Depth { get; set; }
        public double DepthOffset { get; set; }
        public PlaneEnum Plane { get; set; }
        public double PlaneOffset { get; set; }
        public RotationEnum Rotation { get; set; }
        public double RotationOffset { get; set; }
        internal Position Clone() { return (Position)MemberwiseClone(); }
    }

    public abstract class Part : ModelObject
    {
        public string Name { get; set; } = string.Empty;
        public string Class { get; set; } = string.Empty;
        public string Finish { get; set; } = string.Empty;
        public Material Material { get; set; } = new Material();
        public Profile Profile { get; set; } = new Profile();
        public Position Position { get; set; } = new Position();
        public NumberingSeries PartNumber { get; set; } = new NumberingSeries();
        public NumberingSeries AssemblyNumber { get; set; } = new NumberingSeries();
        private Dictionary<string, string> userProperties = new Dictionary<string, string>();

        /// <summary>Stored copies: the work plane's Z (global) at insertion; it orients Depth.</summary>
        internal Vector RefZ;

        public bool SetUserProperty(string name, string value)
        {
            userProperties[name] = value ?? string.Empty;
            return true;
        }

        public bool GetUserProperty(string name, ref string value)
        {
            string v;
            if (!userProperties.TryGetValue(name, out v)) return false;
            value = v;
            return true;
        }

        public Solid GetSolid() { return GetSolid(Solid.SolidCreationTypeEnum.NORMAL); }

        /// <summary>The polyhedron in the current plane; every creation type gives the same one (cuts are recorded, not subtracted).</summary>
        public Solid GetSolid(Solid.SolidCreationTypeEnum type)
        {
            Part g = GlobalCopy();
            return new Solid(g.Shape(), ModelStore.ToLocal, g.Identifier.ID);
        }

        /// <summary>A fresh coordinate system of the part in the current plane.</summary>
        public CoordinateSystem GetCoordinateSystem()
        {
            Point o; Vector x, y;
            GlobalCopy().Frame(out o, out x, out y);
            Matrix m = ModelStore.ToLocal;
            return new CoordinateSystem(m.Transform(o), m.TransformVector(x), m.TransformVector(y));
        }

        /// <summary>The assembly holding this part, or null (not in the model, or its assembly was deleted).</summary>
        public Assembly GetAssembly()
        {
            ModelObject s = ModelStore.Stored(this);
            Assembly a = s == null ? null : ModelStore.All<Assembly>().FirstOrDefault(x => x.MemberIds.Contains(s.Identifier.ID));
            return a == null ? null : (Assembly)ModelStore.Select(a.Identifier.ID);
        }

        /// <summary>The boolean parts (cuts) whose father is this part.</summary>
        public List<BooleanPart> GetBooleans()
        {
            ModelObject s = ModelStore.Stored(this);
            if (s == null) return new List<BooleanPart>();
            return ModelStore.All<BooleanPart>().Where(b => b.FatherId == s.Identifier.ID)
                .Select(b => (BooleanPart)ModelStore.Select(b.Identifier.ID)).ToList();
        }

        /// <summary>The stored copy if this part is in the model, else its own data read in the current plane.</summary>
        internal Part GlobalCopy()
        {
            var stored = (Part)ModelStore.Stored(this);
            if (stored != null) return stored;
            Part c = CopyTransformed(ModelStore.ToGlobal);
            c.RefZ = c.RefZ ?? ModelStore.ToGlobal.TransformVector(new Vector(0, 0, 1));
            return c;
        }

        internal override ModelObject ToStored(Matrix toGlobal, ModelObject old)
        {
            if (!IsValid()) return null;
            Part s = CopyTransformed(toGlobal);
            s.RefZ = old is Part p ? p.RefZ : toGlobal.TransformVector(new Vector(0, 0, 1));
            return s;
        }

        internal override void Load(ModelObject stored, Matrix toLocal)
        {
            var s = (Part)stored;
            s.CopyPartFields(this);
            LoadGeometry(s, toLocal);
        }

        /// <summary>Inserting a part gives it its own assembly.</summary>
        internal override void AfterStore(ModelObject stored, bool inserted)
        {
            if (!inserted) return;
            var a = new Assembly { AssemblyNumber = AssemblyNumber.Clone() };
            a.MemberIds.Add(stored.Identifier.ID);
            ModelStore.Add(a);
        }

        internal void CopyPartFields(Part to)
        {
            to.Name = Name; to.Class = Class; to.Finish = Finish;
            to.Material = Material.Clone(); to.Profile = Profile.Clone(); to.Position = Position.Clone();
            to.PartNumber = PartNumber.Clone(); to.AssemblyNumber = AssemblyNumber.Clone();
            to.userProperties = new Dictionary<string, string>(userProperties);
        }

        /// <summary>A new part of the same type: deep copy, points (and RefZ) transformed by m, no id.</summary>
        internal abstract Part CopyTransformed(Matrix m);
        internal abstract void LoadGeometry(Part stored, Matrix toLocal);
        internal abstract bool IsValid();
        /// <summary>The polyhedron of a global copy.</summary>
        internal abstract Shape Shape();
        internal abstract void Frame(out Point origin, out Vector axisX, out Vector axisY);

        protected T CopyBase<T>(Matrix m) where T : Part, new()
        {
            var c = new T();
            CopyPartFields(c);
            c.RefZ = RefZ == null ? null : m.TransformVector(RefZ);
            return c;
        }
    }

    public class Beam : Part
    {
        public Point StartPoint { get; set; } = new Point();
        public Point EndPoint { get; set; } = new Point();
        public Offset StartPointOffset { get; set; } = new Offset();
        public Offset EndPointOffset { get; set; } = new Offset();

        internal override bool IsValid()
        {
            return StartPoint != null && EndPoint != null && Distance.PointToPoint(StartPoint, EndPoint) > 1e-9;
        }

        internal override Part CopyTransformed(Matrix m)
        {
            var c = CopyBase<Beam>(m);
            c.StartPoint = m.Transform(StartPoint);
            c.EndPoint = m.Transform(EndPoint);
            c.StartPointOffset = StartPointOffset.Clone();
            c.EndPointOffset = EndPointOffset.Clone();
            return c;
        }

        internal override void LoadGeometry(Part stored, Matrix toLocal)
        {
            var s = (Beam)stored;
            StartPoint = StartPoint ?? new Point();
            EndPoint = EndPoint ?? new Point();
            toLocal.TransformInPlace(CopyInto(StartPoint, s.StartPoint));
            toLocal.TransformInPlace(CopyInto(EndPoint, s.EndPoint));
            StartPointOffset = s.StartPointOffset.Clone();
            EndPointOffset = s.EndPointOffset.Clone();
        }

        private static Point CopyInto(Point target, Point source)
        {
            target.X = source.X; target.Y = source.Y; target.Z = source.Z;
            return target;
        }

        internal override Shape Shape() { return Shapes.Beam(this); }

        internal override void Frame(out Point origin, out Vector axisX, out Vector axisY)
        {
            Shapes.BeamAxes(this, out axisX, out _, out _, out axisY);
            origin = new Point(StartPoint);
        }
    }

    public class ContourPlate : Part
    {
        public Contour Contour { get; set; } = new Contour();

        public bool AddContourPoint(ContourPoint p)
        {
            Contour.AddContourPoint(p);
            return true;
        }

        internal override bool IsValid()
        {
            return Contour != null && Contour.ContourPoints.OfType<Point>().Count() >= 3
                && Shapes.Distinct(Contour.ContourPoints.OfType<Point>().ToList()).Count >= 3;
        }

        internal override Part CopyTransformed(Matrix m)
        {
            var c = CopyBase<ContourPlate>(m);
            foreach (Point p in Contour.ContourPoints.OfType<Point>())
                c.Contour.AddContourPoint(new ContourPoint(m.Transform(p), (p as ContourPoint)?.Chamfer?.Clone()));
            return c;
        }

        internal override void LoadGeometry(Part stored, Matrix toLocal)
        {
            Contour = Contour ?? new Contour();
            Contour.ContourPoints = Contour.ContourPoints ?? new ArrayList();
            ModelStore.LoadPoints(Contour.ContourPoints, ((ContourPlate)stored).Contour.ContourPoints, toLocal, true);
        }

        internal override Shape Shape() { return Shapes.Plate(this); }

        /// <summary>Origin at the first contour point, X toward the second, Y in the plate's plane.</summary>
        internal override void Frame(out Point origin, out Vector axisX, out Vector axisY)
        {
            Vector z = Shapes.PlateNormal(this, out _);
            var pts = Shapes.Distinct(Contour.ContourPoints.OfType<Point>().ToList());
            origin = pts.Count > 0 ? new Point(pts[0]) : new Point();
            Vector x = pts.Count > 1 ? new Vector(pts[1] - pts[0]) : new Vector(1, 0, 0);
            axisX = new Vector(x - z * x.Dot(z)).GetNormal();
            if (axisX.GetLength() == 0) axisX = Shapes.Perpendicular(z);
            axisY = z.Cross(axisX);
        }
    }

    /// <summary>A plate made of the pieces it was created from (see Operation.CreateBentPlateByParts).</summary>
    public class BentPlate : Part
    {
        internal List<Part> Pieces = new List<Part>();

        internal override bool IsValid() { return Pieces.Count > 0 && Pieces.All(p => p.IsValid()); }

        internal override Part CopyTransformed(Matrix m)
        {
            var c = CopyBase<BentPlate>(m);
            c.Pieces = Pieces.Select(p => p.CopyTransformed(m)).ToList();
            return c;
        }

        internal override void LoadGeometry(Part stored, Matrix toLocal)
        {
            Pieces = ((BentPlate)stored).Pieces.Select(p => p.CopyTransformed(toLocal)).ToList();
        }

        internal override Shape Shape()
        {
            var s = new Shape();
            foreach (Part p in Pieces) s.Add(p.Shape());
            return s;
        }

        internal override void Frame(out Point origin, out Vector axisX, out Vector axisY)
        {
            Pieces[0].Frame(out origin, out axisX, out axisY);
        }
    }

    public class Contour
    {
        public ArrayList ContourPoints { get; set; } = new ArrayList();
        public void AddContourPoint(ContourPoint p) { ContourPoints.Add(p); }
    }

    public class ContourPoint : Point
    {
        public ContourPoint() { }
        /// <summary>Copies the coordinates of p; keeps the chamfer given (a null one becomes a default chamfer).</summary>
        public ContourPoint(Point p, Chamfer c) : base(p) { Chamfer = c ?? new Chamfer(); }
        public Chamfer Chamfer { get; set; } = new Chamfer();
    }

    /// <summary>DZ1 / DZ2 shift the top / bottom surface of a plate at its contour point (they shape the solid; X, Y and Type do not cut it).</summary>
    public class Chamfer
    {
        public enum ChamferTypeEnum { CHAMFER_NONE = 0 }

        public Chamfer() { }
        public Chamfer(double x, double y, ChamferTypeEnum type) { X = x; Y = y; Type = type; }

        public double X { get; set; }
        public double Y { get; set; }
        public double DZ1 { get; set; }
        public double DZ2 { get; set; }
        public ChamferTypeEnum Type { get; set; }
        internal Chamfer Clone() { return (Chamfer)MemberwiseClone(); }
    }

    public class Polygon
    {
        public ArrayList Points { get; set; } = new ArrayList();
    }

    /// <summary>Parts and sub-assemblies; a part belongs to one assembly.</summary>
    public class Assembly : ModelObject
    {
        public NumberingSeries AssemblyNumber { get; set; } = new NumberingSeries();
        /// <summary>The members: as added, or as read from the model (fresh objects, in the order they joined).</summary>
        public List<ModelObject> Members { get; } = new List<ModelObject>();
        internal List<int> MemberIds = new List<int>();

        public bool Add(ModelObject o)
        {
            if (o == null || Members.Contains(o)) return false;
            Members.Add(o);
            return true;
        }

        internal override ModelObject ToStored(Matrix toGlobal, ModelObject old)
        {
            int self = old?.Identifier.ID ?? 0;
            var s = new Assembly { AssemblyNumber = AssemblyNumber.Clone() };
            foreach (ModelObject m in Members)
            {
                ModelObject sm = ModelStore.Stored(m);
                if (sm == null || !(sm is Part || sm is Assembly)) continue;
                int id = sm.Identifier.ID;
                if (id != self && !s.MemberIds.Contains(id) && !(sm is Assembly a && a.Contains(self)))
                    s.MemberIds.Add(id);
            }
            return s.MemberIds.Count > 0 ? s : null;
        }

        /// <summary>True if the (stored) assembly holds id, directly or in a sub-assembly.</summary>
        private bool Contains(int id)
        {
            return MemberIds.Contains(id) || MemberIds.Select(ModelStore.Get).OfType<Assembly>().Any(a => a.Contains(id));
        }

        internal override void Load(ModelObject stored, Matrix toLocal)
        {
            var s = (Assembly)stored;
            AssemblyNumber = s.AssemblyNumber.Clone();
            Members.Clear();
            Members.AddRange(s.MemberIds.Select(ModelStore.Select).Where(o => o != null));
        }

        /// <summary>The members leave their former assemblies; one left empty is deleted.</summary>
        internal override void AfterStore(ModelObject stored, bool inserted)
        {
            int self = stored.Identifier.ID;
            foreach (int id in ((Assembly)stored).MemberIds)
                foreach (Assembly other in ModelStore.All<Assembly>())
                    if (other.Identifier.ID != self && other.MemberIds.Remove(id) && other.MemberIds.Count == 0)
                        ModelStore.Delete(other.Identifier.ID);
        }
    }

    public class Weld : ModelObject
    {
        public ModelObject MainObject { get; set; }
        public ModelObject SecondaryObject { get; set; }
        public bool ShopWeld { get; set; }
        internal int MainId, SecondaryId;

        /// <summary>Both welded objects must be in the model.</summary>
        internal override ModelObject ToStored(Matrix toGlobal, ModelObject old)
        {
            ModelObject main = ModelStore.Stored(MainObject), secondary = ModelStore.Stored(SecondaryObject);
            if (main == null || secondary == null) return null;
            return new Weld { MainId = main.Identifier.ID, SecondaryId = secondary.Identifier.ID, ShopWeld = ShopWeld };
        }

        internal override void Load(ModelObject stored, Matrix toLocal)
        {
            var s = (Weld)stored;
            MainObject = ModelStore.Select(s.MainId);
            SecondaryObject = ModelStore.Select(s.SecondaryId);
            ShopWeld = s.ShopWeld;
        }
    }

    /// <summary>A cut of its Father by its own copy of the operative part (recorded, not subtracted; see Part.GetBooleans).</summary>
    public class BooleanPart : ModelObject
    {
        public ModelObject Father { get; set; }
        public Part OperativePart { get; set; }
        internal int FatherId;

        public bool SetOperativePart(Part p)
        {
            OperativePart = p;
            return p != null;
        }

        internal override ModelObject ToStored(Matrix toGlobal, ModelObject old)
        {
            ModelObject father = ModelStore.Stored(Father);
            if (!(father is Part) || OperativePart == null) return null;
            var op = (Part)OperativePart.ToStored(toGlobal, ModelStore.Stored(OperativePart));
            if (op == null) return null;
            op.Identifier = new Identifier();
            return new BooleanPart { FatherId = father.Identifier.ID, OperativePart = op };
        }

        internal override void Load(ModelObject stored, Matrix toLocal)
        {
            var s = (BooleanPart)stored;
            Father = ModelStore.Select(s.FatherId);
            OperativePart = s.OperativePart.CopyTransformed(toLocal);
        }
    }

    public class SingleRebar : ModelObject
    {
        public ModelObject Father { get; set; }
        public Polygon Polygon { get; set; } = new Polygon();
        public ArrayList RadiusValues { get; set; } = new ArrayList();
        public string Name { get; set; } = string.Empty;
        public string Size { get; set; } = string.Empty;
        public string Grade { get; set; } = string.Empty;
        public int Class { get; set; }
        internal int FatherId;

        /// <summary>Needs a father in the model and at least two points.</summary>
        internal override ModelObject ToStored(Matrix toGlobal, ModelObject old)
        {
            ModelObject father = ModelStore.Stored(Father);
            var pts = Polygon?.Points?.OfType<Point>().ToList();
            if (father == null || pts == null || pts.Count < 2) return null;
            var s = new SingleRebar
            {
                FatherId = father.Identifier.ID, RadiusValues = new ArrayList(RadiusValues ?? new ArrayList()),
                Name = Name, Size = Size, Grade = Grade, Class = Class,
            };
            s.Polygon.Points.AddRange(pts.Select(toGlobal.Transform).ToList());
            return s;
        }

        internal override void Load(ModelObject stored, Matrix toLocal)
        {
            var s = (SingleRebar)stored;
            Father = ModelStore.Select(s.FatherId);
            Polygon = Polygon ?? new Polygon();
            Polygon.Points = Polygon.Points ?? new ArrayList();
            ModelStore.LoadPoints(Polygon.Points, s.Polygon.Points, toLocal, false);
            RadiusValues = new ArrayList(s.RadiusValues);
            Name = s.Name; Size = s.Size; Grade = s.Grade; Class = s.Class;
        }
    }

    public class ModelObjectSelector
    {
        /// <summary>Every object in the model (by id number), read in the current plane as it is reached.</summary>
        public ModelObjectEnumerator GetAllObjects() { return new ModelObjectEnumerator(ModelStore.Ids()); }
    }

    public class ModelObjectEnumerator : IEnumerator, IEnumerable
    {
        private readonly List<int> ids;
        private int index = -1;

        internal ModelObjectEnumerator(List<int> ids) { this.ids = ids; }

        public ModelObject Current { get; private set; }
        object IEnumerator.Current { get { return Current; } }

        public bool MoveNext()
        {
            while (++index < ids.Count)
            {
                Current = ModelStore.Select(ids[index]);
                if (Current != null) return true;
            }
            Current = null;
            return false;
        }

        public void Reset() { index = -1; Current = null; }
        public IEnumerator GetEnumerator() { return this; }
    }
}

namespace Tekla.Structures.Model.Operations
{
    using Tekla.Structures.Model;

    public static class Operation
    {
        /// <summary>A new inserted bent plate with the properties of a and the geometry of both (a bent
        /// plate given keeps its pieces); a and b leave the model.</summary>
        public static BentPlate CreateBentPlateByParts(Part a, Part b)
        {
            if (a == null || b == null) return null;
            var plate = new BentPlate();
            a.CopyPartFields(plate);
            foreach (Part p in new[] { a, b })
            {
                Part g = p.GlobalCopy();
                var pieces = g is BentPlate bent ? bent.Pieces : new List<Part> { g };
                plate.Pieces.AddRange(pieces.Select(x => x.CopyTransformed(ModelStore.ToLocal)));
            }
            if (!plate.IsValid()) return null;
            a.Delete();
            b.Delete();
            return plate.Insert() ? plate : null;
        }
    }
}

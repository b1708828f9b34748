using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using TSM = Tekla.Structures.Model;

namespace cs_net_lib.Extensions
{
   /// <summary>Extension methods for host types.</summary>
   public static class Extensions
   {
      /// <summary>Radians to degrees.</summary>
      public static double ToDegree(this double radians)
      {
         return radians * Constants.RAD_TO_DEG;
      }

      /// <summary>A polygon whose points are the list's point objects.</summary>
      public static TSM.Polygon ToPolygon(this List<Point> points)
      {
         var polygon = new TSM.Polygon();
         if (polygon.Points == null)
            polygon.Points = new ArrayList();
         polygon.Points.AddRange(points);
         return polygon;
      }

      /// <summary>The points of the list (same objects), as a typed list.</summary>
      public static List<Point> ToPointList(this ArrayList points)
      {
         return points == null ? new List<Point>() : points.OfType<Point>().ToList();
      }

      /// <summary>One list of vertex points per loop of each face of the solid.</summary>
      public static List<List<Point>> GetSolidFacesPoints(TSM.Solid solid)
      {
         return Intersect.PlaneSolidIntersect.ReadFaces(solid).SelectMany(face => face).ToList();
      }

      /// <summary>
      /// A deep, uninserted copy: values, points, polygons and lists are copied; references to
      /// other model objects (such as Father) are kept; the Identifier is not copied.
      /// </summary>
      public static T CloneObject<T>(this T source) where T : TSM.ModelObject
      {
         if (source == null)
            return null;
         var copy = (T)Activator.CreateInstance(source.GetType());
         CopyMembers(source, copy, 0);
         return copy;
      }

      /// <summary>A deep copy of a value holder such as a Profile, Position or Chamfer.</summary>
      internal static T CopyValues<T>(T source) where T : class
      {
         return (T)Copy(source, 0);
      }

      static object Copy(object value, int depth)
      {
         if (value == null || depth > 8 || value is string || value.GetType().IsValueType
            || value is TSM.ModelObject || value is Identifier)
            return value;
         if (value is ArrayList list)
         {
            var listCopy = new ArrayList(list.Count);
            foreach (object item in list)
               listCopy.Add(Copy(item, depth + 1));
            return listCopy;
         }
         ConstructorInfo ctor = value.GetType().GetConstructor(Type.EmptyTypes);
         if (ctor == null || value is IEnumerable)
            return value;
         object copy = ctor.Invoke(null);
         CopyMembers(value, copy, depth);
         return copy;
      }

      static void CopyMembers(object source, object copy, int depth)
      {
         foreach (PropertyInfo property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
         {
            if (property.Name == "Identifier" || !property.CanRead || property.GetSetMethod() == null
               || property.GetIndexParameters().Length > 0)
               continue;
            property.SetValue(copy, Copy(property.GetValue(source, null), depth + 1), null);
         }
         foreach (FieldInfo field in source.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
         {
            if (!field.IsInitOnly)
               field.SetValue(copy, Copy(field.GetValue(source), depth + 1));
         }
      }
   }
}

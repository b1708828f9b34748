using System;

namespace cs_net_lib
{
   /// <summary>
   /// Tolerant comparisons of doubles. The pairs are exact complements: LT is !GE, GT is !LE,
   /// NE is !EQ and NZ is !ZR.
   /// </summary>
   public static class Compare
   {
      /// <summary>The tolerance; it only absorbs floating-point noise.</summary>
      public const double EPS = 0.001;

      public static bool EQ(double a, double b) { return Math.Abs(a - b) <= EPS; }
      public static bool NE(double a, double b) { return !EQ(a, b); }
      public static bool LE(double a, double b) { return a <= b + EPS; }
      public static bool GT(double a, double b) { return !LE(a, b); }
      public static bool GE(double a, double b) { return a >= b - EPS; }
      public static bool LT(double a, double b) { return !GE(a, b); }
      public static bool ZR(double a) { return Math.Abs(a) <= EPS; }
      public static bool NZ(double a) { return !ZR(a); }
   }
}

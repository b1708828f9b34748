using System;
using System.Reflection;

namespace cs_net_lib
{
   /// <summary>Shared constants.</summary>
   public static class Constants
   {
      /// <summary>The value the host leaves in an unset int or double attribute.</summary>
      public const int DEF = int.MinValue;
      /// <summary>The value the host leaves in an unset string attribute.</summary>
      public const string DEF_STR = "";
      public const double DEG_TO_RAD = Math.PI / 180.0;
      public const double RAD_TO_DEG = 180.0 / Math.PI;

      /// <summary>The version shown in the dialog: that of the plug-in assembly this library is built into.</summary>
      public static string GetProtectedVersion()
      {
         Version version = Assembly.GetExecutingAssembly().GetName().Version ?? new Version(0, 0);
         return version.ToString();
      }
   }
}

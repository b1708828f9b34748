using System;
using LicenceServerStandIn;

namespace cs_net_lib
{
   /// <summary>The licence check: asks the licence server for permission to run.</summary>
   public class Security
   {
      static readonly Security _instance = new Security();

      Security() { }

      /// <summary>The single instance.</summary>
      public static Security GetInstance() { return _instance; }

      /// <summary>The program name sent to the licence server.</summary>
      public string SecretProgramNameString { get; set; }

      /// <summary>The version sent to the licence server.</summary>
      public string SecretVersionNumberString { get; set; }

      /// <summary>
      /// Asks the licence server for permission. When it is refused and showMessage is set, the
      /// user is told so on the error output (this never blocks a run).
      /// </summary>
      public bool ObtainPermission(bool showMessage)
      {
         bool granted = new LicenceServer().Request(SecretProgramNameString, SecretVersionNumberString);
         if (!granted && showMessage)
            Console.Error.WriteLine("No licence: the licence server refused permission for {0} {1}; nothing was created.",
               SecretProgramNameString, SecretVersionNumberString);
         return granted;
      }
   }
}

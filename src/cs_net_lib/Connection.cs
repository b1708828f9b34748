using TSM = Tekla.Structures.Model;

namespace cs_net_lib
{
   /// <summary>Connection helpers.</summary>
   public static class Connection
   {
      /// <summary>Welds secondary to main with the given weld's settings and inserts it.</summary>
      public static bool CreateWeld(TSM.ModelObject main, TSM.ModelObject secondary, TSM.Weld weld)
      {
         if (main == null || secondary == null)
            return false;
         if (weld == null)
            weld = new TSM.Weld();
         weld.MainObject = main;
         weld.SecondaryObject = secondary;
         return weld.Insert();
      }
   }
}

using System.Collections.Generic;
using System.Globalization;

namespace cs_net_lib
{
   /// <summary>Parsing of dialog input.</summary>
   public class Input
   {
      /// <summary>
      /// Appends the numbers of a list such as "100 2*250;300,50" (separators: spaces, commas,
      /// semicolons; "n*value" repeats value n times; invariant culture). Text that is not such
      /// a list leaves values unchanged and returns false.
      /// </summary>
      public static bool ParseFloatList(string text, ref List<double> values)
      {
         if (string.IsNullOrWhiteSpace(text))
            return false;
         var parsed = new List<double>();
         foreach (string token in text.Split(new[] { ' ', '\t', ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries))
         {
            string[] parts = token.Split('*');
            double value;
            int count = 1;
            if (parts.Length > 2
               || parts.Length == 2 && (!int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out count) || count < 0)
               || !double.TryParse(parts[parts.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out value)
               || double.IsNaN(value) || double.IsInfinity(value))
               return false;
            for (int i = 0; i < count; i++)
               parsed.Add(value);
         }
         if (values == null)
            values = new List<double>();
         values.AddRange(parsed);
         return true;
      }
   }
}

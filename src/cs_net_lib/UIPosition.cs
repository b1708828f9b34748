using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace cs_net_lib
{
   /// <summary>Keeps a dialog's position between openings (per form type, for the session).</summary>
   public class UIPosition
   {
      static readonly Dictionary<Type, Point> _positions = new Dictionary<Type, Point>();

      /// <summary>Restores the form's last position on Load and saves it on FormClosing; with keep false it does nothing.</summary>
      public UIPosition(Form form, bool keep)
      {
         if (form == null || !keep)
            return;
         form.Load += (sender, e) => Restore(form);
         form.FormClosing += (sender, e) =>
         {
            if (form.WindowState == FormWindowState.Normal)
               _positions[form.GetType()] = form.Location;
         };
      }

      static void Restore(Form form)
      {
         Point position;
         if (!_positions.TryGetValue(form.GetType(), out position))
            return;
         var bounds = new Rectangle(position, form.Size);
         if (!Screen.AllScreens.Any(s => s.WorkingArea.IntersectsWith(bounds)))
            return;
         form.StartPosition = FormStartPosition.Manual;
         form.Location = position;
      }
   }
}

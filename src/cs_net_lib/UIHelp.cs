using System.Windows.Forms;
using Tekla.Structures.Dialog.UIControls;

namespace cs_net_lib
{
   /// <summary>Shows the dialog's help file on F1, when the help file exists.</summary>
   public class UIHelp
   {
      /// <summary>
      /// Looks for the help file helpName (or with .chm, .htm, .html) next to the assembly or in
      /// the working folder and hooks it to F1 through the help provider (or the form's keys).
      /// </summary>
      public UIHelp(Form form, HelpProvider helpProvider, SaveLoad saveLoad, string helpName)
      {
         string file = CSLocalization.FindFile(helpName, ".chm", ".htm", ".html");
         if (form == null || file == null)
            return;
         if (helpProvider != null)
         {
            helpProvider.HelpNamespace = file;
            helpProvider.SetHelpNavigator(form, HelpNavigator.TableOfContents);
            helpProvider.SetShowHelp(form, true);
            return;
         }
         form.KeyPreview = true;
         form.KeyDown += (sender, e) =>
         {
            if (e.KeyCode != Keys.F1)
               return;
            Help.ShowHelp(form, file);
            e.Handled = true;
         };
      }
   }
}

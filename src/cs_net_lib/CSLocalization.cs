using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace cs_net_lib
{
   /// <summary>
   /// Texts from a localisation file: plain "key=text" lines in a file named name or name.txt,
   /// next to the assembly or in the working folder. Without a file every key stands for itself.
   /// </summary>
   public class CSLocalization
   {
      readonly Dictionary<string, string> _texts = new Dictionary<string, string>(StringComparer.Ordinal);

      public CSLocalization(string name)
      {
         string file = FindFile(name, ".txt");
         if (file == null)
            return;
         foreach (string line in File.ReadAllLines(file))
         {
            int at = line.IndexOf('=');
            if (at <= 0 || line.TrimStart().StartsWith("#"))
               continue;
            _texts[line.Substring(0, at).Trim()] = line.Substring(at + 1).Replace("\\n", Environment.NewLine);
         }
      }

      /// <summary>The key's text, or the key itself.</summary>
      public string GetText(string key)
      {
         string text;
         return key != null && _texts.TryGetValue(key, out text) ? text : key;
      }

      /// <summary>Sets the texts of the form and its controls (recursively) that the file names by control Name.</summary>
      public void Localize(Control form)
      {
         if (form == null)
            return;
         string text;
         if (!string.IsNullOrEmpty(form.Name) && _texts.TryGetValue(form.Name, out text))
            form.Text = text;
         foreach (Control control in form.Controls)
            Localize(control);
      }

      /// <summary>The first existing file of that name (or name + extension) next to the assembly or in the working folder.</summary>
      internal static string FindFile(string name, params string[] extensions)
      {
         if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            return null;
         var folders = new List<string>();
         try { folders.Add(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)); }
         catch (Exception) { }
         folders.Add(Environment.CurrentDirectory);
         foreach (string folder in folders)
         {
            if (string.IsNullOrEmpty(folder))
               continue;
            string path = Path.Combine(folder, name);
            if (File.Exists(path))
               return path;
            foreach (string extension in extensions)
            {
               if (File.Exists(path + extension))
                  return path + extension;
            }
         }
         return null;
      }
   }
}

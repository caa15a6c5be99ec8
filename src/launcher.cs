/*
 * Starts the real application on behalf of a file association: it finds the executable from a
 * per-user registry value or a text file beside this launcher, forwards only accepted file paths,
 * and shows any failure in a message box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

class Launcher {
  [STAThread]
  static void Main(string[] args) {
    try {
      string target = null;
      using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\PDFAlfred\\Installation")) {
        if (key != null) { target = key.GetValue("Executable") as string; }
      }
      // Falls back when the registry value is missing, blank or points to a file that no longer
      // exists.
      if (string.IsNullOrWhiteSpace(target) || !File.Exists(target)) {
        target = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "application.txt")).Trim();
      }
      if (!File.Exists(target)) throw new Exception("Le dossier PDF Alfred a été déplacé. Ouvrez la version portable puis cliquez sur Définir comme lecteur PDF par défaut pour réparer le lien.");
      var forwarded = "";
      // Only rooted paths ending in .pdf, .alfred or .json survive, each quoted, so args C:\a
      // b.pdf and x.txt give " \"C:\a b.pdf\"".
      foreach (var item in args) if (Path.IsPathRooted(item) && (Path.GetExtension(item).Equals(".pdf", StringComparison.OrdinalIgnoreCase) || Path.GetExtension(item).Equals(".alfred", StringComparison.OrdinalIgnoreCase) || Path.GetExtension(item).Equals(".json", StringComparison.OrdinalIgnoreCase))) forwarded += " \"" + item + "\"";
      var info = new ProcessStartInfo(target, forwarded);
      info.UseShellExecute = false;
      // Runs the target from its own folder rather than this launcher's.
      info.WorkingDirectory = Path.GetDirectoryName(target);
      Process.Start(info);
    } catch (Exception error) { MessageBox.Show(error.Message, "PDF Alfred", MessageBoxButtons.OK, MessageBoxIcon.Information); }
  }
}

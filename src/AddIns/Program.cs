using System;
using System.IO;
using ArcGIS.Desktop.AddIns.Internal;

namespace ArcGIS.Desktop.AddIns
{
  /// <summary>
  /// Starts the installer dialog for the archive named on the command line.
  /// </summary>
  internal static class Program
  {
    /// <summary>
    /// args[0] is the archive; an optional args[1] is an RTF licence file that the dialog shows.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
      RegistrationHandler handler = new RegistrationHandler(args[0]);
      string eulaText = args.Length > 1 ? File.ReadAllText(args[1]) : null;
      if (new MainDlg(handler, eulaText).ShowDialog() == true)
        handler.Register();
    }
  }
}

/*
 * Checks and writes autostart entries under the machine-wide Run key in the registry.
 */
using Microsoft.Win32;

namespace SimpleGuiUpdater
{
 internal static class RegistryUpdate
 {
  private const string Run = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

  public static bool IsStartupAccessible
  {
   get
   {
    try
    {
     // CreateSubKey needs write access and throws without it. The catch turns that into false.
     Registry.LocalMachine.CreateSubKey(Run).Close();
     return true;
    }
    catch
    {
     return false;
    }
   }
  }

  public static bool IsRegisteredStartupItem(string name) => Registry.LocalMachine.OpenSubKey(Run)?.GetValue(name) != null;

  public static void RegisterStartupItem(string name, string path)
  {
   using (var key = Registry.LocalMachine.CreateSubKey(Run))
    key.SetValue(name, "\"" + path + "\"");
  }
 }
}

/*
 * Replaces individual files under a base path with downloads from a base URI and keeps a .bak copy
 * of each replaced file. The copies can be restored by a rollback or removed by a cleanup. It also
 * records the installed version in the running executable's configuration file.
 */
using cybevo.StringLogger;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;

namespace SimpleGuiUpdater
{
 internal class FileUpdate
 {
  private WebClient www;
  private string baseURI, basepath;

  public FileUpdate(WebClient www, string baseURI, string basepath) => (this.www, this.baseURI, this.basepath) = (www, baseURI, basepath);

  public bool Update(FileItem file)
  {
   var path = Path.Combine(basepath, file.Name);
   try
   {
    // File.Move fails if a .bak already exists, so earlier backups must be cleaned up first. The
    // failure is logged and returns false.
    if (File.Exists(path))
     File.Move(path, path + ".bak");
    www.DownloadFile(baseURI + "/" + file.Name, path);
    return true;
   }
   catch (Exception ex)
   {
    Logger.Error("{0}: {1}", file.Name, ex.Message);
    return false;
   }
  }

  public bool Rollback(IEnumerable<FileItem> files)
  {
   try
   {
    // Only files that have a backup are restored. Newly added files stay as downloaded, and the
    // .bak copies remain for Cleanup.
    foreach (var path in files.Select(file => Path.Combine(basepath, file.Name)).Where(path => File.Exists(path + ".bak")))
     File.Copy(path + ".bak", path, true);
    return true;
   }
   catch (Exception ex)
   {
    Logger.Error(ex.Message);
    return false;
   }
  }

  /// <summary>
  /// This searches only the top level of basepath. Each failed delete is logged and does not stop
  /// the rest.
  /// </summary>
  public void Cleanup() => Directory.GetFiles(basepath, "*.bak").ToList().ForEach(DeleteFile);

  public void DeleteFile(string path)
  {
   try
   {
    File.Delete(path);
   }
   catch (Exception ex)
   {
    Logger.Error(ex.Message);
   }
  }

  public void UpdateVersionInfo(string version)
  {
   // Removing and re-adding the key leaves a single "version" entry, which is then saved to the
   // executable's .config file.
   var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
   config.AppSettings.Settings.Remove("version");
   config.AppSettings.Settings.Add("version", version);
   config.Save();
  }
 }
}

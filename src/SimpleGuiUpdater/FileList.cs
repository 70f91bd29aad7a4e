/*
 * Downloads a pipe-separated manifest and sorts its entries against files under a local base path.
 * Each line yields a file entry, and the flags in the third field route it into the lists for
 * deletion, changed files, startup registration, certificates and executables. Any failure,
 * including the download itself, is logged and returns null instead of a partial list.
 */
using cybevo.Checksum;
using cybevo.StringLogger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace SimpleGuiUpdater
{
 internal class FileItem
 {
  public string Name;
  public bool ExistsLocal, KeepIfExists, RegisterToStartup, IsCertificate;
 }

 internal class FileList
 {
  public List<FileItem> ChangedFiles = new List<FileItem>();
  public List<string> StartupFiles = new List<string>(), Certificates = new List<string>(), ToDelete = new List<string>();
  public Dictionary<string, string> Executables = new Dictionary<string, string>();

  public static FileList Load(WebClient www, string uri, IChecksumString checksum, string basepath)
  {
   try
   {
    var list = new FileList();
    foreach (var line in www.DownloadString(uri).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
    {
     // Appending three pipes guarantees that fields 0 to 3 exist. For example, "d||delete" splits
     // into "d", "", "delete", "", "", "".
     var field = (line + "|||").Split('|');
     var path = Path.Combine(basepath, field[0]);
     var file = new FileItem { Name = field[0], ExistsLocal = File.Exists(path), KeepIfExists = field[2].Contains("keep"), RegisterToStartup = field[2].Contains("startup"), IsCertificate = field[2].Contains("cert") };
     // Delete entries skip every other check, so a deleted name is never also queued as changed.
     if (field[2].Contains("delete"))
     {
      list.ToDelete.Add(file.Name);
      continue;
     }
     // && binds tighter than ||, so a file is changed if it is missing locally, or if it is not
     // marked keep and its checksum differs case-insensitively. An existing kept file is never
     // hashed.
     if (!file.ExistsLocal || !file.KeepIfExists && !checksum.GetChecksum(path).Equals(field[1], StringComparison.OrdinalIgnoreCase))
      list.ChangedFiles.Add(file);
     if (file.RegisterToStartup)
      list.StartupFiles.Add(file.Name);
     if (file.IsCertificate)
      list.Certificates.Add(file.Name);
     if (field[2].Contains("exec"))
      list.Executables[file.Name] = field[3];
    }
    return list;
   }
   catch (Exception ex)
   {
    Logger.Error(ex.Message);
    return null;
   }
  }
 }
}

/*
 * Reads the repository, project, local version and log level from app settings and parses
 * command-line switches. It then downloads the repository's version string and loads the remote
 * file list only when that string differs from the local version. Changed files are applied one at
 * a time while the splash-screen progress advances, and a rollback is attempted if one fails.
 * Startup entries, certificates, executables and deletions are then processed, and the version is
 * stored only on full success. The static WebClient, base path and MD5String are shared with
 * FileList and FileUpdate.
 */
using cybevo.Checksum;
using cybevo.StringLogger;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace SimpleGuiUpdater
{
 internal static class Program
 {
  private static WebClient www = new WebClient();
  private static string basepath = AppDomain.CurrentDomain.BaseDirectory;
  private static MD5String MD5String = new MD5String();

  [STAThread]
  private static void Main(string[] args)
  {
   Application.EnableVisualStyles();
   Application.SetCompatibleTextRenderingDefault(false);

   SplashScreen.ShowSplashScreen();

   string strRepository = ConfigurationManager.AppSettings.Get("repository");
   string strProject = ConfigurationManager.AppSettings.Get("project");
   string localVersion = ConfigurationManager.AppSettings.Get("version");
   string strLevel = ConfigurationManager.AppSettings.Get("loglevel");
   bool verbose = false;
   bool noexec = false;
   int pid = 0;
   int nLevel = 0;
   string repoVersion = null;

   // A missing or non-numeric loglevel falls back to FATAL; a number is cast directly, so even a
   // value that matches no named member, such as 60, becomes the filter.
   if (!int.TryParse(strLevel, out nLevel))
    Logger.Filter = LogLevelFilter.FATAL;
   else
    Logger.Filter = (LogLevelFilter)nLevel;

   // Arguments match by prefix, so "verb" and "verbose" both switch verbose on, and an unparsable
   // "pid=" value leaves pid at 0.
   args.ToList().ForEach(arg =>
   {
    if (arg.StartsWith("pid="))
     int.TryParse(arg.Substring(4), out pid);

    if (arg.StartsWith("verb"))
     verbose = true;

    // This marker makes the version comparison below differ from a normal repository version, so
    // the file list is loaded.
    if (arg.StartsWith("repair"))
     localVersion = "==REPAIR==";

    if (arg.StartsWith("noexec"))
     noexec = true;
   });

   if (verbose)
   {
    Logger.Filter = LogLevelFilter.OFF;
    Logger.Debug("Started: {0}", DateTime.Now);
   }

   try
   {
    IWebProxy DefaultWebProxy = WebRequest.GetSystemWebProxy();
    DefaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
    WebRequest.DefaultWebProxy = DefaultWebProxy;
   }
   catch (Exception ex)
   {
    Logger.Error(ex.Message);
   }

   // No separator is inserted, so a repository "r/" and project "p" give "r/p/version".
   string baseURI = strRepository + strProject;
   FileList filelist = null;

   if (string.IsNullOrWhiteSpace(strRepository) || string.IsNullOrWhiteSpace(strProject))
    Logger.Fatal("Repository and Project must be defined!");
   else
   {
    try
    {
     repoVersion = www.DownloadString(baseURI + "/version");
     Logger.Info("Repository version: {0}", repoVersion);
    }
    catch (Exception ex)
    {
     Logger.Error("Repository version not found: {0}", ex.Message);
    }

    // A failed version download leaves repoVersion null, which still differs from a configured
    // local version, so the list is loaded anyway.
    if (repoVersion != localVersion)
     filelist = FileList.Load(www, baseURI + "/list", MD5String, basepath);

    SplashScreen.ProgressBarValue = 10;
   }

   if (filelist != null)
   {
    var ChangedFiles = filelist.ChangedFiles;
    int nCount = ChangedFiles.Count();

    // Files that exist locally and are marked KeepIfExists are left out, and the running process
    // is stopped only if some file remains.
    var targetFiles = ChangedFiles.Where(file => !file.ExistsLocal || !file.KeepIfExists);
    bool fTerminate = targetFiles.Count() > 0;
    ProcessUpdate ProcessUpdate = null;

    // && binds tighter than ||, so the run is refused only when a needed startup entry or
    // certificate is missing and its registry or store cannot be written.
    if (!RegistryUpdate.IsStartupAccessible && targetFiles.Any(file => file.RegisterToStartup && !RegistryUpdate.IsRegisteredStartupItem(Path.GetFileNameWithoutExtension(file.Name))) ||
     !CertificateUpdate.IsStoreAccessible && targetFiles.Any(file => file.IsCertificate && !CertificateUpdate.IsCertificateRegistered(Path.GetFileNameWithoutExtension(file.Name))))
    {
     Logger.Fatal("Must be \"Run As Administrator\"!");
     // A count of -1 skips the whole update block.
     nCount = -1;
    }
    else
    {
     ProcessUpdate = new ProcessUpdate(pid);

     if (fTerminate && ProcessUpdate != null)
      if (!ProcessUpdate.Kill(30000))
      {
       Logger.Fatal("Process can not be stopped within defined time.");
       nCount = -1;
      }
    }

    if (nCount > 0)
    {
     FileUpdate FileUpdate = new FileUpdate(www, baseURI, basepath);
     // Integer division: with 3 files each step adds 26, so the bar goes from 10 to 88, and with
     // more than 80 files the step is 0.
     int nProgress = 80 / nCount;

     Logger.Info("Files to update: {0}", nCount);

     // The loop stops at the first failed file, so nCount ends as the number of files not updated,
     // and zero means all succeeded.
     foreach (var file in ChangedFiles)
     {
      if (!FileUpdate.Update(file))
       break;
      nCount--;

      SplashScreen.ProgressBarValue += nProgress;
     }

     bool fSuccess = nCount == 0;
     // Cleanup is skipped only when an update failed and its rollback also failed.
     bool fRollback = nCount != 0 ? FileUpdate.Rollback(ChangedFiles) : false;

     if (fSuccess || fRollback)
      FileUpdate.Cleanup();

     filelist.StartupFiles.ToList().ForEach((file) =>
      RegistryUpdate.RegisterStartupItem(Path.GetFileNameWithoutExtension(file), Path.Combine(basepath, file)));

     filelist.Certificates.ToList().ForEach((file) =>
      CertificateUpdate.RegisterCertificate(Path.Combine(basepath, file)));

     if (!noexec)
     {
      var execFiles = filelist.Executables.ToList();

      // The stopped process's file is relaunched with "noupdate" unless an executable with the
      // same file name, compared case-insensitively, is already listed.
      if (fTerminate && ProcessUpdate.FileName != null && execFiles.All(file => file.Key.ToLower() != Path.GetFileName(ProcessUpdate.FileName).ToLower()))
       execFiles.Add(new KeyValuePair<string, string>(ProcessUpdate.FileName, "noupdate"));

      execFiles.ForEach((file) => ProcessUpdate.Execute(file.Key, file.Value));
     }

     filelist.ToDelete.ToList().ForEach((file) =>
      FileUpdate.DeleteFile(Path.Combine(basepath, file)));

     // A failed run leaves the stored version unchanged, so the next start compares against the
     // old value again.
     if (fSuccess)
      FileUpdate.UpdateVersionInfo(repoVersion);

     Logger.Info(fSuccess ? "Updated OK" : "Not updated - " + (fRollback ? "ROLLED BACK" : "Can not rollback!!!"));
    }
   }

   SplashScreen.ProgressBarValue = 100;
   SplashScreen.SetTopMost = false;

   // Without log output, the one-second pause keeps the full progress bar visible before the
   // splash screen closes.
   if (Logger.HaveLog)
    MessageBox.Show(SplashScreen.GetSplashScreen(), Logger.GetString, "Updater", MessageBoxButtons.OK, Logger.HighestLevel);
   else
    Thread.Sleep(1000);

   SplashScreen.CloseForm();
  }
 }
}

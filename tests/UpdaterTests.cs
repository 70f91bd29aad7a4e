/*
 * Runs the built updater under mono in a temporary directory that also serves as its download
 * source. The first run applies a manifest, and a second run that cannot complete is checked for
 * rollback. A separate test checks level filtering in the logger.
 */
using cybevo.StringLogger;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

public class UpdaterTests
{
 [Fact]
 public void UpdatesThenRollsBack()
 {
  // The GUID folder gets an "app" subfolder that holds the served files. dir is the GUID folder
  // itself.
  var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "/app")).Parent.FullName;
  var exe = "SimpleGuiUpdater.exe";
  Directory.SetCurrentDirectory(dir);
  Action<string, string> run = (version, list) =>
  {
   File.WriteAllText("app/version", version);
   File.WriteAllText("app/list", list);
   Process.Start(new ProcessStartInfo("mono", exe + " noexec") { UseShellExecute = false }).WaitForExit();
  };
  File.Copy(typeof(Logger).Assembly.Location, exe);
  // This points the copied config's base URL at the temp folder's file URI, so downloads read
  // local files.
  File.WriteAllText(exe + ".config", File.ReadAllText(typeof(Logger).Assembly.Location + ".config").Replace("http://localhost:8000", new Uri(dir).AbsoluteUri));
  foreach (var name in new[] { "s", "k", "same", "d" })
   File.WriteAllText(name, "x");
  File.WriteAllText("app/s", "new");
  // s should be replaced and registered for startup, k kept, same compared by checksum, and d
  // deleted.
  run("1", "s|x|startup\nk|x|keep\nsame|9DD4E461268C8034F5C8564E155C67A6\nd||delete");
  Assert.Equal("new", File.ReadAllText("s"));
  Assert.False(File.Exists("d"));
  Assert.Equal($"\"{dir}/s\"", Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run").GetValue("s"));
  Assert.Contains("\"1\"", File.ReadAllText(exe + ".config"));
  File.WriteAllText("app/s", "newer");
  // There is no app/m, so this update fails. The assertions expect s back at "new" and the version
  // still at 1.
  run("2", "s|x\nm|x");
  Assert.Equal("new", File.ReadAllText("s"));
  Assert.Contains("\"1\"", File.ReadAllText(exe + ".config"));
 }

 [Fact]
 public void LoggerKeepsLevelsUpToFilter()
 {
  // With the filter at ERROR, the Info message is dropped, and only the formatted error is kept.
  Logger.Filter = LogLevelFilter.ERROR;
  Logger.Info("info");
  Logger.Error("error {0}", 1);
  Assert.Equal("error 1\n", Logger.GetString);
  Assert.Equal(MessageBoxIcon.Error, Logger.HighestLevel);
 }
}

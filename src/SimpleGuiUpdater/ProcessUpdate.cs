/*
 * Wraps a running process found by id so it can be stopped with a bounded wait. It also launches
 * programs relative to the application's base directory.
 */
using cybevo.StringLogger;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace SimpleGuiUpdater
{
 internal class ProcessUpdate
 {
  private Process process;
  public string FileName;

  public ProcessUpdate(int pid)
  {
   try
   {
    process = Process.GetProcessById(pid);
    FileName = process.MainModule.FileName;
   }
   catch
   {
   }
  }

  public bool Kill(int timeout)
  {
   // Both a null process and one that has already exited count as success.
   if (process?.HasExited != false)
    return true;
   process.Kill();
   // This polls every 100 ms. For example, a timeout of 1000 allows at most 10 sleeps before the
   // final state is returned.
   for (int waited = 0; !process.HasExited && waited < timeout; waited += 100)
    Thread.Sleep(100);
   return process.HasExited;
  }

  public void Execute(string file, string arguments)
  {
   try
   {
    Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), arguments);
   }
   catch (Exception ex)
   {
    Logger.Error("{0}: {1}", file, ex.Message);
   }
  }
 }
}

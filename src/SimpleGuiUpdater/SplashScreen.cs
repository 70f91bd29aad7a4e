/*
 * Shows a single borderless, topmost splash form holding a full-size progress bar. All static
 * members go through the one static instance, so ShowSplashScreen must run before any of them.
 */
using System.Windows.Forms;

namespace SimpleGuiUpdater
{
 internal class SplashScreen : Form
 {
  private static SplashScreen form;
  private ProgressBar bar = new ProgressBar { Dock = DockStyle.Fill };

  private SplashScreen()
  {
   FormBorderStyle = FormBorderStyle.None;
   StartPosition = FormStartPosition.CenterScreen;
   TopMost = true;
   Controls.Add(bar);
  }

  public static void ShowSplashScreen()
  {
   form = new SplashScreen();
   form.Show();
   form.Refresh();
  }

  public static int ProgressBarValue
  {
   get => form.bar.Value;
   set
   {
    // ProgressBar throws if the value is outside Minimum to Maximum (0 to 100 by default). Refresh
    // repaints at once.
    form.bar.Value = value;
    form.Refresh();
   }
  }

  public static bool SetTopMost { set => form.TopMost = value; }
  public static Form GetSplashScreen() => form;
  public static void CloseForm() => form.Close();
 }
}

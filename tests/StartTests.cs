/*
 * Starts the program through its private static Main, with the ServisVarmi field set to false
 * first. The test deletes the MSSQLSERVER service key and SNI.DLL and expects one message about
 * the missing SQL Server service, with SNI.DLL written back. It then adds the service key and
 * expects the main window to open with no messages, checking it from a timer that walks through
 * every tab.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace GalriRo.Tests
{
    public class StartTests
    {
        private static void Main()
        {
            Assembly program = typeof(FrmVeriTabanı).Assembly;
            // Set before every start, because Main reads this static field.
            program.GetType("GalriRo.Program").GetField("ServisVarmi").SetValue(null, false);
            program.GetType("GalriRo.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        }

        [Fact]
        public void MainOpensTheMainWindowOnlyWhenAnMssqlServiceIsInstalled()
        {
            string sni = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "x86", "SNI.DLL");
            // Passing false means no error is thrown if the key is already missing.
            Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services").DeleteSubKeyTree("MSSQLSERVER", false);
            File.Delete(sni);
            Ui.Run(() =>
            {
                Main();
                Assert.Contains("SQL SERVER Hizmetinin Bu Bilgisayarda  Yüklü Olması Gerekmektedir", Assert.Single(Ui.Messages));
                Assert.True(File.Exists(sni));

                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\MSSQLSERVER"))
                {
                    key.SetValue("ServiceName", "MSSQLSERVER");
                    key.SetValue("ImagePath", "\"/usr/lib/sqlservr.exe\"");
                }
                Ui.Messages.Clear();
                int tabs = 0;
                // Main runs on this thread, so the window is checked from a Windows Forms timer
                // that ticks while Main is running.
                Timer timer = new Timer { Interval = 100 };
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Ui.OpenForms())
                    {
                        if (form is FrmVeriTabanı main)
                        {
                            // Stopped first, so a later tick cannot check the window again while
                            // it closes.
                            timer.Stop();
                            TabControl tabSecenekler = Ui.Field<TabControl>(main, "tabSecenekler");
                            // Selects tabs 1 up to the last one, leaving tabs equal to TabCount,
                            // so the assertion below requires exactly 8 tabs.
                            for (tabs = 1; tabs < tabSecenekler.TabCount; tabs++)
                                tabSecenekler.SelectedIndex = tabs;
                            Assert.False(Ui.Field<CheckBox>(main, "cbServisYuklumu").Checked);
                            main.Close();
                        }
                    }
                };
                timer.Start();
                Main();
                Assert.Empty(Ui.Messages);
                // Stays 0 if the main window never appeared, so this also fails when the window
                // does not open.
                Assert.Equal(8, tabs);
            });
        }
    }
}

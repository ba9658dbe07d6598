/*
 * Tests for the main database form's connect step. Each test opens a SqlStandIn in a using block,
 * so it is disposed even when an assertion fails, and does its form work inside Ui.Run. The first
 * test checks that connecting fills the folder boxes, enables every options tab, shows the licence
 * labels and leaves the service box unchecked. It then checks, on the server, that a
 * GNL_SERVISPLAN table exists. The second test compares the system-information labels with values
 * read from this machine, and the third checks that the connection flag and the tabs follow each
 * connect attempt.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GalriRo.Tests
{
    public class ConnectTests
    {
        [Fact]
        public void ConnectFillsTheFoldersEnablesTheTabsAndReadsTheLicence()
        {
            using (SqlStandIn server = new SqlStandIn())
            {
                // Only this test calls Licence, and only this test asserts the licence labels.
                server.Licence();
                Ui.Run(() =>
                {
                    FrmVeriTabanı form = Ui.MainForm();
                    server.Connect(form);

                    Assert.Equal("ORKASQL VeriTabanına Başarıyla Bağlantı Sağlandı", Ui.Field<ToolStripStatusLabel>(form, "lblStat").Text);
                    Assert.Equal(server.DataFolder, Ui.Field<TextBox>(form, "txtVeriTabaniYolu").Text);
                    Assert.Equal(server.BackupFolder, Ui.Field<TextBox>(form, "txtBackUpFolder").Text);
                    // TabPages is a non-generic collection, so Cast turns it into an
                    // IEnumerable<TabPage> that Assert.All can check page by page.
                    Assert.All(Ui.Field<TabControl>(form, "tabSecenekler").TabPages.Cast<TabPage>(), page => Assert.True(page.Enabled));
                    Assert.Equal("Ralvaro Lisans Numarası : 4711", Ui.Field<ToolStripStatusLabel>(form, "tsRalvaroLisans").Text);
                    Assert.Equal("Firma Ünvanı : ACME YAZILIM", Ui.Field<ToolStripStatusLabel>(form, "tsRalvaroUnvan").Text);
                    Assert.False(Ui.Field<CheckBox>(form, "cbServisVarmi").Checked);
                });
                // This runs after Ui.Run has returned, so it checks what the connect left on the
                // server: exactly one table named GNL_SERVISPLAN.
                Assert.Equal(1L, server.Query("ORKAGENELTANIM", "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'GNL_SERVISPLAN'").Rows[0][0]);
            }
        }

        [Fact]
        public void ConnectShowsThisMachinesSystemInfo()
        {
            string processor = (string)Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0").GetValue("ProcessorNameString");
            // For the line "MemTotal:       16318480 kB", splitting on spaces and dropping empty
            // entries gives ["MemTotal:", "16318480", "kB"], and item 1 times 1024 is 16710123520
            // bytes.
            long memory = long.Parse(File.ReadLines("/proc/meminfo").First(line => line.StartsWith("MemTotal:")).Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)[1]) * 1024;
            using (SqlStandIn server = new SqlStandIn())
            {
                Ui.Run(() =>
                {
                    FrmVeriTabanı form = Ui.MainForm();
                    server.Connect(form);

                    // Only requires that the label does not hold the text saying system properties
                    // could not be detected.
                    Assert.NotEqual("Sistem Özellikleri Tespit Edilemedi", Ui.Field<ToolStripStatusLabel>(form, "lblSistemInfo").Text);
                    Assert.Equal(System.Environment.ProcessorCount + " Çekirdek", Ui.Field<Label>(form, "TxtİslemciSayisi").Text);
                    Assert.Equal(processor, Ui.Field<Label>(form, "txtProcName").Text);
                    // The .0 forces floating division. 16710123520 / 1073741824 is about 15.56,
                    // and Math.Ceiling gives 16, so "16 GB" is expected; integer division would
                    // give 15.
                    Assert.Equal(System.Math.Ceiling(memory / 1073741824.0) + " GB", Ui.Field<Label>(form, "txtRam").Text);
                    Assert.Equal(System.Environment.MachineName, Ui.Field<Label>(form, "txtComputerName").Text);
                    Assert.Equal(System.Environment.UserName, Ui.Field<Label>(form, "txtUserName").Text);
                    Assert.Equal(System.Environment.OSVersion.VersionString, Ui.Field<Label>(form, "txtWindowsVersion").Text);
                    Assert.Equal("Microsoft SQL Server 2019 (RTM) - 15.0.2", Ui.Field<Label>(form, "txtSqlVersion").Text);
                });
            }
        }

        [Fact]
        public void AWrongPasswordLeavesTheTabsDisabled()
        {
            using (SqlStandIn server = new SqlStandIn())
            {
                Ui.Run(() =>
                {
                    FrmVeriTabanı form = Ui.MainForm();
                    server.Connect(form, "wrong");

                    Assert.False(Ui.Field<bool>(form, "blnSqlBaglanti"));
                    Assert.All(Ui.Field<TabControl>(form, "tabSecenekler").TabPages.Cast<TabPage>(), page => Assert.False(page.Enabled));
                    // Only a negative check: the data folder box must not have been filled with
                    // the server's data folder.
                    Assert.NotEqual(server.DataFolder, Ui.Field<TextBox>(form, "txtVeriTabaniYolu").Text);

                    // After a successful connect, a second wrong password must clear the flag
                    // again rather than leave it set from the earlier success.
                    server.Connect(form);
                    Assert.True(Ui.Field<bool>(form, "blnSqlBaglanti"));
                    server.Connect(form, "wrong");
                    Assert.False(Ui.Field<bool>(form, "blnSqlBaglanti"));
                });
            }
        }
    }
}

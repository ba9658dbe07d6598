/*
 * Checks the backup-plan tab. The tab writes Configuration.ini, Connection.ini and AutoBackUp.sql
 * into the Service folder beside the executable, copies the service into BackupFolder\SERVICE, and
 * registers and starts ORKADBSERVICE. It records the plan in ORKAGENELTANIM and in the BULUT
 * database. Plan runs each test body on a newly licensed server with two current-year companies.
 * Whether or not the body passes, Plan reopens the tab and clicks Kaldır.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace GalriRo.Tests
{
    /// <summary>The backup plan: the service files, the plan's row, the cloud record, the service itself.</summary>
    public class ServicePlanTests
    {
        static readonly string Year = DateTime.Now.Year.ToString();
        static readonly string ProgramService = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Service");

        static string[] Written(string file)
        {
            return File.ReadAllLines(Path.Combine(ProgramService, file));
        }

        /// <summary>Another tab, then this one again: the tab shows the service's state anew.</summary>
        static void Reopen(FrmVeriTabanı form)
        {
            TabControl tabs = Ui.Field<TabControl>(form, "tabSecenekler");
            tabs.SelectedTab = tabs.TabPages["BACKUP"];
            tabs.SelectedTab = tabs.TabPages["YEDEKPLANI"];
        }

        static void Plan(Action<FrmVeriTabanı, SqlStandIn> body)
        {
            // The three files are deleted first, so any file found later was written by this run.
            // The weekly test relies on AutoBackUp.sql being absent after a failed Kur.
            foreach (string file in new[] { "Configuration.ini", "Connection.ini", "AutoBackUp.sql" })
                File.Delete(Path.Combine(ProgramService, file));
            using (SqlStandIn server = new SqlStandIn())
            {
                server.Licence("RALVARO_0001_" + Year, "ACME", "RALVARO_0002_" + Year, "BETA");
                server.Execute("CREATE DATABASE [RALVARO_0001_" + Year + "]");
                server.Execute("CREATE DATABASE [RALVARO_0002_" + Year + "]");
                Ui.Run(() =>
                {
                    FrmVeriTabanı form = server.Open("YEDEKPLANI");
                    try
                    {
                        body(form, server);
                    }
                    finally
                    {
                        Reopen(form);
                        Ui.Click(form, "btnServisKaldir");
                    }
                });
            }
            // This is reached only when the body passed, and the service's registry key must then
            // be gone.
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\ORKADBSERVICE"));
        }

        [Fact]
        public void KurWritesTheDailyPlanInstallsAndStartsTheServiceAndKaldirRemovesIt()
        {
            Plan((form, server) =>
            {
                DateTimePicker time = Ui.Field<DateTimePicker>(form, "dtSaat");
                // Midnight plus 2.5 hours is 02:30. It is written with ToString("T") both as the
                // first line of Configuration.ini and as StrServiceTime.
                time.Value = DateTime.Today.AddHours(2.5);
                Ui.Click(form, "btnKur");
                Assert.Equal("Servis Başarıyla Kuruldu ve Çalıştırıldı...", Ui.Messages.Last());
                string servicePath = server.BackupFolder + @"\SERVICE";
                // In the weekly test the second and fifth lines read 1 and 5 instead of the 0 and
                // 4 of this daily plan.
                Assert.Equal(new[] { time.Value.ToString("T"), "0", "1", server.BackupFolder, "4", "", server.BackupFolder + @"\RalvaroOtomatikYedeklemeServisi\", servicePath }, Written("Configuration.ini"));
                Assert.Equal(new[] { server.Server, "master", SqlStandIn.Login, SqlStandIn.Password }, Written("Connection.ini"));
                Assert.Contains("name like '%RALVARO%'", string.Join("\n", Written("AutoBackUp.sql")));
                Assert.True(File.Exists(Path.Combine(server.BackupFolder, "SERVICE", "ORKADBSERVICE.exe")));
                // ImagePath is the service folder with forward slashes, quoted.
                Assert.Equal("\"" + servicePath.Replace('\\', '/') + "/ORKADBSERVICE.exe\"", Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\ORKADBSERVICE").GetValue("ImagePath"));
                Assert.Equal(ServiceControllerStatus.Running, new ServiceController("ORKADBSERVICE").Status);

                DataRow plan = server.Query("ORKAGENELTANIM", "SELECT StrServiceTime, BackUpPLanTip, RalvaroLisansNo, RalvaroUnvan, BilgisayarAdi FROM GNL_SERVISPLAN").Rows.Cast<DataRow>().Single();
                // BackUpPLanTip comes back as a long. The plan row and the cloud record both carry
                // licence number 4711 and the machine name, and the cloud record also stores the
                // SQL login.
                Assert.Equal(new object[] { time.Value.ToString("T"), 0L, "4711", "ACME YAZILIM", Environment.MachineName }, plan.ItemArray);
                DataRow cloud = server.Query("BULUT", "SELECT LisansNo, FirmaUnvani, SqlKullaniciAdi, BilgisayarAdi FROM SERVIS_KAYIT").Rows.Cast<DataRow>().Single();
                Assert.Equal(new object[] { "4711", "ACME YAZILIM", SqlStandIn.Login, Environment.MachineName }, cloud.ItemArray);

                // A service file in use fails Kur with a message; removed, the service installs anew.
                using (new FileStream(Path.Combine(server.BackupFolder, "SERVICE", "Configuration.ini"), FileMode.Open, FileAccess.Read, FileShare.None))
                    Ui.Click(form, "btnKur");
                Assert.StartsWith("Servis Kurulum İşlemleri Sırasında Hatayla Karşılaşıldı... : Sharing violation", Ui.Messages.Last());
                Reopen(form);
                Ui.Click(form, "btnServisKaldir");
                Reopen(form);
                Ui.Click(form, "btnKur");
                Assert.Equal("Servis Başarıyla Kuruldu ve Çalıştırıldı...", Ui.Messages.Last());

                Reopen(form);
                // Messages are cleared, so the last message after Plan's cleanup is the removal
                // report.
                Assert.True(Ui.Field<CheckBox>(form, "cbServisYuklumu").Checked);
                Ui.Messages.Clear();
            });
            Assert.Equal("Servis Kaldırma İşlemi Başarıyla Gerçekleştirildi...", Ui.Messages.Last());
        }

        [Fact]
        public void AWeeklyPlanBacksUpTheCheckedCompaniesOfTheYearAndNoneCheckedIsAnError()
        {
            Plan((form, server) =>
            {
                Ui.Field<RadioButton>(form, "rbHaftalik").Checked = true;
                Ui.Field<CheckBox>(form, "cbCuma").Checked = true;
                Ui.Field<CheckBox>(form, "cbTumRalvaroFirma").Checked = false;
                DataGridView companies = Ui.Field<DataGridView>(form, "dgBackPlan");
                NumericUpDown year = Ui.Field<NumericUpDown>(form, "nudYil");
                // Stepping nudYil down and back up changes its value twice. Afterwards dgBackPlan
                // holds the two companies of the current year.
                year.Value--;
                year.Value++;
                Assert.Equal(2, companies.Rows.Count);
                // With cbTumRalvaroFirma off and no row marked, Kur reports the error and writes
                // no AutoBackUp.sql.
                Ui.Click(form, "btnKur");
                Assert.Contains("Otomatik Yedek Alma İşlemi İçin İşaretlenmiş Veritabanı Bulunamadı... Lütfen İşaretleme Yapınız...", Ui.Messages);
                Assert.False(File.Exists(Path.Combine(ProgramService, "AutoBackUp.sql")));

                companies.Rows[1].Cells["dgBackPlanİsaret"].Value = true;
                Ui.Click(form, "btnKur");
                // Skip(1).Take(4) takes the second to fifth lines, and the filter keeps the first
                // and last of those.
                Assert.Equal(new[] { "1", "5" }, Written("Configuration.ini").Skip(1).Take(4).Where((line, i) => i == 0 || i == 3));
                // The script holds exactly one BACKUP statement, for the marked second company.
                // Its .BAK is named after the title, trailing space included, and the path keeps a
                // doubled backslash.
                Assert.StartsWith("BACKUP DATABASE [RALVARO_0002_" + Year + "] TO  DISK = N'" + server.BackupFolder + @"\RalvaroOtomatikYedeklemeServisi\\BETA .BAK' WITH NOFORMAT, NOINIT", Assert.Single(Written("AutoBackUp.sql")));

                // Kaldır clicked twice: the second finds no service and is not reported as done.
                Reopen(form);
                Ui.Click(form, "btnServisKaldir");
                Ui.Click(form, "btnServisKaldir");
                Assert.NotEqual("Servis Kaldırma İşlemi Başarıyla Gerçekleştirildi...", Ui.Messages.Last());
            });
        }
    }
}

/*
 * Exercises the form's file tabs against a SqlStandIn server. It covers attach from a keyword
 * search, attach by dropping an mdf on panel1, and backup and restore of marked grid rows. It also
 * covers restore by dropping a .bak on panel2, which opens FrmDragDropReStore and, for a modular
 * restore, FrmModulerGeriAlma. Background jobs are awaited through WaitForWorker before their grid
 * cells or messages are read. Stock and Item put one STOK row into a database and read it back, so
 * a test can tell which copy of a database survived. One test calls SMO directly to show how
 * NOINIT backup sets stack in one file and that restoring over an existing database needs REPLACE.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace GalriRo.Tests
{
    /// <summary>The jobs on database files: attach, drag-and-drop attach, backup, restore, drag-and-drop restore.</summary>
    public class FileTests
    {
        static readonly string Year = DateTime.Now.Year.ToString();
        /// <summary>
        /// The names sort as First, Second, Third, and the tests rely on that order when they index
        /// grid rows.
        /// </summary>
        static readonly string First = "RALVARO_0001_" + Year, Second = "RALVARO_0002_" + Year, Third = "RALVARO_0003_" + Year;

        /// <summary>Files dragged from a file manager onto a panel and let go.</summary>
        static void Drop(Control panel, params string[] files)
        {
            // The paths travel under DataFormats.FileDrop. OnDragEnter and OnDragDrop are
            // protected members of Control, so reflection calls them on the panel in the order a
            // real drop raises them, enter before drop.
            DragEventArgs e = new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
            typeof(Control).GetMethod("OnDragEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { e });
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { e });
            Ui.Pump();
        }

        static void WaitForWorker(FrmVeriTabanı form)
        {
            // Drops, backups and restores are all awaited here before their results are checked.
            Ui.WaitFor(() => !Ui.Field<BackgroundWorker>(form, "backgroundWorker1").IsBusy);
            Ui.Pump();
        }

        static void Stock(SqlStandIn server, string database, string item)
        {
            server.Execute("CREATE DATABASE [" + database + "]");
            // The item is passed as @p0, so STOK holds exactly one row. Item joins all rows with
            // commas, so an empty table reads "" and two rows read "a,b".
            server.Query(database, "CREATE TABLE STOK (ad nvarchar(20)); INSERT INTO STOK VALUES (@p0)", item);
        }

        static string Item(SqlStandIn server, string database)
        {
            return string.Join(",", server.Query(database, "SELECT ad FROM STOK").Rows.Cast<System.Data.DataRow>().Select(r => r[0]));
        }

        [Fact]
        public void AttachListsDetachedFilesWithTheirLogsAndAttachesTheCheckedOne()
        {
            using (SqlStandIn server = new SqlStandIn())
            {
                Stock(server, First, "vida");
                server.Execute("CREATE DATABASE [" + Second + "]");
                server.Execute("CREATE DATABASE [BASKA_" + Year + "]");
                // Detaching First and BASKA leaves two loose mdf files. The lower-case keyword
                // "ralvaro" still finds First and leaves BASKA out, and Second stays online and is
                // not listed.
                server.Execute("EXEC sp_detach_db '" + First + "'");
                server.Execute("EXEC sp_detach_db 'BASKA_" + Year + "'");
                Ui.Run(() =>
                {
                    FrmVeriTabanı form = server.Open("ATTACH");
                    DataGridView grid = Ui.Field<DataGridView>(form, "dgDataBaseList");
                    Ui.Field<TextBox>(form, "txtAnahtarKelime").Text = "ralvaro";
                    Ui.Click(form, "btnSorgula");
                    DataGridViewRow row = Assert.Single(grid.Rows.Cast<DataGridViewRow>());
                    Assert.Equal(First, row.Cells["ClsStrDbName"].Value);
                    Assert.Equal(true, row.Cells["LogVarmi"].Value);
                    // The log column and path show the file found next to the mdf under the
                    // name_log.ldf pattern.
                    Assert.Equal(Path.Combine(server.DataFolder, First + "_log.ldf"), row.Cells["clsStrLogPath"].Value);

                    row.Cells["isaret"].Value = true;
                    // With cbAttachSorgu checked, the attach also writes its CREATE DATABASE ...
                    // ON statement to INSERT.SQL beside the executable. That statement has a
                    // literal \n between ON and the file list.
                    Ui.Field<CheckBox>(form, "cbAttachSorgu").Checked = true;
                    Ui.Click(form, "btnKaydet");
                    Assert.Equal(First + "  VeriTabanı Başarıyla Eklendi...", row.Cells["Mesaj"].Value);
                    Assert.Contains("CREATE DATABASE [" + First + "] ON \n ( FILENAME = N'" + Path.Combine(server.DataFolder, First + ".mdf") + "')",
                        File.ReadAllText(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "INSERT.SQL")));
                });
                // Only the checked file was attached, and the STOK row shows the original data
                // came back with it.
                Assert.Equal(First + "," + Second, server.Databases());
                Assert.Equal("vida", Item(server, First));
            }
        }

        [Fact]
        public void ADroppedMdfIsCopiedAndAttachedAndOneOfAnOnlineDatabaseIsRefused()
        {
            using (SqlStandIn server = new SqlStandIn())
            {
                Stock(server, Third, "somun");
                server.Execute("CREATE DATABASE [" + First + "]");
                server.Execute("EXEC sp_detach_db '" + Third + "'");
                // The mdf is moved out of the data folder into gelen, so the drop must copy it
                // back. A copy is also placed under First's name, and since First is online, that
                // second drop is refused.
                string incoming = Path.Combine(server.Folder, "gelen");
                Directory.CreateDirectory(incoming);
                File.Move(Path.Combine(server.DataFolder, Third + ".mdf"), Path.Combine(incoming, Third + ".mdf"));
                File.Copy(Path.Combine(incoming, Third + ".mdf"), Path.Combine(server.Folder, First + ".mdf"));
                Ui.Run(() =>
                {
                    FrmVeriTabanı form = server.Open("DRAG");
                    ListBox lines = Ui.Field<ListBox>(form, "lbDragAndDrop");
                    Drop(Ui.Field<Panel>(form, "panel1"), Path.Combine(incoming, Third + ".mdf"));
                    // A successful drop writes two lines, copy then attach. The list is cleared so
                    // the refused drop can be checked to write only its single line.
                    Assert.Equal(new[] { Third + ".mdf Dosyası Başarıyla Kopyalandı...", Third + " Veritabanı Attach İşlemi Başarılı..." }, lines.Items.Cast<string>());

                    lines.Items.Clear();
                    Drop(Ui.Field<Panel>(form, "panel1"), Path.Combine(server.Folder, First + ".mdf"));
                    Assert.Equal(new[] { First + ".mdf Veritabanı SQL Sunucu Üzerinde Mevcut ATTACH İşlemi Yapılamadı..." }, lines.Items.Cast<string>());
                });
                Assert.Equal(First + "," + Third, server.Databases());
                Assert.Equal("somun", Item(server, Third));
                Assert.True(File.Exists(Path.Combine(server.DataFolder, Third + ".mdf")));
            }
        }

        [Fact]
        public void BackupWritesABakForEachCheckedDatabaseInTheBackground()
        {
            using (SqlStandIn server = new SqlStandIn())
            {
                foreach (string database in new[] { First, Second, Third })
                    server.Execute("CREATE DATABASE [" + database + "]");
                Ui.Run(() =>
                {
                    FrmVeriTabanı form = server.Open("BACKUP");
                    DataGridView grid = Ui.Field<DataGridView>(form, "dgBackUp");
                    Ui.Click(form, "BtnOnlineVtGetir");
                    // Clicking with no row marked starts nothing: no message appears and the
                    // worker is not busy.
                    Ui.Click(form, "btnYedeklemeBaslat");
                    Assert.Empty(Ui.Messages);
                    Assert.False(Ui.Field<BackgroundWorker>(form, "backgroundWorker1").IsBusy);

                    // Rows 0 and 2 are marked. After the worker ends there is one message in all,
                    // and BackupFolder holds a .BAK named after each of those two databases and
                    // nothing else.
                    grid.Rows[0].Cells["bkisaret"].Value = true;
                    grid.Rows[2].Cells["bkisaret"].Value = true;
                    Ui.Click(form, "btnYedeklemeBaslat");
                    WaitForWorker(form);
                    Assert.Single(Ui.Messages);
                    Assert.Equal(First + "  Veritabanı Başarıyla Yedeklendi...", grid.Rows[0].Cells["bkMesaj"].Value);
                    Assert.Equal(Third + "  Veritabanı Başarıyla Yedeklendi...", grid.Rows[2].Cells["bkMesaj"].Value);
                });
                Assert.Equal(new[] { First + ".BAK", Third + ".BAK" }, Directory.GetFiles(server.BackupFolder).Select(Path.GetFileName).OrderBy(n => n));
            }
        }

        [Fact]
        public void RestoreListsTheBackupsAndRestoresTheCheckedOneIntoTheDataFolder()
        {
            using (SqlStandIn server = new SqlStandIn())
            {
                Stock(server, First, "vida");
                // First is backed up with INIT and then dropped, so the restore list shows a
                // backup whose database is gone. Second exists only for the drop step at the end.
                server.Execute("BACKUP DATABASE [" + First + "] TO DISK = @p0 WITH INIT", Path.Combine(server.BackupFolder, First + ".BAK"));
                server.Execute("DROP DATABASE [" + First + "]");
                server.Execute("CREATE DATABASE [" + Second + "]");
                Ui.Run(() =>
                {
                    FrmVeriTabanı form = server.Open("RESTORE");
                    DataGridView grid = Ui.Field<DataGridView>(form, "dgReStore");
                    Ui.Click(form, "btnYedekleriSorgula");
                    DataGridViewRow row = Assert.Single(grid.Rows.Cast<DataGridViewRow>());
                    Assert.Equal(First, row.Cells["rsDbName"].Value);
                    // The row shows the server recorded in the backup, the logical data and log
                    // file names, and the backup date. The date is parsed and must lie within five
                    // minutes of now.
                    Assert.Equal("STANDIN", row.Cells["rsYedekSunucu"].Value);
                    Assert.Equal(First, row.Cells["rsOzgunDosya"].Value);
                    Assert.Equal(First + "_log", row.Cells["rsOzgunLogDosya"].Value);
                    Assert.True(DateTime.Now - DateTime.Parse((string)row.Cells["rsSonYedekTarihi"].Value) < TimeSpan.FromMinutes(5));

                    row.Cells["rsisaret"].Value = true;
                    Ui.Click(form, "btnGeriAl");
                    WaitForWorker(form);
                    Assert.Single(Ui.Messages);
                    // The message cell starts with the text the server returns for a finished
                    // restore.
                    Assert.StartsWith("RESTORE DATABASE successfully processed", (string)row.Cells["rsmesaj"].Value);

                    // With no general definitions the drop list is still loaded; after a restore, a
                    // failing drop is reported as a failure.
                    TabControl tabs = Ui.Field<TabControl>(form, "tabSecenekler");
                    // The drop list still loads after a restore. Second is dropped directly on the
                    // server, so the marked row 1 fails and shows the server's "does not exist"
                    // error.
                    tabs.SelectedTab = tabs.TabPages["DROP"];
                    Ui.Click(form, "button2");
                    server.Execute("DROP DATABASE [" + Second + "]");
                    DataGridView drop = Ui.Field<DataGridView>(form, "dgDrop");
                    drop.Rows[1].Cells["ddisaret"].Value = true;
                    Ui.Click(form, "btnDrop");
                    Assert.Contains("does not exist", (string)drop.Rows[1].Cells["ddMesaj"].Value);
                });
                Assert.Equal("vida", Item(server, First));
                Assert.True(File.Exists(Path.Combine(server.DataFolder, First + ".mdf")));
                // The restore puts both the data file and the log file back into DataFolder.
                Assert.True(File.Exists(Path.Combine(server.DataFolder, First + "_log.LDF")));
            }
        }

        [Fact]
        public void BackupSetsAppendWithNoinitAndARestoreOverAnExistingDatabaseNeedsReplace()
        {
            using (SqlStandIn server = new SqlStandIn())
            {
                string bak = Path.Combine(server.BackupFolder, "plan.BAK");
                Stock(server, First, "vida");
                // Two NOINIT backups go into one plan.BAK. Between them the STOK row changes from
                // vida to somun, so each set holds a different value.
                server.Execute("BACKUP DATABASE [" + First + "] TO DISK = @p0 WITH NOFORMAT, NOINIT, NAME = N'ilk', SKIP, STATS = 10", bak);
                server.Query(First, "UPDATE STOK SET ad = 'somun'");
                server.Execute("BACKUP DATABASE [" + First + "] TO DISK = @p0 WITH NOFORMAT, NOINIT, NAME = N'ikinci', SKIP, STATS = 10", bak);

                Microsoft.SqlServer.Management.Smo.Restore restore = new Microsoft.SqlServer.Management.Smo.Restore();
                restore.Devices.Add(new Microsoft.SqlServer.Management.Smo.BackupDeviceItem(bak, Microsoft.SqlServer.Management.Smo.DeviceType.File));
                Microsoft.SqlServer.Management.Smo.Server smo = new Microsoft.SqlServer.Management.Smo.Server(new Microsoft.SqlServer.Management.Common.ServerConnection(server.Server, SqlStandIn.Login, SqlStandIn.Password));
                // The header has one row per set, in file order. Column 0 holds the names ilk and
                // ikinci, and column 5 holds 1 and 2, which the FILE option below selects.
                System.Data.DataTable header = restore.ReadBackupHeader(smo);
                Assert.Equal(new object[] { "ilk", "ikinci" }, header.Rows.Cast<System.Data.DataRow>().Select(r => r[0]));
                Assert.Equal(new object[] { 1L, 2L }, header.Rows.Cast<System.Data.DataRow>().Select(r => r[5]));

                // Restoring over the existing First without REPLACE throws an error that names
                // WITH REPLACE. With REPLACE, FILE = 1 brings back vida and FILE = 2 brings back
                // somun.
                Exception refused = Assert.ThrowsAny<Exception>(() => server.Execute("RESTORE DATABASE [" + First + "] FROM DISK = @p0 WITH FILE = 1", bak));
                Assert.Contains("WITH REPLACE", refused.Message);
                server.Execute("RESTORE DATABASE [" + First + "] FROM DISK = @p0 WITH FILE = 1, REPLACE", bak);
                Assert.Equal("vida", Item(server, First));
                server.Execute("RESTORE DATABASE [" + First + "] FROM DISK = @p0 WITH FILE = 2, REPLACE", bak);
                Assert.Equal("somun", Item(server, First));
            }
        }

        [Fact]
        public void ADroppedBakIsRestoredUnderItsOriginalNamesOrModularlyAndTwoAreRefused()
        {
            using (SqlStandIn server = new SqlStandIn())
            {
                Stock(server, First, "vida");
                // The PUB_ tables give the modular restore something to move: the backup holds
                // PUB_FIS with 7 and PUB_CARI with yeni.
                server.Query(First, "CREATE TABLE PUB_FIS (no int); INSERT INTO PUB_FIS VALUES (7); CREATE TABLE PUB_CARI (ad nvarchar(20)); INSERT INTO PUB_CARI VALUES ('yeni')");
                string dropped = Path.Combine(server.Folder, "yedek.bak");
                server.Execute("BACKUP DATABASE [" + First + "] TO DISK = @p0 WITH INIT", dropped);
                // STOK is emptied after the backup, so a restore under the original names proves
                // itself by bringing vida back.
                server.Query(First, "DELETE FROM STOK");
                Stock(server, Second, "pul");
                // Second has its own PUB_FIS row 1, an empty PUB_NOT and STOK pul. After the
                // transfer with prefix PUB, PUB_FIS holds only 7, PUB_CARI appears, PUB_NOT is
                // still empty and STOK keeps pul.
                server.Query(Second, "CREATE TABLE PUB_FIS (no int); INSERT INTO PUB_FIS VALUES (1); CREATE TABLE PUB_NOT (no int)");
                string damaged = Path.Combine(server.Folder, "bozuk.bak");
                File.WriteAllText(damaged, "not a backup");
                Ui.Run(() =>
                {
                    FrmVeriTabanı form = server.Open("DRAG");
                    Panel panel2 = Ui.Field<Panel>(form, "panel2");
                    // A file that is not a backup fails when its header is read: exactly one
                    // message, and no dialog handler is used.
                    Drop(panel2, damaged);
                    WaitForWorker(form);
                    Assert.Equal("Yedek Dosya Bilgileri Alınamadı !!!", Assert.Single(Ui.Messages));
                    Ui.Messages.Clear();

                    // With original names chosen, the form shows the backup's database and server
                    // and asks its question once. The dropped file is copied into BackupFolder and
                    // the restore brings vida back into First.
                    Ui.Dialogs[typeof(FrmDragDropReStore)] = dialog => Ui.Click(dialog, "btnOzgunAdlar");
                    Drop(panel2, dropped);
                    WaitForWorker(form);
                    Assert.Equal(First, Ui.Field<Label>(form, "lblSonucVeritabani").Text);
                    Assert.Equal("STANDIN", Ui.Field<Label>(form, "lblSonucYedekAlinanSunucu").Text);
                    Assert.Equal(First + " Veritabanı Geri Yüklenecek, İşleme Devam Edilsin mi ?", Assert.Single(Ui.Messages));
                    Assert.True(File.Exists(Path.Combine(server.BackupFolder, "yedek.bak")));
                    Assert.Equal("vida", Item(server, First));

                    Ui.Dialogs[typeof(FrmDragDropReStore)] = dialog => Ui.Click(dialog, "btnModuler");
                    Ui.Dialogs[typeof(FrmModulerGeriAlma)] = dialog =>
                    {
                        Ui.Field<TextBox>(dialog, "txtModul").Text = "PUB";
                        // The target combo box holds database names, and Second is picked as the
                        // target.
                        Ui.Field<ComboBox>(dialog, "cbHedefVeritabani").SelectedItem = Second;
                        Ui.Click(dialog, "btnAktar");
                        dialog.Close();
                    };
                    Drop(panel2, dropped);
                    WaitForWorker(form);
                    Assert.Equal("7", server.Query(Second, "SELECT no FROM PUB_FIS").Rows.Cast<System.Data.DataRow>().Single()[0].ToString());
                    Assert.Equal("pul", Item(server, Second));
                    Assert.Equal("yeni", server.Query(Second, "SELECT ad FROM PUB_CARI").Rows[0][0]);
                    Assert.Empty(server.Query(Second, "SELECT no FROM PUB_NOT").Rows);

                    Ui.Messages.Clear();
                    Ui.Answers.Enqueue(DialogResult.OK);
                    Ui.Answers.Enqueue(DialogResult.No);
                    // Dropping two files at once gives the refusal as the first message.
                    Drop(panel2, dropped, dropped);
                    WaitForWorker(form);
                    Assert.Equal("Bu Bölümde Birden Fazla BACKUP Dosyası Üzerinde İşlem Yapamazsınız...", Ui.Messages[0]);

                    Ui.Messages.Clear();
                    Ui.Answers.Enqueue(DialogResult.No);
                    // A single file again gives the confirmation question as the first message.
                    Drop(panel2, dropped);
                    WaitForWorker(form);
                    Assert.Equal(First + " Veritabanı Geri Yüklenecek, İşleme Devam Edilsin mi ?", Ui.Messages[0]);
                });
            }
        }
    }
}

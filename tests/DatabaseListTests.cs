/*
 * Drives the database form's list tabs against a SqlStandIn server seeded with three company
 * databases: two for the current year and one for the year before, each given a title through
 * GeneralDefinitions. Each test opens the form on one tab, loads its grid and marks rows through
 * their check cells. It then clicks the job button and checks the row's message cell inside
 * Ui.Run. After Ui.Run it checks the server's database list or data files. The bulk-command test
 * writes komut.sql beside the executable before the form opens and deletes it in a finally block,
 * so a failing assertion leaves no script for the next run.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GalriRo.Tests
{
    /// <summary>The jobs on the lists of online databases: detach, drop, bulk command, mark all.</summary>
    public class DatabaseListTests
    {
        /// <summary>
        /// Both values are computed from the clock once, when the class loads. They differ by one,
        /// so the current-year filter can tell the two RALVARO_0001 databases apart.
        /// </summary>
        static readonly string Year = DateTime.Now.Year.ToString(), LastYear = (DateTime.Now.Year - 1).ToString();

        /// <summary>
        /// The databases are created before GeneralDefinitions is called. It receives a null and
        /// then name/title pairs. Those titles are what the detach grid later shows in
        /// online_unvan1.
        /// </summary>
        static SqlStandIn Companies()
        {
            SqlStandIn server = new SqlStandIn();
            foreach (string database in new[] { "RALVARO_0001_" + Year, "RALVARO_0002_" + Year, "RALVARO_0001_" + LastYear })
                server.Execute("CREATE DATABASE [" + database + "]");
            server.GeneralDefinitions(null, "RALVARO_0001_" + Year, "ACME", "RALVARO_0002_" + Year, "BETA", "RALVARO_0001_" + LastYear, "ACME ESKI");
            return server;
        }

        /// <summary>
        /// Convert.ToString turns each cell into text, so a null cell reads as an empty string and
        /// a checked box as "True". This lets the mark-all test compare check cells with plain
        /// string arrays.
        /// </summary>
        static string[] Column(DataGridView grid, string column)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[column].Value)).ToArray();
        }

        [Fact]
        public void DetachListsTheCompaniesFiltersThemAndDetachesTheCheckedOneKeepingItsFiles()
        {
            using (SqlStandIn server = Companies())
            {
                Ui.Run(() =>
                {
                    FrmVeriTabanı form = server.Open("DETACH");
                    DataGridView grid = Ui.Field<DataGridView>(form, "dgDetach");
                    Ui.Click(form, "btnOnlineVeriTabanlariListele");
                    // The titles carry a trailing space and come sorted by title rather than by
                    // database name, which puts last year's company first.
                    Assert.Equal(new[] { "ACME ESKI ", "ACME ", "BETA " }, Column(grid, "online_unvan1"));

                    // Ticking cbYil drops last year's database. The text box then filters on the
                    // title, so "BET" leaves only the second company, which is why row 0 is the
                    // one marked below.
                    Ui.Field<CheckBox>(form, "cbYil").Checked = true;
                    Assert.Equal(new[] { "RALVARO_0001_" + Year, "RALVARO_0002_" + Year }, Column(grid, "name"));
                    Ui.Field<TextBox>(form, "txtDetachAra").Text = "BET";
                    Assert.Equal(new[] { "RALVARO_0002_" + Year }, Column(grid, "name"));

                    grid.Rows[0].Cells["dtisaret"].Value = true;
                    Ui.Click(form, "btnKaldır");
                    Assert.Equal("Detach İşlemi Başarıyla Gerçekleşti...", grid.Rows[0].Cells["dtMesaj"].Value);
                });
                // After a detach the server lists only ORKAGENELTANIM and the two other companies.
                // The detached database's mdf stays in the data folder, and this is what separates
                // detach from the drop test below.
                Assert.Equal("ORKAGENELTANIM,RALVARO_0001_" + LastYear + ",RALVARO_0001_" + Year, server.Databases());
                Assert.True(File.Exists(Path.Combine(server.DataFolder, "RALVARO_0002_" + Year + ".mdf")));
            }
        }

        [Fact]
        public void DropRemovesTheCheckedDatabaseWithItsFilesAndWarnsWhenNoneIsChecked()
        {
            using (SqlStandIn server = Companies())
            {
                Ui.Run(() =>
                {
                    FrmVeriTabanı form = server.Open("DROP");
                    DataGridView grid = Ui.Field<DataGridView>(form, "dgDrop");
                    // button2 fills dgDrop. Clicking btnDrop with nothing marked must give exactly
                    // one message and leave every database in place.
                    Ui.Click(form, "button2");
                    Ui.Click(form, "btnDrop");
                    Assert.Equal("İşaretlenmiş Veritabanı Bulunamadı", Assert.Single(Ui.Messages));

                    // Here the rows follow name order, so row 1 is the current year's first
                    // company. Both its mdf and its _log.ldf must be gone after the drop.
                    grid.Rows[1].Cells["ddisaret"].Value = true;
                    Ui.Click(form, "btnDrop");
                    Assert.Equal("RALVARO_0001_" + Year + " Veritabanı Başarıyla Sistemden Kaldırıldı...", grid.Rows[1].Cells["ddMesaj"].Value);
                });
                Assert.Equal("ORKAGENELTANIM,RALVARO_0001_" + LastYear + ",RALVARO_0002_" + Year, server.Databases());
                Assert.False(File.Exists(Path.Combine(server.DataFolder, "RALVARO_0001_" + Year + ".mdf")));
                Assert.False(File.Exists(Path.Combine(server.DataFolder, "RALVARO_0001_" + Year + "_log.ldf")));
            }
        }

        [Fact]
        public void MarkAllAndClearMarksWorkOnTheGridOfTheCurrentTab()
        {
            using (SqlStandIn server = Companies())
            {
                Ui.Run(() =>
                {
                    FrmVeriTabanı form = server.Open("DROP");
                    DataGridView grid = Ui.Field<DataGridView>(form, "dgDrop");
                    Ui.Click(form, "button2");
                    // The two menu items act on the grid of the selected tab, so dgDrop is loaded
                    // first. Then all three check cells must flip together, on and then off.
                    Ui.Field<ToolStripMenuItem>(form, "tsTumunuSec").PerformClick();
                    Assert.Equal(new[] { "True", "True", "True" }, Column(grid, "ddisaret"));
                    Ui.Field<ToolStripMenuItem>(form, "isaretikaldir").PerformClick();
                    Assert.Equal(new[] { "False", "False", "False" }, Column(grid, "ddisaret"));
                });
            }
        }

        [Fact]
        public void BulkCommandRunsKomutSqlOnEachCheckedDatabaseAndAFailureStopsNoOther()
        {
            // The form looks for komut.sql in the executable's folder when it opens, so the file
            // must exist before Open. The final queries show that @1 is replaced by each
            // database's own name.
            string komut = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "komut.sql");
            File.WriteAllText(komut, "INSERT INTO NOTLAR (ad) VALUES ('@1')");
            try
            {
                using (SqlStandIn server = Companies())
                {
                    // Only two of the three databases get a NOTLAR table. The third row fails with
                    // the server's error in its own message cell, and rows 0 and 1 still report
                    // success.
                    server.Query("RALVARO_0001_" + Year, "CREATE TABLE NOTLAR (ad nvarchar(50))");
                    server.Query("RALVARO_0001_" + LastYear, "CREATE TABLE NOTLAR (ad nvarchar(50))");
                    Ui.Run(() =>
                    {
                        FrmVeriTabanı form = server.Open("TOPLUISLEM");
                        Assert.Equal("Program Dizini Altında komut.Sql Dosyası Bulundu...", Ui.Field<Label>(form, "lblTopluInfo").Text);
                        DataGridView grid = Ui.Field<DataGridView>(form, "gvTopluKomut");
                        Ui.Click(form, "button1");
                        foreach (DataGridViewRow row in grid.Rows)
                            row.Cells["dtTopluisaret"].Value = true;
                        Ui.Click(form, "btnCalistir");
                        Assert.Equal("KOMUT BAŞARIYLA TAMAMLANDI", grid.Rows[0].Cells["dtTopluMesaj"].Value);
                        Assert.Equal("KOMUT BAŞARIYLA TAMAMLANDI", grid.Rows[1].Cells["dtTopluMesaj"].Value);
                        Assert.Contains("Invalid object name 'NOTLAR'", (string)grid.Rows[2].Cells["dtTopluMesaj"].Value);
                    });
                    Assert.Equal("RALVARO_0001_" + Year, server.Query("RALVARO_0001_" + Year, "SELECT ad FROM NOTLAR").Rows[0][0]);
                    Assert.Equal("RALVARO_0001_" + LastYear, server.Query("RALVARO_0001_" + LastYear, "SELECT ad FROM NOTLAR").Rows[0][0]);
                }
            }
            finally
            {
                File.Delete(komut);
            }
        }
    }
}

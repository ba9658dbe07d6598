/*
 * Covers sending a backup by mail from the backup tab, and the input checks of the mail dialog.
 * The first test marks two rows to get one refusal, then unmarks one. It registers a handler for
 * FrmEposta that reads the attachment label, fills the fields, sends and waits for the dialog's
 * worker. After Ui.Run the test compares the label with the zip's size and reads the single path
 * that smtp.Messages() returns. It then decodes the base64 attachment and requires it to match the
 * zip byte for byte. The second test opens the dialog from the main form's field and submits an
 * address without @ and an empty sender.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace GalriRo.Tests
{
    public class EpostaTests
    {
        [Fact]
        public void TheCheckedDatabaseIsBackedUpZippedAndMailedAndTwoAreRefused()
        {
            string database = "RALVARO_0001_" + DateTime.Now.Year;
            using (SqlStandIn server = new SqlStandIn())
            using (SmtpStandIn smtp = new SmtpStandIn())
            {
                server.Execute("CREATE DATABASE [" + database + "]");
                server.Execute("CREATE DATABASE [RALVARO_0002_" + DateTime.Now.Year + "]");
                // The handler sets attached inside Ui.Run, and the value is read only after Ui.Run
                // returns.
                string attached = null;
                Ui.Run(() =>
                {
                    FrmVeriTabanı main = server.Open("BACKUP");
                    DataGridView grid = Ui.Field<DataGridView>(main, "dgBackUp");
                    ToolStripMenuItem send = Ui.Field<ToolStripMenuItem>(main, "EpostaGonder");
                    Ui.Click(main, "BtnOnlineVtGetir");
                    grid.Rows[0].Cells["bkisaret"].Value = true;
                    grid.Rows[1].Cells["bkisaret"].Value = true;
                    send.PerformClick();
                    Assert.Equal("Aynı Anda 1'den Fazla Firma Yedeğini Eposta Gönderemezsiniz..", Assert.Single(Ui.Messages));

                    grid.Rows[1].Cells["bkisaret"].Value = false;
                    // The handler is registered before the second PerformClick. Waiting on
                    // backgroundWorker1 lets the send finish before the progress bar is checked
                    // and the dialog is closed.
                    Ui.Dialogs[typeof(FrmEposta)] = dialog =>
                    {
                        attached = ((FrmEposta)dialog).lblAttachFile.Text;
                        Ui.Field<TextBox>(dialog, "txtEposta").Text = "alici@example.com";
                        Ui.Field<TextBox>(dialog, "txtGonderen").Text = "Muhasebe";
                        Ui.Field<TextBox>(dialog, "txtKonu").Text = "Haftalik yedek";
                        Ui.Field<TextBox>(dialog, "txtIleti").Text = "Yedek ektedir.";
                        Ui.Click(dialog, "btnGonder");
                        Ui.WaitFor(() => !Ui.Field<System.ComponentModel.BackgroundWorker>(dialog, "backgroundWorker1").IsBusy);
                        Assert.False(Ui.Field<ProgressBar>(dialog, "pbMail").Visible);
                        dialog.Close();
                    };
                    send.PerformClick();
                    Assert.Contains("Eposta Gönderim İşlemi Başarılı... ", Ui.Messages);
                });
                string zip = Path.Combine(server.BackupFolder, database + ".zip");
                // The label shows the file name and then the byte length formatted with N0 and a
                // KB suffix. For example, a 12345-byte zip gives "( 12,345KB )" under a culture
                // that groups with commas, and the number is not divided by 1024.
                Assert.Equal(database + ".zip ( " + new FileInfo(zip).Length.ToString("N0") + "KB )", attached);
                string message = File.ReadAllText(Assert.Single(smtp.Messages()));
                Assert.Contains("To: alici@example.com", message);
                Assert.Contains("Subject: Haftalik yedek", message);
                Assert.Contains("Yedek ektedir.", message);
                // The regex skips from the part header naming the zip to the first blank line and
                // captures the base64 block after it. Convert.FromBase64String ignores the line
                // breaks inside that block.
                Match attachment = Regex.Match(message, "name=\"?" + database + ".zip\"?[\\s\\S]*?\r?\n\r?\n(?<data>[A-Za-z0-9+/=\r\n]+)");
                Assert.Equal(File.ReadAllBytes(zip), Convert.FromBase64String(attachment.Groups["data"].Value));
                // The archive must hold exactly one entry, the .BAK of the same database.
                using (Ionic.Zip.ZipFile archive = Ionic.Zip.ZipFile.Read(zip))
                    Assert.EndsWith(database + ".BAK", Assert.Single(archive.Entries).FileName);
            }
        }

        [Fact]
        public void AddressWithoutAtAndEmptySenderAreMarkedAndNothingIsSent()
        {
            Ui.Run(() =>
            {
                FrmVeriTabanı main = Ui.MainForm();
                FrmEposta eposta = Ui.Field<FrmEposta>(main, "Form_Eposta");
                eposta.Show();
                Ui.Field<TextBox>(eposta, "txtEposta").Text = "alici.example.com";
                Ui.Field<TextBox>(eposta, "txtGonderen").Text = "";
                Ui.Click(eposta, "btnGonder");

                // Both warning labels read "!!!", adreskontrol stays false, no message appears and
                // the worker never starts. A bad address stops the send before anything runs.
                Assert.Equal("!!!", Ui.Field<Label>(eposta, "lblEpostaUyari").Text);
                Assert.Equal("!!!", Ui.Field<Label>(eposta, "lblGonderenUyari").Text);
                Assert.False(eposta.adreskontrol);
                Assert.Empty(Ui.Messages);
                Assert.False(Ui.Field<System.ComponentModel.BackgroundWorker>(eposta, "backgroundWorker1").IsBusy);
            });
        }
    }
}

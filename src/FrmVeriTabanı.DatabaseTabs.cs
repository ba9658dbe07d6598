/*
 * Windows Forms event handlers for a SQL Server database management window, whose tab pages list
 * the online databases and detach, drop, attach, back up and restore them. Detach, drop and attach
 * run directly on the UI thread. Backup, grid restore, drag-and-drop restore and SQL server
 * browsing all run through the single backgroundWorker1: each caller passes a value whose text
 * names an enmIslemler member, and DoWork picks its branch by comparing that text. The drag
 * handlers share state through fields, so the file arrays filled in DragEnter are the ones read
 * later by DragDrop or by the worker. Every start of the worker is guarded by IsBusy, so only one
 * of these jobs runs at a time.
 */
using System;
using System.IO;
using System.Drawing;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.ServiceProcess;
using System.Collections;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System.Configuration.Install;
using GalriRo.Properties;
using Ionic.Zip;

namespace GalriRo
{
    public partial class FrmVeriTabanı : Form
    {
        
        private void btnOnlineVeriTabanlariListele_Click(object sender, EventArgs e)
        {
            try
            {
                // A titled list is loaded when general definitions exist on the connected server.
                // If that check or the titled query throws, the catch loads the list without
                // titles instead. The grid and the binding source are both bound straight to the
                // same DataTable.
                if (RalvaroGenelTanimVarmi(this.SqlServer))
                {
                    DataTable dt = OnlineVtSorgulaFirmaUnvanli();
                    dgDetach.DataSource = dt;
                    bsDetach.DataSource = dt;
                }
                else
                {
                    DataTable dt = OnlineVtSorgulaFirmaUnvanSiz();
                    dgDetach.DataSource = dt;
                    bsDetach.DataSource = dt;
                }
                // The count comes from the grid's rows, so it reflects what was bound. The catch
                // path below leaves this label unchanged.
                lblStat.Text = string.Concat(dgDetach.Rows.Count.ToString(), " Veritabanı Listelendi...");
            }
            catch (Exception)
            {
                DataTable dt = OnlineVtSorgulaFirmaUnvanSiz();
                dgDetach.DataSource = dt;
                bsDetach.DataSource = dt;
            }
        }
        private void tabSecenekler_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Year spinners are reset to the current year each time their tab is opened. Setting
            // Value throws if the year lies outside the spinner's Minimum and Maximum.
            AktifTabPage = tabSecenekler.SelectedIndex;
            
            if (this.tabSecenekler.SelectedTab == this.tabSecenekler.TabPages["YEDEKPLANI"])
            {
                nudYil.Value = DateTime.Now.Year;
            }
            if (this.tabSecenekler.SelectedTab == this.tabSecenekler.TabPages["DETACH"])
            {
                nudDetachYil.Value = DateTime.Now.Year;
            }
            if (this.tabSecenekler.SelectedTab == this.tabSecenekler.TabPages["DROP"])
            {
                nudDropYil.Value = DateTime.Now.Year;
            }
            if (this.tabSecenekler.SelectedTab == this.tabSecenekler.TabPages["BACKUP"])
            {
                nudYedekYil.Value = DateTime.Now.Year;
            }
            if (this.tabSecenekler.SelectedTab == this.tabSecenekler.TabPages["TOPLUISLEM"])
            {
                nudTopluYil.Value = DateTime.Now.Year;
                // The bulk-operation tab looks for komut.sql directly under the program path, and
                // blnSqlKomutDosyaVarmi records whether it was found.
                if (File.Exists(strProgramPath + @"\komut.sql"))
                {
                    lblTopluInfo.Text = "Program Dizini Altında komut.Sql Dosyası Bulundu...";
                    blnSqlKomutDosyaVarmi = true;
                }
                else
                {
                    lblTopluInfo.Text = "Program Dizini Altında komut.sql Dosyası Bulunamadı...";
                    lblTopluInfo.ForeColor = System.Drawing.Color.Red;
                    blnSqlKomutDosyaVarmi = false;
                }
            }
            // The service state is checked on every tab change, not only on one tab. Install and
            // uninstall are enabled as opposites, so only the action that fits the current state
            // is available.
            if (ServisVarmi(strServisAdi))
            {
                btnServisKaldir.Enabled = true;
                btnKur.Enabled = false;
                cbServisYuklumu.Checked=true;
            }
            else
            {
                btnServisKaldir.Enabled = false;
                btnKur.Enabled = true;
                cbServisYuklumu.Checked=false;
            }
        }

        private void btnKaldır_Click(object sender, EventArgs e)
        {

            // DetachCount is a field, not a local, so it is reset to zero on every exit path
            // below. Otherwise the next click would add to an old total.
            for (int i = 0; i < dgDetach.Rows.Count; i++)
            {
                // IsTrue is used on the checkbox cell rather than a direct cast, so a cell that
                // was never ticked can still be read.
                if (IsTrue(dgDetach.Rows[i].Cells["dtisaret"].Value)==true)
                {
                    DetachCount++;
                }
            }
            if (DetachCount > 0)
            {
                DialogResult dlgR = MessageBox.Show(string.Concat(DetachCount.ToString(), " Adet İşaretlenmiş Veritabanı SQL Server Üzerinden Kaldırılacak... Eminmisiniz ?"), "Veritabanı Kaldırma İşlemi", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dlgR == DialogResult.Yes)
                {
                    // The progress bar counts checked rows only, so it advances once per
                    // successful detach rather than once per grid row.
                    pbStatus.Maximum = DetachCount;
                    pbStatus.Minimum = 0;
                    pbStatus.Value = 0;
                    pbStatus.Visible = true;
                   
                    for (int i = 0; i < dgDetach.Rows.Count; i++)
                    {
                        if (IsTrue(dgDetach.Rows[i].Cells["dtisaret"].Value) == true)
                        {
                            try
                            {
                                // Each checked database is detached through the sp_detach_db
                                // system procedure, using the shared connection and the value in
                                // the row's name column.
                                SqlCommand db = new SqlCommand("sp_detach_db", RalvaroSqlCnn);
                                db.Parameters.AddWithValue("@dbname", dgDetach.Rows[i].Cells["name"].Value);
                                db.CommandType = CommandType.StoredProcedure;
                                db.ExecuteNonQuery();
                                
                                pbStatus.Value++;
                                // The label shows the zero-based row index i, not a running count.
                                // For example, the first grid row reads "0." even if it is the
                                // first detach.
                                lblStat.Text = i.ToString() + ". Veritabanı İşlemi Devam Ediyor... / " + DetachCount.ToString();
                            }
                            catch (Exception ex)
                            {
                                // A failure is written into that row's message cell, and the loop
                                // goes on to the next row instead of stopping.
                                dgDetach.Rows[i].Cells["dtMesaj"].Value = ex.Message;
                                blnHataVarmi = true;
                            }
                            // blnHataVarmi is cleared after every row, so this check only sees an
                            // error raised by the current row.
                            if (blnHataVarmi==false)
                            {
                                dgDetach.Rows[i].Cells["dtMesaj"].Value = "Detach İşlemi Başarıyla Gerçekleşti...";
                                // The SMO database collection is refreshed so that later SMO reads
                                // no longer include the detached database.
                                SqlServer.Databases.Refresh();
                                // This scroll keeps ten rows above the current one in view. For
                                // example, at row 15 the grid scrolls so that row 5 is at the top.
                                if (i >= 10)
                                {
                                    dgDetach.FirstDisplayedScrollingRowIndex=i-10;
                                }
                            }
                        }
                        // The loop runs on the UI thread, so DoEvents lets the grid, label and
                        // progress bar repaint between detaches.
                        System.Windows.Forms.Application.DoEvents();
                        blnHataVarmi = false;
                    }
                    pbStatus.Visible = false;
                    lblStat.Text = "İşlem Tamamlandı...";
                    DetachCount = 0;
                }
                else
                {
                    DetachCount = 0;
                
                }
            }
            else
            {
                MessageBox.Show("İşaretlenmiş Veritabanı Bulunamadı", "Veritabanı Kaldırma", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        private void panel1_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // The dropped paths are stored in a field so that panel1_DragDrop can read them
                // later.
                DragDropDosyalarAttach = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                bool basarili = true;
                // The loop breaks after its first pass, so only the first dropped file's extension
                // decides whether the drop is accepted. Only ".mdf" and ".MDF" are matched; mixed
                // case is not.
                foreach (string dosya in DragDropDosyalarAttach)
                {
                    if (Path.GetExtension(dosya) == ".mdf" || Path.GetExtension(dosya) == ".MDF")
                    { 
                    
                    }
                    else
                        basarili = false;
                    break;
                }
                if (basarili)
                {
                    // Inside this branch basarili is always true, so the effect becomes Copy. A
                    // rejected drop only gets the cancel image.
                    e.Effect = basarili ? DragDropEffects.Copy : DragDropEffects.None;
                    panel1.BackgroundImage = Resources._1362328090_ark2;
                }
                else
                    panel1.BackgroundImage = Resources._1362343293_button_cancel;
            }
        }
        private void panel1_DragDrop(object sender, DragEventArgs e)
        {
            bool basarili = true;
            ArrayList arl = new ArrayList();
            // The list of online databases is queried once, before any file is processed.
            DataTable dtQueryOnlineDatabases = OnlineVtSorgulaWithFiles();
            try
            {

                foreach (string  dosya in DragDropDosyalarAttach)
	            {
                    // The first column of each row, uppercased with ".MDF" appended, is compared
                    // with the dropped file name. For example, a row STOK matches a dropped
                    // stok.mdf and blocks it.
                    foreach (DataRow drw in dtQueryOnlineDatabases.Rows)
                    {
                        if (drw[0].ToString().ToUpper() + ".MDF" == Path.GetFileName(dosya).ToUpper())
                        {                      
                            // basarili is never set back to true. After one name clash, the throw
                            // below ends the copy loop.
                            basarili=false;                            
                        }
                    }
                    if (basarili==true)
                    {
                        // The file is copied into the data folder shown in txtVeriTabaniYolu,
                        // overwriting any file with the same name there.
                        File.Copy(dosya, txtVeriTabaniYolu.Text + "\\" + Path.GetFileName(dosya), true);
                        arl.Add(dosya);
                        lbDragAndDrop.Items.Add(Path.GetFileName(dosya)+ " Dosyası Başarıyla Kopyalandı...");
                        Application.DoEvents();
                    }
                    else
                    {
                        // The throw is caught just below and only printed to the list box. Files
                        // copied before the clash stay in arl and are still attached in the next
                        // block.
                        throw new MyException(Path.GetFileName(dosya) + " Veritabanı SQL Sunucu Üzerinde Mevcut ATTACH İşlemi Yapılamadı...");
                    }
 	            }
                               
            }
            catch (Exception ex)
            {
                
               lbDragAndDrop.Items.Add(ex.Message);
            }

            try
            {
                foreach (object ls in arl)
                {
                    // Each copied file is attached from the data folder under its uppercased name
                    // without extension. For example, a dropped C:\in\Stok.mdf is copied to the
                    // data folder and attached as database STOK. The first attach failure stops
                    // the remaining ones.
                    AttachDataBase(txtVeriTabaniYolu.Text + "\\" + Path.GetFileName(ls.ToString().ToUpper()), Path.GetFileNameWithoutExtension(ls.ToString()).ToUpper());
                    lbDragAndDrop.Items.Add(Path.GetFileNameWithoutExtension(ls.ToString().ToUpper()) + " Veritabanı Attach İşlemi Başarılı...");
                    Application.DoEvents();
                }           
            }
            catch (Exception ex)
            {
                lbDragAndDrop.Items.Add(ex.Message);
            }
            // The panel image is reset after the whole drop completes, whether or not any step
            // failed.
            this.panel1.BackgroundImage = Resources._1362340696_kthememgr;
        }
        private void panel1_DragLeave(object sender, EventArgs e)
        {
            this.panel1.BackgroundImage = Resources._1362340696_kthememgr;
        }
        private void button1_Click(object sender, EventArgs e)
        {
            fbdDataKlasoruSec.ShowDialog();
            // An empty SelectedPath means no folder was chosen, so the backup folder and its flag
            // are only set for a real choice.
            if (!string.IsNullOrEmpty(fbdDataKlasoruSec.SelectedPath))
            {
                txtBackUpFolder.Text = fbdDataKlasoruSec.SelectedPath;
                KlasorYetkiVer(fbdDataKlasoruSec.SelectedPath);
                blnBackDizinSecili = true;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Dizin Seçimi Yapmadınız..");            
            }
        }
        private void btnYedeklemeBaslat_Click(object sender, EventArgs e)
        {
            // While the worker is busy, the click does nothing and shows no message.
            if (backgroundWorker1.IsBusy != true)
            {
                int backupSayac = 0;
                // Any text already in the backup-folder box counts as a chosen folder, even if it
                // was typed rather than picked. The flag is set here but never cleared here.
                if (txtBackUpFolder.Text != null & txtBackUpFolder.Text != "")
                {
                    blnBackDizinSecili = true;
                }
                for (int i = 0; i < dgBackUp.Rows.Count; i++)
                {
                    // The checked rows are counted first because this count sets the progress bar
                    // maximum and appears in the confirmation text. With no checked rows, nothing
                    // happens.
                    if (IsTrue(dgBackUp.Rows[i].Cells["bkisaret"].Value)) backupSayac++;
                }

                if (backupSayac > 0)
                {
                    if (blnBackDizinSecili)
                    {

                        DialogResult dlgrs = MessageBox.Show(backupSayac.ToString() + " Veritabanı " + txtBackUpFolder.Text + " Dizinine Yedeklenecek", "Yedekleme İşlemini Onayla", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        if (dlgrs == DialogResult.Yes)
                        {
                            btnBackUpDurdur.Visible = true;
                            pbBackUp.Visible = true;
                            pbBackUp.Maximum = backupSayac;
                            // The worker picks its job by comparing e.Argument.ToString() with
                            // enum member names, so the entry of aryIslemler at enmIslemler.Backup
                            // must print exactly as that name or the worker does nothing.
                            backgroundWorker1.RunWorkerAsync(aryIslemler[(int)enmIslemler.Backup]);                           
                        }
                    }
                    else
                    {
                        MessageBox.Show("Lütfen Yedekleme Dizinini Belirtin...", "Yedek Alma İşlemi", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        // The box turns red and the folder picker opens at once, so the user can
                        // supply the missing folder before clicking again.
                        txtBackUpFolder.BackColor = Color.Red;
                        btnBackUpDizinSec.PerformClick();
                    }
                }
            }
        }
        private void BtnOnlineVtGetir_Click(object sender, EventArgs e)
        {
            // The grid is only filled when blnSqlBaglanti is set. The status label below is
            // updated either way, reporting whatever the grid already holds.
            if (blnSqlBaglanti)
            { 
                try
                {
                    // As in the detach tab, the titled list is used when general definitions
                    // exist, with the untitled list as the fallback. Here the grid is bound
                    // through bsBackUp instead of straight to the table.
                    if (RalvaroGenelTanimVarmi(SqlServer))
                    {
                        DataTable dt = OnlineVtSorgulaFirmaUnvanli();
                        bsBackUp.DataSource = dt;
                        dgBackUp.DataSource = bsBackUp;
                    }
                    else
                    {
                        DataTable dt = OnlineVtSorgulaFirmaUnvanSiz();

                        bsBackUp.DataSource =dt;
                        dgBackUp.DataSource = bsBackUp;
                    }
                }
                catch(Exception)
                {
                    DataTable dt = OnlineVtSorgulaFirmaUnvanSiz();
                    bsBackUp.DataSource = dt;
                    dgBackUp.DataSource = bsBackUp;
                }
               
            }
            lblStat.Text = string.Concat(dgBackUp.Rows.Count.ToString(), " Veritabanı Listelendi...");
        }
        private void btnYedekleriSorgula_Click(object sender, EventArgs e)
        {
            try
            {
                DirectoryInfo DiBackUp = new DirectoryInfo(txtBackUpFolder.Text);
                FileInfo[] fiDiretoryFiles = DiBackUp.GetFiles();
                ArrayList ary = new ArrayList();
                foreach (FileInfo eleman in fiDiretoryFiles)
                {
                    // A file is kept when its uppercased name contains ".BAK" anywhere, not only
                    // at the end, so a name like x.bak.old is also listed.
                    if (eleman.Name.ToUpper().IndexOf(".BAK") != -1)
                    {
                        Yedekler besYedekler = new Yedekler();
                        besYedekler.clsBackUpDosyaAdi = eleman.Name;
                        besYedekler.clsBackUpDosyaPath = eleman.FullName;
                        ary.Add(besYedekler);
                    }
                }

                // The grid binds to the Yedekler objects, so its columns come from their
                // properties, for example clsBackUpDosyaPath, which is read back below.
                dgReStore.DataSource = ary;
                for (int i = 0; i < dgReStore.Rows.Count; i++)
                {
                    // BackUpFileInfo is given each backup path together with its row index, one
                    // call per listed file.
                    BackUpFileInfo(dgReStore.Rows[i].Cells["clsBackUpDosyaPath"].Value.ToString(),i);
                }
               
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // This runs even after an error. Every row's restore checkbox gets a real false,
            // because btnGeriAl_Click and the worker cast that cell straight to bool.
            for (int i = 0; i < dgReStore.Rows.Count; i++)
            {
                dgReStore.Rows[i].Cells["rsisaret"].Value = false;
            }
        }
        private void button1_Click_1(object sender, EventArgs e)
        {
            try
            {

                // The list without titles is loaded when there are no general definitions, or
                // when this check or the titled query throws.
                if(RalvaroGenelTanimVarmi(this.SqlServer))
                {
                    DataTable dt =  OnlineVtSorgulaFirmaUnvanli();
                    bsDrop.DataSource = dt;
                    dgDrop.DataSource = bsDrop;
                }
                else
                {
                    DataTable dt = OnlineVtSorgulaFirmaUnvanSiz();
                    bsDrop.DataSource = dt;
                    dgDrop.DataSource = bsDrop;
                }
            }
            catch (Exception)
            {
                DataTable dt = OnlineVtSorgulaFirmaUnvanSiz();
                bsDrop.DataSource = dt;
                dgDrop.DataSource = bsDrop;
            }
        }
        private void btnGeriAl_Click(object sender, EventArgs e)
        {
            if (backgroundWorker1.IsBusy != true)
            { 
                int say=0;
                for (int i = 0; i < dgReStore.Rows.Count; i++)
                {
                    // Unlike the other tabs, this uses a direct bool cast. It relies on
                    // btnYedekleriSorgula_Click having set every rsisaret cell.
                    if ((bool)dgReStore.Rows[i].Cells["rsisaret"].Value)
                    {
                        say++;
                    }
                }
                if (say > 0)
                {
                    DialogResult sor = MessageBox.Show(say.ToString() + " Yedek Dosya Geri Yüklenecek, İşleme Devam Edilsin mi ?", "Veritabanı Geri Yükleme İşlemleri", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    // The progress maximum is set before the user answers, so it is also changed
                    // when the user declines.
                    pbRestore.Maximum = say;
                    if (sor == DialogResult.Yes)
                    {
                        // As with backup, the entry at enmIslemler.Restore must print as that name
                        // for the restore branch to run.
                        backgroundWorker1.RunWorkerAsync(aryIslemler[(int)enmIslemler.Restore]);
                        // The stop button and progress bar are shown after the worker starts. This
                        // can happen because RunWorkerAsync returns at once.
                        btnRestoreDurdur.Visible = true;
                        pbRestore.Visible = true;
                   
                    }
                }
                else
                {
                    MessageBox.Show("İşaretlenmiş Yedek Dosya Bulunamadı...", "Geri Alma İşlemi", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                MessageBox.Show("Şu Anda Başka Bir Veritabanı İşlemi Gerçekleştiriliyor, Lütfen Daha Sonra Tekrar Deneyiniz...", "Geri Alma İşlemi", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            }
        }
  
        #region Labeller
        private void pbOpenFolder_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                // Process.Start on a folder path opens that folder in the Windows shell. A missing
                // or invalid path raises an exception, which is shown as a message.
                System.Diagnostics.Process.Start(txtVeriTabaniYolu.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void pictureBox3_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(txtBackUpFolder.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// Drop runs on the UI thread, one DropDataBase call per checked row. Each call gets the
        /// row's ddname value and row index.
        /// </summary>
        private void btnDrop_Click(object sender, EventArgs e)
        {
            int say = 0;
            for (int i = 0; i < dgDrop.Rows.Count; i++)
            {
                if (IsTrue(dgDrop.Rows[i].Cells["ddisaret"].Value))
                {
                    say++;
                }
            }
            if (say > 0)
            {
                DialogResult sor = MessageBox.Show(say.ToString() + " Veritabanı SQL Sistemden Kaldırılacak", "Veritabanı Silme İşlemleri", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (sor == DialogResult.Yes)
                {
                    // Rows are read again here, so only boxes still checked after the confirmation
                    // are dropped.
                    for (int i = 0; i < dgDrop.Rows.Count; i++)
                    {
                        if (IsTrue(dgDrop.Rows[i].Cells["ddisaret"].Value))
                        {
                            DropDataBase(dgDrop.Rows[i].Cells["ddname"].Value.ToString(),i);
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("İşaretlenmiş Veritabanı Bulunamadı", "Kaldırma İşlemleri", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        private void label1_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(txtVeriTabaniYolu.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void label2_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(txtBackUpFolder.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }
        /// <summary>
        /// Runs on the worker thread. It reads grid cells directly, but every dialog and control
        /// change goes through Invoke to the window's thread.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // Get the BackgroundWorker object that raised this event.
            BackgroundWorker worker = (BackgroundWorker)sender;
            
                // Both sides are compared as text. The caller may pass a string from aryIslemler
                // or the enum value itself, and either matches as long as it prints as the member
                // name.
                if (e.Argument.ToString() == enmIslemler.Restore.ToString())
                {
                    for (int i = 0; i < dgReStore.Rows.Count; i++)
                    {
                        // Unchecked rows are skipped but still reach the cancellation check. A
                        // cancel therefore takes effect after at most one more row.
                        if ((bool)dgReStore.Rows[i].Cells["rsisaret"].Value)
                        {

                            // GuncelSatirNo holds the row index of the restore in progress, in a
                            // field.
                            GuncelSatirNo = i;

                            // The target name, the backup path, the row index, and the original
                            // data and log file names all come from the same grid row.
                            RestoreDatabase(dgReStore.Rows[i].Cells["rsdbname"].Value.ToString(), dgReStore.Rows[i].Cells["clsBackUpDosyaPath"].Value.ToString(), i, dgReStore.Rows[i].Cells["rsOzgunDosya"].Value.ToString(), dgReStore.Rows[i].Cells["rsOzgunLogDosya"].Value.ToString());
                            if (i >= 10)
                            {
                                // The scroll is invoked because the grid belongs to the UI thread.
                                // The lambda captures the loop variable i.
                                Invoke((MethodInvoker)delegate { dgReStore.FirstDisplayedScrollingRowIndex = i - 10; });
                            }
                            Invoke((MethodInvoker)Application.DoEvents);
                            // ReportProgress needs WorkerReportsProgress to be true, or it throws.
                            // The ProgressChanged handler below is empty.
                            worker.ReportProgress(i);
                        }
                        // CancelAsync only sets CancellationPending, so the restore already
                        // running finishes before the loop breaks.
                        if (worker.CancellationPending == true)
                        {

                            e.Cancel = true;
                            Invoke((MethodInvoker)delegate { MessageBox.Show("İşlem Kullanıcı Tarafından İptal Edildi...", "Yedek Geri Alma  İşlemleri", MessageBoxButtons.OK, MessageBoxIcon.Exclamation); });
                            break;
                        }
                       
                    }

                    Invoke((MethodInvoker)delegate { btnRestoreDurdur.Visible = false; });
                }
                if (e.Argument.ToString() == enmIslemler.Backup.ToString())
                {
                    for (int i = 0; i < dgBackUp.Rows.Count; i++)
                    {
                        // The try covers each row on its own, so one failed backup is shown and
                        // the loop goes on to the next database.
                        try
                        {
                            if (IsTrue(dgBackUp.Rows[i].Cells["bkisaret"].Value))
                            {
                                // Each checked database is backed up into the chosen folder,
                                // passing its row index and false as the last argument.
                                DbBackUp(dgBackUp.Rows[i].Cells["bkname"].Value.ToString(), txtBackUpFolder.Text, i, false);                        
                            }

                            if (worker.CancellationPending == true)
                            {

                                e.Cancel = true;
                                Invoke((MethodInvoker)delegate { MessageBox.Show("İşlem Kullanıcı Tarafından İptal Edildi...", "Yedek  Alma İşlemleri", MessageBoxButtons.OK, MessageBoxIcon.Exclamation); });
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Invoke((MethodInvoker)delegate { MessageBox.Show(ex.Message); });
                        }
                    }

                }
                if (e.Argument.ToString() == enmIslemler.SurekleBirak.ToString())
                {

                    // strBackPath stays null when more than one file was dropped, because the copy
                    // loop is then skipped.
                    string strBackPath = null;
                    if (blDragDropRestore == true)
                    {

                        // Only one file can be in this array here, since blDragDropRestore is true
                        // only for a single-file drop. The file is copied into the backup folder,
                        // overwriting any file with the same name.
                        foreach (string dosyam in DragDropDosyalarRestore)
                        {
                            try
                            {
                                File.Copy(dosyam, txtBackUpFolder.Text + "\\" + Path.GetFileName(dosyam), true);
                                strBackPath = txtBackUpFolder.Text + "\\" + Path.GetFileName(dosyam);
                                // BackUpFileInfo is called on the UI thread with just the copied
                                // path.
                                Invoke((MethodInvoker)delegate { BackUpFileInfo(strBackPath); });
                            }
                            catch (Exception)
                            {
                                // The rethrow ends DoWork. The worker then passes the exception to
                                // RunWorkerCompleted as e.Error, where it is shown.
                                throw;
                            }

                        }
                    }
                    else
                    {
                        Invoke((MethodInvoker)delegate
                        {
                            MessageBox.Show("Bu Bölümde Birden Fazla BACKUP Dosyası Üzerinde İşlem Yapamazsınız...");
                            panel2.BackgroundImage = Resources._1362340696_kthememgr;
                        });
                    }
                    // The confirmation, the dialogs and the labels belong to the window's thread.
                    Invoke((MethodInvoker)delegate
                    {
                        if (blDragDropRestoreBasarili)
                        {
                            // The default button is No, so pressing Enter does not start a restore
                            // by accident.
                            DialogResult secenek = MessageBox.Show(lblSonucVeritabani.Text + " Veritabanı Geri Yüklenecek, İşleme Devam Edilsin mi ?", "Yedek Gerialma İşlemleri", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                            if (secenek == DialogResult.Yes)
                            {
                                FrmDragDropReStore drgReStore = new FrmDragDropReStore();
                                drgReStore.ShowDialog();
                                // blnSecenek, read after the dialog closes, chooses between a full
                                // restore, which uses the labels filled from the backup file, and
                                // the modular restore form.
                                if (drgReStore.blnSecenek == true)
                                {
                                    RestoreDatabase(lblSonucVeritabani.Text, strBackPath, lblOzgunDosya.Text, lblOzgunLogDosya.Text);
                                }
                                else
                                {
                                    // The modular form gets this window's connection, SMO server,
                                    // data folder, backup path and original file name before it
                                    // opens.
                                    FrmModulerGeriAlma Frm = new FrmModulerGeriAlma();
                                    Frm.RalvaroSqlCnn = RalvaroSqlCnn;
                                    Frm.SqlServer = SqlServer;
                                    Frm.txtVeritabaniYolu = txtVeriTabaniYolu.Text;
                                    Frm.strBackFilePath = strBackPath;
                                    Frm.strOzgunDosya = lblOzgunDosya.Text;
                                    Frm.ShowDialog();
                                }

                            }
                            else
                            {
                            
                                System.Windows.Forms.MessageBox.Show("Yedek Geri Yükleme İşlemlerinden Vazgeçildi...", "Yedek Gerialma İşlemleri", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                // Declining deletes the copy placed in the backup folder and
                                // clears every label that described the backup.
                                File.Delete(strBackPath);
                                lblSonucMesaj.Text = null;
                                lblSonucSonYedekTarih.Text = null;
                                lblSonucVeritabani.Text = null;
                                lblSonucYedekAlinanSunucu.Text = null;
                                lblSonucYedekVersion.Text = null;
                                lblOzgunDosya.Text = null;
                                lblOzgunLogDosya.Text = null;
                            }
                        }
                        else
                        {
                            MessageBox.Show("Yedek Dosya Bilgileri Alınamadı !!!");
                        }
                    });
                }
                if (e.Argument.ToString() == enmIslemler.SQL_BROWSE.ToString())
                {
                    Invoke((MethodInvoker)delegate
                    {
                        // The connect button is moved and disabled while the server list loads.
                        // SqlServerBrowser then runs on the worker thread, outside this Invoke.
                        LctBaglanButon.X = 49;
                        LctBaglanButon.Y = 125;
                        btnBaglan.Location = LctBaglanButon;
                        pbSqlBrowser.Location = LctSqlBrowserProgress;
                        pbSqlBrowser.Visible = true;
                        btnBaglan.Enabled = false;
                        lblSqlBrowser.Text = "<-- SQL SUNUCULAR LİSTELENİYOR, LÜTFEN BEKLEYİNİZ...";
                    });
                    SqlServerBrowser();
                }
        }
        private void button1_Click_2(object sender, EventArgs e)
        {
            // This stop button asks for confirmation first. btnBackUpDurdur_Click cancels without
            // asking.
            DialogResult durdur = MessageBox.Show("Yedek Geri Yükleme İşlemi İptal Edilsin mi ?", "Yedek Gerialma İşlemleri", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (durdur==DialogResult.Yes) 
            { 
                // Cancelling is cooperative: DoWork checks CancellationPending between rows.
                // CancelAsync throws if WorkerSupportsCancellation is false.
                backgroundWorker1.CancelAsync();            
            }
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // After a successful run, both progress bars and the backup stop button are reset
            // whatever the job was. Only one job can have been running.
            if (e.Error == null)
            {
                pbRestore.Visible = false;

                 pbRestore.Minimum=0;
                 pbRestore.Maximum=0;
                 pbRestore.Value=0;

                 pbBackUp.Value = 0;
                 pbBackUp.Minimum = 0;
                 pbBackUp.Maximum = 0;

                 pbBackUp.Visible= false;
                 btnBackUpDurdur.Visible=false;
                 lblStat.Text = "İşlem Tamamlandı";
                // The server list is shown only when blnSqlBrowsBittimi is set. With no servers
                // found, the combo box shows a message instead of a selection.
                if (blnSqlBrowsBittimi == true)
                {
                    cbServerList.Location = LctDropDownSqlBrowser;
                    pbSqlBrowser.Visible = false;
                    cbServerList.DropDownStyle = ComboBoxStyle.DropDownList;
                    cbServerList.Visible = true;
                    btnBaglan.Enabled = true;
                    if (cbServerList.Items.Count > 0)
                    {
                        cbServerList.SelectedIndex = 0;
                    }
                    else
                    {
                        cbServerList.Text = "Herhangi Bir Sunucu Bulunamadı...";
                    }
                    lblSqlBrowser.Text = null;
                    pbSqlBrowser.Value = 0;
                }
            }
            else
            {
                MessageBox.Show(e.Error.ToString());
            }
            // The browse flag is cleared after every run, including failed ones, so a later backup
            // or restore does not redo the server-list layout.
            blnSqlBrowsBittimi = false;
        }
        private void btnBackUpDurdur_Click(object sender, EventArgs e)
        {
            // The backup stop button cancels at once, with no confirmation.
            backgroundWorker1.CancelAsync();
            
        }
        private void panel2_DragDrop(object sender, DragEventArgs e)
        {
            if (backgroundWorker1.IsBusy!=true)
            {
                // The enum value itself is passed here. DoWork matches it by its printed name.
                backgroundWorker1.RunWorkerAsync(enmIslemler.SurekleBirak);
            }
            else
            {
                MessageBox.Show("Şu Anda Başka Bir Veritabanı İşlemi Gerçekleştiriliyor...");
            }
            // The panel image resets even when the drop was refused because the worker was busy.
            this.panel2.BackgroundImage = Resources._1362340696_kthememgr;
        }

        private void panel2_DragEnter(object sender, DragEventArgs e)
        {
            bool basarili = true;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                DragDropDosyalarRestore = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                // As with panel1, the loop breaks after its first pass, so only the first file's
                // extension is checked, and only ".bak" or ".BAK" matches.
                foreach (string dosya in DragDropDosyalarRestore)
                {
                    if (Path.GetExtension(dosya) == ".bak" || Path.GetExtension(dosya) == ".BAK")
                    {

                    }
                    else
                        basarili = false;
                    break;
                }
                if (basarili)
                {
                    e.Effect = basarili ? DragDropEffects.Copy : DragDropEffects.None;
                    panel2.BackgroundImage = Resources._1362328090_ark2;
                }
                else
                    panel2.BackgroundImage = Resources._1362343293_button_cancel;
                //Geri yükleme otomatiği sadece tek veritabanı için geçerli ,
                //kopyalanan dosya sayısı 1 den fazla ise otomatik geri yükleme yapılamayacaktır.
                if (DragDropDosyalarRestore.Length > 1)
                {
                    // For example, dropping two .bak files sets this to false. The worker then
                    // shows a message instead of copying anything.
                    blDragDropRestore = false;
                }
                else
                {
                    blDragDropRestore = true;
                }
            }
        }
        private void panel2_DragLeave(object sender, EventArgs e)
        {
            this.panel2.BackgroundImage = Resources._1362340696_kthememgr;
        }
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        private void rbGunluk_CheckedChanged(object sender, EventArgs e)
        {
            if (rbGunluk.Checked)
            {
                foreach (Control oControl in gbGunler.Controls)
                {
                    oControl.Enabled = false;
                    // Daily mode disables every day checkbox and sets BackUpPlanTip to 0. Leaving
                    // daily mode re-enables the boxes but does not change BackUpPlanTip.
                    BackUpPlanTip = 0;
                }
            }
            else
            {
                foreach (Control oControl in gbGunler.Controls)
                {
                    oControl.Enabled = true;
                }
            }
        }
        private void cbPazartesi_CheckedChanged(object sender, EventArgs e)
        {
            // This runs on both check and uncheck, so unchecking Monday still sets the day to
            // Monday. DayOfWeek puts Sunday at 0, so Monday is stored as 1.
            Gunler_Check_Box_Temizle(cbPazartesi);
            BackUpSeciliGun = (int)DayOfWeek.Monday;
        }
        private void cbSali_CheckedChanged(object sender, EventArgs e)
        {
            Gunler_Check_Box_Temizle(cbSali);
            // As with Monday, the handler runs on every change of the box. Tuesday is stored as 2.
            BackUpSeciliGun = (int)DayOfWeek.Tuesday;
        }
        private void cbCarsamba_CheckedChanged(object sender, EventArgs e)
        {
            Gunler_Check_Box_Temizle(cbCarsamba);
            // Wednesday is stored as 3, taken from the DayOfWeek value.
            BackUpSeciliGun = (int)DayOfWeek.Wednesday;
        }
        
    }
}

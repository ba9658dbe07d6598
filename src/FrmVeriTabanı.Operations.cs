/*
 * Runs the main form's SQL Server maintenance: backup, restore, attach, drop and the name lookup
 * for detached files. These go through the shared connection RalvaroSqlCnn or SMO Server objects.
 * Alongside them sit helpers for Windows services, folder permissions, a cloud connection and a
 * program self-update over FTP. Most methods report into a grid row picked by the caller's row
 * index, or into result labels, and turn errors into that text or a message box instead of
 * throwing. Each restore hooks an info-message handler onto the shared connection only while its
 * command runs, so progress and server errors reach the grid or label. T-SQL is built by string
 * formatting after names pass through the two quoting helpers.
 */
using System;
using System.Configuration.Install;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Mail;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zip;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.Win32;
namespace GalriRo
{
    public partial class FrmVeriTabanı : Form
    {
        /// <summary>
        /// Downloads a version file whose first line is an integer and compares it with
        /// versionnumarası. If the download is newer and the user agrees, it swaps the executable:
        /// the current file is renamed aside, the new one is downloaded under a temporary name and
        /// moved into place, then started before this instance exits. An equal number only updates
        /// the status label; a lower number does nothing.
        /// </summary>
        public void ProgramGuncelle()
        {
            try
            {
                // One client with one set of credentials serves both downloads.
                WebClient client=new WebClient();
                client.Credentials = new NetworkCredential(Kripto.Decrypt("FTP_USERNAME_PLACEHOLDER", GalriRo.Properties.Resources.sss), Kripto.Decrypt("FTP_PASSWORD_PLACEHOLDER", Properties.Resources.sss));
                
                byte[] datas = client.DownloadData("ftp://updates.example/VERSION.INI");
                FileStream streams = File.Create(strProgramPath + "\\VERSION.INI");
                streams.Write(datas, 0, datas.Length);
                streams.Close();
                
                if (System.IO.File.Exists(strProgramPath + "\\VERSION.INI"))
                {
                    // Code page 1254 is the Windows Turkish encoding, the same one used for the
                    // ReStore.sql file written below.
                    System.IO.StreamReader myFile = new System.IO.StreamReader(
                        strProgramPath + "\\VERSION.INI", System.Text.Encoding.GetEncoding(1254));
                    int dosyaversion = 0;
                    try
                    {
                        // A non-numeric first line makes Convert.ToInt32 throw, which ends in the
                        // outer catch; the finally still closes the reader first.
                        dosyaversion = Convert.ToInt32(myFile.ReadLine());
                    }
                    finally
                    {
                        myFile.Close();
                    }
                    File.Delete(strProgramPath + "\\VERSION.INI");
                    if (versionnumarası < dosyaversion)
                    {
                        DialogResult result = MessageBox.Show("Programın Yeni Sürümü Mevcut.. Güncelleme İşlemlerine Başlansın mı? ", "Güncel Sürüm Bulundu", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result == System.Windows.Forms.DialogResult.Yes)
                        {
                            // Leftovers from an earlier update are removed first, because
                            // File.Move fails when the target name already exists.
                            if (File.Exists(this.strProgramPath + "\\GALRIRO-SIL.EXE")) File.Delete(this.strProgramPath + "\\GALRIRO-SIL.EXE");
                            if (File.Exists(this.strProgramPath + "\\GALRIRO2.EXE")) File.Delete(this.strProgramPath + "\\GALRIRO2.EXE");

                            // A running executable can be renamed on Windows but not overwritten,
                            // so it is moved aside to free its name for the download.
                            File.Move(this.strProgramPath + "\\GALRIRO.EXE", this.strProgramPath + "\\GALRIRO-SIL.EXE");

                            byte[] data = client.DownloadData("ftp://updates.example/GalriRo.exe");
                            FileStream stream = File.Create(this.strProgramPath + "\\GALRIRO2.EXE");
                            stream.Write(data, 0, data.Length);
                            stream.Close();
                            // The download is written under a temporary name and moved only once
                            // complete, so the executable name holds only a fully written file.
                            File.Move(this.strProgramPath + "\\GALRIRO2.EXE", this.strProgramPath + "\\GALRIRO.EXE");
                            Process.Start(this.strProgramPath + "\\GALRIRO.EXE");
                            // The new process starts before this one exits; the renamed old file
                            // stays on disk until the next update deletes it.
                            Application.Exit();
                        }
                    }
                    else if (versionnumarası == dosyaversion)
                    {
                        this.lblStat.Text = "Program Versiyonu Güncel... " + strversiontarihi + " : " + dosyaversion.ToString();
                    }
                }
                
            }
            catch (Exception hata)
            {
                // A failed download leaves the running program renamed: it is put back and the
                // user is told.
                if (!File.Exists(this.strProgramPath + "\\GALRIRO.EXE") && File.Exists(this.strProgramPath + "\\GALRIRO-SIL.EXE"))
                {
                    File.Move(this.strProgramPath + "\\GALRIRO-SIL.EXE", this.strProgramPath + "\\GALRIRO.EXE");
                    MessageBox.Show(hata.Message);
                }
                return;
            }
        }
        /// <summary>
        /// Doubles every closing bracket so a name placed inside [ ] stays one identifier, e.g. a]b
        /// becomes [a]]b]; null becomes empty.
        /// </summary>
        static string SqlAdiKoru(string ad)
        {
            return (ad ?? string.Empty).Replace("]", "]]");
        }
        /// <summary>
        /// Doubles every single quote so text placed inside '...' or N'...' stays one literal, e.g.
        /// a'b becomes 'a''b'; null becomes empty.
        /// </summary>
        static string SqlMetniKoru(string metin)
        {
            return (metin ?? string.Empty).Replace("'", "''");
        }
        #region RestoreDatabase
        /// <summary>
        /// Restores a backup file as DatabaseName, overwriting any database of that name. Both
        /// files are moved into the data folder in txtVeriTabaniYolu and named after the new
        /// database. It is called from a background worker, so the progress bar step goes through
        /// Invoke, and OnInfoMessage writes the server's messages to the dgReStore row
        /// GuncelSatirNo.
        /// </summary>
        public void RestoreDatabase(string DatabaseName , string filePath, int satirno,string OzgunDosya,string OzgunLogDosya)
        {
            try
            {
                // With this set, errors up to severity 16 arrive as InfoMessage events instead of
                // exceptions, so the handler shows them in the grid and ExecuteNonQuery does not
                // throw for them.
                this.RalvaroSqlCnn.FireInfoMessageEventOnUserErrors = true;
                this.RalvaroSqlCnn.InfoMessage += new SqlInfoMessageEventHandler(OnInfoMessage);
                SqlCommand Command = new SqlCommand();
                this.Invoke((MethodInvoker)delegate
                {
                    this.pbRestore.Value++;
                    Application.DoEvents();
                });

                // {0} is the quoted name used in file paths, {1} the backup path, {2} the data
                // folder, {3} and {4} the logical data and log names, {5} the bracketed database
                // name. For example, database STOK with folder D:\DATA gives D:\DATA\STOK.mdf and
                // D:\DATA\STOK_log.LDF. STATS = 5 makes the server report every 5 percent.
                Command.CommandText = string.Format("RESTORE DATABASE [{5}] FROM  DISK = N'{1}' WITH  FILE = 1, \n MOVE N'{3}' TO N'{2}\\{0}.mdf', \n MOVE N'{4}' TO N'{2}\\{0}_log.LDF',  NOUNLOAD, REPLACE,  STATS = 5   \n", SqlMetniKoru(DatabaseName), SqlMetniKoru(filePath), SqlMetniKoru(this.txtVeriTabaniYolu.Text), SqlMetniKoru(OzgunDosya), SqlMetniKoru(OzgunLogDosya), SqlAdiKoru(DatabaseName));
                Command.CommandTimeout = 10000;
                Command.Connection = this.RalvaroSqlCnn;
                // The exact command is saved to ReStore.sql in the program folder, replacing the
                // previous one, before it runs.
                File.WriteAllText(this.strProgramPath + "\\ReStore.sql", Command.CommandText, Encoding.GetEncoding(1254));
                Command.ExecuteNonQuery();
                
            }
            catch (Exception hata)
            {
                this.Invoke((MethodInvoker)delegate { MessageBox.Show(hata.Message); });
               
            }
            // Unhooking after the catch happens on success and failure alike, so later commands on
            // the shared connection no longer report into the grid and raise exceptions again.
            this.RalvaroSqlCnn.InfoMessage -= new SqlInfoMessageEventHandler(OnInfoMessage);
            this.RalvaroSqlCnn.FireInfoMessageEventOnUserErrors = false;
            
        }
         /// <summary>
         /// Runs the same restore as the overload above, but progress goes to lblSonucMesaj through
         /// OnInfoMessage2 and errors are shown directly, with no Invoke, so it expects the UI
         /// thread.
         /// </summary>
         public void RestoreDatabase(string DatabaseName, string filePath,string OzgunDosya,string OzgunLogDosya)
        {
            try
            {
                this.RalvaroSqlCnn.FireInfoMessageEventOnUserErrors = true;
                this.RalvaroSqlCnn.InfoMessage += new SqlInfoMessageEventHandler(OnInfoMessage2);
                SqlCommand Command = new SqlCommand();
                Application.DoEvents();

                Command.CommandText = string.Format("RESTORE DATABASE [{5}] FROM  DISK = N'{1}' WITH  FILE = 1, \n MOVE N'{3}' TO N'{2}\\{0}.mdf', \n MOVE N'{4}' TO N'{2}\\{0}_log.LDF',  NOUNLOAD, REPLACE,  STATS = 5   \n", SqlMetniKoru(DatabaseName), SqlMetniKoru(filePath), SqlMetniKoru(this.txtVeriTabaniYolu.Text), SqlMetniKoru(OzgunDosya), SqlMetniKoru(OzgunLogDosya), SqlAdiKoru(DatabaseName));
                Command.CommandTimeout = 10000;
                Command.Connection = this.RalvaroSqlCnn;
                Command.ExecuteNonQuery();

            }
            catch (Exception hata)
            {
                MessageBox.Show(hata.Message);

            }
            this.RalvaroSqlCnn.InfoMessage -= new SqlInfoMessageEventHandler(OnInfoMessage2);
            this.RalvaroSqlCnn.FireInfoMessageEventOnUserErrors = false;

        }
     #endregion
        /// <summary>
        /// Attaches a data file as a database by running CREATE DATABASE ... FOR ATTACH; only the
        /// primary file path is given. The USE [master] stays in effect on the shared connection
        /// afterwards. Server errors from ExecuteNonQuery are not caught here and reach the caller.
        /// </summary>
        public void DbAttach(string dbpath, string dbname)
        {
            SqlCommand dbexe = new SqlCommand();
            dbexe.Connection = this.RalvaroSqlCnn;
            try
            {

                dbexe.CommandText = string.Format("USE [master] \n CREATE DATABASE [{0}] ON \n ( FILENAME = N'{1}')  \n FOR ATTACH  \n ", SqlAdiKoru(dbname), SqlMetniKoru(dbpath));
            }
            catch (Exception)
            { }
            dbexe.ExecuteNonQuery();
        }
        #region Gunler_Check_Box_Temizle
        /// <summary>
        /// Makes the day checkboxes in gbGunler act like option buttons: when cb is checked, every
        /// other checkbox in the group is cleared, and unchecking cb changes nothing. Boxes are
        /// told apart by Text, so one with the same caption as cb is left as is.
        /// </summary>
        public void Gunler_Check_Box_Temizle(CheckBox cb)
        {
            if (cb.Checked == true)
            {
                foreach (Control c in this.gbGunler.Controls)
                {
                    if (c is CheckBox)
                    {
                        CheckBox cb2 = (CheckBox)c;
                        if (cb.Text != cb2.Text)
                        {
                            cb2.Checked = false;
                        }
                    }
                }
            }
        }
        #endregion
        #region KlasorOlustur
        /// <summary>
        /// Creates the folder only when it is missing and grants the local Users group full control
        /// on it; an existing folder keeps its permissions. Failures are shown in a message box.
        /// </summary>
        public void KlasorOlustur(string klasoryolu)
        {
            try
            {
                if (!Directory.Exists(klasoryolu))
                {
                    System.IO.Directory.CreateDirectory(klasoryolu);
                    DirectorySecurity sec1 = null;
                    DirectoryInfo dInfo1 = new DirectoryInfo(klasoryolu);
                    // The rule is added to the folder's existing access list rather than replacing
                    // it.
                    FileSystemAccessRule fSRule1 = new FileSystemAccessRule("Users", FileSystemRights.FullControl, AccessControlType.Allow);
                    sec1 = dInfo1.GetAccessControl();
                    sec1.AddAccessRule(fSRule1);
                    dInfo1.SetAccessControl(sec1);
                }
            }
            catch (Exception mess)
            {
                MessageBox.Show(mess.Message);
            }
        }
        #endregion
        /// <summary>
        /// Grants the same permission as KlasorOlustur, but on a folder that already exists; a
        /// missing folder is skipped silently. On failure the user is warned and the folder is
        /// opened in the shell so its permissions can be changed by hand.
        /// </summary>
        public void KlasorYetkiVer(string klasoryolu)
        {
            try
            {
                if (Directory.Exists(klasoryolu))
                {
                    DirectorySecurity sec1 = null;
                    DirectoryInfo dInfo1 = new DirectoryInfo(klasoryolu);
                    FileSystemAccessRule fSRule1 = new FileSystemAccessRule("Users", FileSystemRights.FullControl, AccessControlType.Allow);
                    sec1 = dInfo1.GetAccessControl();
                    sec1.AddAccessRule(fSRule1);
                    dInfo1.SetAccessControl(sec1);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("DATA VE BACKUP Klasörlerine Erişim Yetkiniz Yok. Lütfen Yetkileri Onaylayınız...", "Yetkilendirme İşlemi", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                try { Process.Start(klasoryolu); } catch (Exception) { }
            }
        }
        #region DbBackUp
        /// <summary>
        /// Writes a full backup of dbname to dbname.BAK in dbpath, e.g. SATIS into E:\YEDEK gives
        /// E:\YEDEK\SATIS.BAK. WITH INIT overwrites earlier backup sets in that file instead of
        /// appending. The result text reaches row satirno of dgBackUp through Invoke, since this
        /// runs on a worker thread. pbBackUp advances only on success and only when eposta is
        /// false.
        /// </summary>
        public void DbBackUp(string dbname, string dbpath, int satirno,bool eposta)
        {
            bool blHata = false;
            try
            {
                SqlCommand backUp = new SqlCommand();
                backUp.CommandText = string.Format("BACKUP DATABASE [{0}] TO DISK = '{1}' WITH INIT",
                   SqlAdiKoru(dbname), SqlMetniKoru(dbpath + "\\" + dbname + ".BAK"));
                backUp.Connection = this.RalvaroSqlCnn;
                backUp.ExecuteNonQuery();

                
            }
            catch (Exception mesaj)
            {
                this.Invoke((MethodInvoker)delegate { this.dgBackUp.Rows[satirno].Cells["bkMesaj"].Value = mesaj.Message; });
                blHata = true;
            }
            if (blHata==false)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    this.dgBackUp.Rows[satirno].Cells["bkMesaj"].Value = dbname + "  Veritabanı Başarıyla Yedeklendi...";
                    if (eposta==false)
                    {
                        this.pbBackUp.Value++;
                    }
                });
                
            }
        }
        #endregion
        #region BackUpFileInfo
        /// <summary>
        /// Reads a backup file's header and file list over a new SMO connection built from the
        /// login text boxes, and fills row satirno of dgReStore. Errors are not caught here and
        /// reach the caller.
        /// </summary>
        public void BackUpFileInfo(string BackUpFile,int satirno)
        {
            Restore restore = new Restore();
            BackupDeviceItem backupDeviceIt = new BackupDeviceItem(BackUpFile, DeviceType.File);
            restore.Devices.Add(backupDeviceIt);
            ServerConnection SqlServerCNN = new ServerConnection(txtRalvaroSqlSunucuAdi.Text, txtRalvaroSqlKullaniciAdi.Text, txtRalvaroSqlSifre.Text);
            Server SqlServer = new Server(SqlServerCNN);
            restore.Action = RestoreActionType.Database;
            DataTable dtBackupHeader = restore.ReadBackupHeader(SqlServer);
            DataTable dtFileList = restore.ReadFileList(SqlServer);
            // In the file list, column 3 is the filegroup and column 2 the type. The PRIMARY row
            // gives the logical data name and the L row the logical log name; RestoreDatabase
            // later uses both as MOVE sources.
            foreach (DataRow Dr in dtFileList.Rows)
            {
                if (Dr[3].ToString() == "PRIMARY")
                {
                    this.dgReStore.Rows[satirno].Cells["rsOzgunDosya"].Value = Dr[0].ToString();
                }
                if (Dr[2].ToString() == "L")
                {
                    this.dgReStore.Rows[satirno].Cells["rsOzgunLogDosya"].Value = Dr[0].ToString();
                }
            }
            // Each header row overwrites the same cells, so with several backup sets in one file
            // the last set's values remain.
            foreach (DataRow Dr in dtBackupHeader.Rows)
            {
                this.dgReStore.Rows[satirno].Cells["rsDbName"].Value = Dr[9].ToString();//Veritabani Adi
                this.dgReStore.Rows[satirno].Cells["rsSonYedekTarihi"].Value = Dr[18].ToString();//Son Yedek Tarihi
                this.dgReStore.Rows[satirno].Cells["rsYedekSunucu"].Value = Dr[8].ToString();//Yedek Alinan Sunucu

            }
        }
        #endregion
        #region BackUpFileInfo2

        /// <summary>
        /// Fills the result labels for a single dropped file. It sets blDragDropRestoreBasarili
        /// true first and back to false if reading the file fails, so the caller tests that flag
        /// after the call. It also shows header column 10, the database version number.
        /// </summary>
        public void BackUpFileInfo(string BackUpFile)
        {
            try
            {
                blDragDropRestoreBasarili = true;
                Restore restore = new Restore();
                BackupDeviceItem backupDeviceIt = new BackupDeviceItem(BackUpFile, DeviceType.File);
                restore.Devices.Add(backupDeviceIt);
                ServerConnection SqlServerCNN = new ServerConnection(txtRalvaroSqlSunucuAdi.Text, txtRalvaroSqlKullaniciAdi.Text, txtRalvaroSqlSifre.Text);
                Server SqlServer = new Server(SqlServerCNN);
                restore.Action = RestoreActionType.Database;
                DataTable dtBackupHeader = restore.ReadBackupHeader(SqlServer);
                DataTable dtFileList = restore.ReadFileList(SqlServer);
                foreach (DataRow Dr in dtFileList.Rows)
                {
                    if (Dr[3].ToString() == "PRIMARY")
                    {
                        this.lblOzgunDosya.Text = Dr[0].ToString();
                    }
                    if (Dr[2].ToString() == "L")
                    {
                        this.lblOzgunLogDosya.Text = Dr[0].ToString();
                    }
                }
                foreach (DataRow Dr in dtBackupHeader.Rows)
                {
                    this.lblSonucVeritabani.Text = Dr[9].ToString();//Veritabani Adi
                    this.lblSonucSonYedekTarih.Text = Dr[18].ToString();//Son Yedek Tarihi
                    this.lblSonucYedekAlinanSunucu.Text = Dr[8].ToString();//Yedek Alinan Sunucu
                    lblSonucYedekVersion.Text = Dr[10].ToString();
                }
            }
            catch (Exception)
            {
                blDragDropRestoreBasarili = false;
            }
        }
        #endregion
        #region RestoreDatabaseAgain
        /// <summary>
        /// Restores over DatabaseName with no MOVE clauses, keeping the file paths recorded in the
        /// backup, so it works only where those paths exist on this server. Progress goes to the
        /// dgReStore row GuncelSatirNo, and the command is saved to ReStore.sql like the first
        /// overload's.
        /// </summary>
        public void RestoreDatabaseAgain(string DatabaseName, string filePath)
        {
            try
            {
                this.RalvaroSqlCnn.FireInfoMessageEventOnUserErrors = true;
                this.RalvaroSqlCnn.InfoMessage += new SqlInfoMessageEventHandler(OnInfoMessage);
                SqlCommand Command = new SqlCommand();
                Command.CommandText = string.Format("RESTORE DATABASE [{0}] FROM  DISK = N'{1}' WITH  FILE = 1,  NOUNLOAD,  REPLACE,  STATS = 5 \n ", SqlAdiKoru(DatabaseName), SqlMetniKoru(filePath));
                Command.CommandTimeout = 10000;
                Command.Connection = this.RalvaroSqlCnn;
                File.WriteAllText(this.strProgramPath + "\\ReStore.sql", Command.CommandText, Encoding.GetEncoding(1254));
                Command.ExecuteNonQuery();
            }
            catch (Exception hata)
            {
                MessageBox.Show(hata.Message);
              
            }
            this.RalvaroSqlCnn.InfoMessage -= new SqlInfoMessageEventHandler(OnInfoMessage);
            this.RalvaroSqlCnn.FireInfoMessageEventOnUserErrors = false;
            
        }
        #endregion
        #region OnInfoMessage
        /// <summary>
        /// Copies every message the restore sends into the rsmesaj cell of row GuncelSatirNo, so
        /// the cell shows the latest percentage or error. Both branches write the same cell;
        /// lower-severity progress messages also pump the message loop so the grid repaints during
        /// the restore.
        /// </summary>
        void OnInfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            // A restore in the background worker raises this on the worker's thread.
            if (this.InvokeRequired)
            {
                // Invoke blocks the worker until the UI thread has handled the message; the
                // worker-thread call then returns without touching the grid itself.
                this.Invoke(new SqlInfoMessageEventHandler(OnInfoMessage), sender, e);
                return;
            }
            foreach (SqlError err in e.Errors)
            {
                if (err.Class > 10)
                {

                    this.dgReStore.Rows[GuncelSatirNo].Cells["rsmesaj"].Value = err.Message;
                }
                else
                {
                  
                    this.dgReStore.Rows[GuncelSatirNo].Cells["rsmesaj"].Value = err.Message;
                    Application.DoEvents();
                }
            }
        }
        /// <summary>
        /// Works like OnInfoMessage but writes to lblSonucMesaj and has no thread check, matching
        /// the UI-thread overload of RestoreDatabase.
        /// </summary>
        void OnInfoMessage2(object sender, SqlInfoMessageEventArgs e)
        {
            foreach (SqlError err in e.Errors)
            {
                if (err.Class > 10)
                {

                    this.lblSonucMesaj.Text = err.Message;
                }
                else
                {

                    this.lblSonucMesaj.Text = err.Message;
                    Application.DoEvents();
                }
            }
        }
        #endregion
        #region DropDataBase
        /// <summary>
        /// Drops the database and writes either the error or a success line to row satirno of
        /// dgDrop; the flag keeps the finally block from overwriting an error message. The drop
        /// fails while other connections are using the database.
        /// </summary>
        public void DropDataBase(string DBName,int satirno)
        {
            bool blhata = false;
            try
            {
                SqlCommand Command = new SqlCommand(string.Format("DROP DATABASE [{0}]", SqlAdiKoru(DBName)), this.RalvaroSqlCnn);
                Command.ExecuteNonQuery();
                
            }
            catch (Exception hata)
            {
                this.dgDrop.Rows[satirno].Cells["ddMesaj"].Value = hata.Message;
                blhata = true;
            }
            finally
            {
                if (blhata==false)
                {
                    this.dgDrop.Rows[satirno].Cells["ddMesaj"].Value = DBName + " Veritabanı Başarıyla Sistemden Kaldırıldı...";

                }
            }
        }
        #endregion
        #region LogArastir
        /// <summary>
        /// Marks row satirno of dgDataBaseList as having a log when any dtLog row's first column
        /// contains DBName, ignoring case, and stores that row's second column as the log path.
        /// Because the test is a substring match, STOK also matches a file named STOK2_log; when
        /// several rows match, the last one's path is kept.
        /// </summary>
        public void LogArastir(DataTable dtLog, string DBName, int satirno)
        {
            foreach (DataRow Dr in dtLog.Rows)
            {
                if (Dr[0].ToString().ToUpper().IndexOf(DBName.ToUpper()) != -1)
                {
                    this.dgDataBaseList.Rows[satirno].Cells["LogVarmi"].Value = true;
                    this.dgDataBaseList.Rows[satirno].Cells["ClsStrLogPath"].Value = Dr[1].ToString();
                    
                }

            }
         }
        #endregion
        #region AttachDataBase
        /// <summary>
        /// Attaches the data file, plus the log file when LogVarmi is true, through the form's
        /// SqlServer field, and reports success or the error text in the Mesaj cell of row satirno.
        /// </summary>
        public void AttachDataBase(string MdfFile, string LogFile, string DBName,bool LogVarmi, ServerConnection prmSqlServerCNN,Server prmSqlServer, int satirno)
        {
            try
            {
                if (LogVarmi)
                {
                    SqlServer.AttachDatabase(DBName, new System.Collections.Specialized.StringCollection() { MdfFile, LogFile }, AttachOptions.None);
                }
                else
                {
                    SqlServer.AttachDatabase(DBName, new System.Collections.Specialized.StringCollection() { MdfFile }, AttachOptions.None);
               
                }
                this.dgDataBaseList.Rows[satirno].Cells["Mesaj"].Value = DBName + "  VeriTabanı Başarıyla Eklendi...";
            }
            catch (Exception hata)
            {
                this.dgDataBaseList.Rows[satirno].Cells["Mesaj"].Value = hata.Message;
            }
        }
        /// <summary>
        /// Attaches a single file over a fresh SMO connection from the login boxes; errors reach
        /// the caller.
        /// </summary>
        public void AttachDataBase(string MdfFile, string DBName)
        {
            ServerConnection SqlServerCNN = new ServerConnection(txtRalvaroSqlSunucuAdi.Text, txtRalvaroSqlKullaniciAdi.Text, txtRalvaroSqlSifre.Text);
            Server SqlServer = new Server(SqlServerCNN);
            SqlServer.AttachDatabase(DBName, new System.Collections.Specialized.StringCollection() { MdfFile }, AttachOptions.None);  
        }
        #endregion
        #region DetachFileİnfo
        /// <summary>
        /// Returns the database name stored inside a detached data file, or null when the file
        /// cannot be read or has no name row. It also sets blnVeriTabaniZatenVar when a database of
        /// that name already exists on SqlSer; this method only sets that flag to true and never
        /// clears it.
        /// </summary>
        public string DetachFileİnfo(string MdfPath,ServerConnection SqlServerCnn,Server SqlSer)
        {
            
            string dbname = null;
            
            try
            {
                // DetachedDatabaseInfo returns property and value rows; the row whose first column
                // is Database name carries the name in its second column.
                DataTable dtAttachDatabasesFile=SqlSer.DetachedDatabaseInfo(MdfPath);
                foreach (DataRow Dr in dtAttachDatabasesFile.Rows)
                {
                    if (Dr[0].ToString()=="Database name")
                    {
                        dbname = Dr[1].ToString();
                        break;
                    }
                }
            }
            catch (Exception)
            {   }
            // With a null name no database matches, so the flag keeps its previous value.
            foreach (Database Db in SqlSer.Databases)
            {
                if (Db.Name == dbname)
                {
                    this.blnVeriTabaniZatenVar = true;
                    break;
                }
            }
            return dbname;
        }
        #endregion
        #region RalvaroGenelTanimVarmi
       /// <summary>
       /// Names of standard databases; a member's text is compared with database names on the
       /// server.
       /// </summary>
       public  enum RalvaroStandartVeriTabanlari
        {
           ORKAGENELTANIM
            
        }
        /// <summary>
        /// Returns true when a database named exactly ORKAGENELTANIM exists; the comparison is
        /// case-sensitive. An error while listing is shown, and the value found so far is returned.
        /// </summary>
        public bool RalvaroGenelTanimVarmi(Server SqlSrv)
        {
            bool RalvaroGenelTanimVarmi = false;
            try
            {
               
                foreach (Database Db in SqlSrv.Databases)
                {
                    if (Db.Name == RalvaroStandartVeriTabanlari.ORKAGENELTANIM.ToString())
                    {
                        RalvaroGenelTanimVarmi = true;
                    }
                }
                
            }
            catch (Exception Hata)
            {
                MessageBox.Show(Hata.Message);
            }
            return RalvaroGenelTanimVarmi;
        } 
        #endregion
        #region VeriTabaniVarMi
        /// <summary>
        /// Applies the same exact, case-sensitive name test to any database name.
        /// </summary>
        public bool VeriTabaniVarmi(Server SqlSrv, string Veritabani)
        {
            bool blnVeriTabaniVarmi = false;
            try
            {

                foreach (Database Db in SqlSrv.Databases)
                {
                    if (Db.Name == Veritabani)
                    {
                        blnVeriTabaniVarmi = true;
                    }
                }
               

            }
            catch (Exception Hata)
            {
                MessageBox.Show(Hata.Message);
            }
            return blnVeriTabaniVarmi;
        }
        #endregion
        #region ServisBaslat
        /// <summary>
        /// Sets blnServisVarmi when a service with exactly this name is installed, then starts it.
        /// Start returns without waiting for the Running state. It throws when the service is
        /// already running, and that error is shown.
        /// </summary>
        public void ServisBaslat(string strServiceName)
        {
            try
            {

                ServiceController[] services = ServiceController.GetServices();
                foreach (ServiceController sc in services)
                {

                    if (sc.ServiceName == strServiceName)
                    {
                        this.blnServisVarmi = true;
                    }

                }
                if (this.blnServisVarmi)
                {

                    ServiceController ss = new ServiceController(strServiceName);
                    ss.Start();
                }
            }
            catch (Exception hata)
            {
                
                    MessageBox.Show(hata.Message);
                
            }
        }
        #endregion
        #region  ServisDurdur
        /// <summary>
        /// Stops the named service only when it is installed and currently running; Stop returns
        /// without waiting for the Stopped state.
        /// </summary>
        public void ServisDurdur(string strServiceName)
        {
            try
            {
                if (ServisVarmi(strServiceName))
                {
                    ServiceController ss = new ServiceController(strServiceName);
                    if (ss.Status == ServiceControllerStatus.Running)
                    {
                        ss.Stop();
                    }
                }
            }
            catch (Exception hata)
            {
                MessageBox.Show(hata.Message);
            }
        }
        # endregion
        #region GetServiceImagePath
        /// <summary>
        /// Reads the service's ImagePath from the registry, expands variables such as %SystemRoot%
        /// and trims quotes from both ends, e.g. "C:\Program Files\X\svc.exe" becomes C:\Program
        /// Files\X\svc.exe.
        /// </summary>
        static string GetServiceImagePath(string ServiceName)
        {
            string Key = @"SYSTEM\CurrentControlSet\Services\" + ServiceName;
            RegistryKey localmachine = Registry.LocalMachine;
            RegistryKey registryKey = localmachine.OpenSubKey(Key);
            string Value = registryKey.GetValue("ImagePath").ToString();
            registryKey.Close();
            return Environment.ExpandEnvironmentVariables(Value).Trim('\"');
        }  
        #endregion
        #region ServisVarmi
        /// <summary>
        /// Matches the service's short name exactly and case-sensitively against all installed
        /// services.
        /// </summary>
        public bool ServisVarmi(string ServiceName)
        {
            bool blnsvvarmi = false;
            ServiceController[] services = ServiceController.GetServices();
            foreach (ServiceController sc in services)
            {

                if (sc.ServiceName == ServiceName)
                {
                    blnsvvarmi = true;
                }

            }
            return blnsvvarmi;
        }
        #endregion
        #region ServisKur
        /// <summary>
        /// Installs the service assembly at strservicepath through the installer classes it
        /// contains, unless blnServisVarmi shows the service is present. Install and Commit both
        /// run in a fresh context.
        /// </summary>
        public void ServisKur(string strservicepath,string strServiceName)
        {
            String[] args = { strservicepath };
            
           
            ServiceController[] services = ServiceController.GetServices();
            foreach (ServiceController sc in services)
            {

                if (sc.ServiceName == strServiceName)
                {
                    blnServisVarmi = true;
                }

            }
            if (!blnServisVarmi)
            {
                // The assembly path is also passed as the installer's command-line arguments.
                AssemblyInstaller ServiceInstaller = new AssemblyInstaller(strservicepath, args);
                ServiceInstaller.UseNewContext = true;
                ServiceInstaller.Install(null);
                ServiceInstaller.Commit(null);
            }
            
            
            
            
        }
        #endregion
        #region ServisKaldir
        /// <summary>
        /// Uninstalls the service assembly only when the service is installed, then sets
        /// blnServisKaldirmaTamam and clears blnServisVarmi so a later ServisKur installs again.
        /// </summary>
        public void ServisKaldir(string strServicePath, string strServiceName)
        {
            
            
            String[] args = { strServicePath }; 
            if (ServisVarmi(strServiceName)==true)
            {
                AssemblyInstaller ServiceInstaller = new AssemblyInstaller(strServicePath, args);
                ServiceInstaller.UseNewContext = true;
                ServiceInstaller.Uninstall(null);
                blnServisKaldirmaTamam = true;
                blnServisVarmi = false;
            }
            
        }
        #endregion
        #region CloudBaglan
        /// <summary>
        /// Opens CloudCnn with the stored CloudBaglanti connection string unless it is already
        /// open; an error is shown rather than thrown.
        /// </summary>
        public void CloudBaglan()
        {
            try
            {
                if (CloudCnn.State!=ConnectionState.Open)
                {
                    CloudCnn.ConnectionString = Properties.Settings.Default.CloudBaglanti;

                    CloudCnn.Open();
                }
            }
            catch (Exception hata)
            {
                MessageBox.Show(hata.Message);
            }
        }
        #endregion


        #region btnGozAt_Click
        /// <summary>
        /// Lets the user pick the data folder that the restore methods use as the MOVE target. A
        /// chosen path goes into txtVeriTabaniYolu, gets Users full control and sets
        /// blnBackDizinSecili. Cancelling leaves SelectedPath as before, so an earlier choice is
        /// applied again; with no choice at all, the user is told no folder was picked.
        /// </summary>
        private void btnGozAt_Click(object sender, EventArgs e)
        {
            this.fbdDataKlasoruSec.ShowDialog();
            if (!string.IsNullOrEmpty(this.fbdDataKlasoruSec.SelectedPath))
            {
                this.txtVeriTabaniYolu.Text = this.fbdDataKlasoruSec.SelectedPath;
                this.KlasorYetkiVer(this.fbdDataKlasoruSec.SelectedPath);
                this.blnBackDizinSecili = true;
            }
            else
            {
                MessageBox.Show("Dizin Seçimi Yapmadınız..");
            }
        } 
        #endregion
    }

}

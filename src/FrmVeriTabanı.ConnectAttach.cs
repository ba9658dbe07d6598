/*
 * Connects the form to a SQL Server instance and attaches database files found on disk.
 * btnBaglan_Click opens RalvaroSqlCnn and an SMO Server from the text boxes and reads the
 * instance's default data and backup folders. It then enables the option tabs, creates
 * GNL_SERVISPLAN when RalvaroGenelTanimVarmi reports true, and reads license details from an .INF
 * file. btnSorgula_Click scans the data folder and binds .MDF files to dgDataBaseList, skipping
 * those whose name matches an online RALVARO data file, and btnKaydet_Click attaches the checked
 * rows and can write a matching script. The query helpers read through RalvaroSqlCnn, so they
 * depend on btnBaglan_Click having opened it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.Sql;
using System.IO;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ionic = Ionic.Zip;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.Win32;

namespace GalriRo
{
    public partial class FrmVeriTabanı : Form
    {
        /// <summary>
        /// Builds both connections from the text boxes, then runs the rest of the setup only when
        /// the ADO.NET connection ended up open. That setup covers control enabling, role checks,
        /// folder calls, the service plan table, the cloud thread, the license labels, the service
        /// check and system info.
        /// </summary>
        private void btnBaglan_Click(object sender, EventArgs e)
        {
            try
            {
                // An open connection is closed first, so each click reconnects with whatever the
                // text boxes hold now.
                if (RalvaroSqlCnn.State == ConnectionState.Open)
                {
                    RalvaroSqlCnn.Close();
                }

                if (RalvaroSqlCnn.State == ConnectionState.Closed)
                {

                    // Copied into the fields before Open, so the fields hold the typed values even
                    // when Open then fails.
                    strRalvaroSqlSunucuAdi = txtRalvaroSqlSunucuAdi.Text;
                    strRalvaroSqlVeriTabani = txtRalvaroSqlVeriTabani.Text;
                    strRalvaroSqlKullaniciAdi = txtRalvaroSqlKullaniciAdi.Text;
                    strRalvaroSqlSifre = txtRalvaroSqlSifre.Text;

                    // MultipleActiveResultSets is on, so a reader still open on this connection
                    // does not make the next ExecuteReader on it throw.
                    RalvaroSqlCnn.ConnectionString = new SqlConnectionStringBuilder
                    {
                        DataSource = strRalvaroSqlSunucuAdi,
                        InitialCatalog = strRalvaroSqlVeriTabani,
                        UserID = strRalvaroSqlKullaniciAdi,
                        Password = strRalvaroSqlSifre,
                        MultipleActiveResultSets = true
                    }.ConnectionString;
                    // Open throws on a wrong server or login. Control then jumps to the outer
                    // catch, which shows the balloon, and SqlServerCNN and SqlServer keep whatever
                    // they held before.
                    RalvaroSqlCnn.Open();


                    // The SMO connection uses SQL authentication from the same text boxes and is
                    // separate from RalvaroSqlCnn.
                    SqlServerCNN = new ServerConnection(txtRalvaroSqlSunucuAdi.Text, txtRalvaroSqlKullaniciAdi.Text, txtRalvaroSqlSifre.Text);

                    SqlServer = new Server(SqlServerCNN);
                }

                // The success text and picture are shown only when the connection really is open.
                if (RalvaroSqlCnn.State == ConnectionState.Open)
                {
                    lblStat.Text = "ORKASQL VeriTabanına Başarıyla Bağlantı Sağlandı";
                    pictureBox1.Visible = true;
                }

                // The inner catch only rethrows. A failure in these two queries therefore reaches
                // the outer catch and shows the connection balloon even though the connection is
                // open. The finally block then still sets blnSqlBaglanti to true, and setup
                // continues.
                try
                {
                    // When the property yields NULL, DBNull.ToString gives an empty string, so
                    // txtVeriTabaniYolu becomes empty.
                    var Query = new SqlCommand("SELECT [Default_Data_Path] = SERVERPROPERTY('InstanceDefaultDataPath')", RalvaroSqlCnn);
                    SqlDataReader reader = Query.ExecuteReader();

                    while (reader.Read())
                    {
                        txtVeriTabaniYolu.Text = reader[0].ToString();
                    }
                    reader.Close();



                    // xp_instance_regread maps the given key to the current instance's own
                    // registry path, so a named instance reads its own BackupDirectory. The loop
                    // keeps the last row's value, and the same text goes to the text box and to
                    // strSqlDefaultBackupDir.
                    Query = new SqlCommand("declare @BackupDirectory varchar(256) EXEC master..xp_instance_regread @rootkey='HKEY_LOCAL_MACHINE', @key='Software\\Microsoft\\MSSQLServer\\MSSQLServer', @value_name='BackupDirectory', @value=@BackupDirectory output Select  @BackupDirectory "
                        , RalvaroSqlCnn);
                    reader = Query.ExecuteReader();

                    while (reader.Read())
                    {
                        txtBackUpFolder.Text = reader[0].ToString();

                        strSqlDefaultBackupDir = reader[0].ToString();
                    }
                    reader.Close();
                }
                catch (Exception)
                {
                    throw;
                }



            }
            catch (Exception)
            {

                notifyIcon1.ShowBalloonTip(750, "Bağlantı Hatası", "SQL Sunucunun Doğruluğundan veya Kullanıcı Adı - Parolanızdan Emin Olun, Buraya Tıklayarak Aktif SQL Sunucuları Listeyelebilirsiniz..", ToolTipIcon.Error);

            }
            finally
            {
                // A failed reconnect sets it back to false.
                blnSqlBaglanti = RalvaroSqlCnn.State == ConnectionState.Open;
            }


            // Everything below needs the open connection. On failure the handler stops here, and
            // the controls disabled at load stay disabled.
            if (!blnSqlBaglanti)
            {
                return;
            }
            else
            {
                // These loops re-enable the controls that FrmVeriTabanı_Load disabled in
                // tabSecenekler and gbSorgu.
                foreach (Control ctr in tabSecenekler.Controls)
                {
                    ctr.Enabled = true;
                }

                foreach (Control ctr in gbSorgu.Controls)
                {
                    ctr.Enabled = true;
                }
            }
            // This runs after the enabling loops, so with cbTumRalvaroFirma checked the year
            // controls end up disabled.
            if (cbTumRalvaroFirma.Checked == true)
            {
                nudYil.Enabled = false;
                cbYilSecenek.Enabled = false;
            }

            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);


            // A process not running elevated under UAC is not in the Administrator role even for
            // an administrator account, so both check boxes then end up unchecked.
            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                blnUygulamaYoneticiOlarakBasladi = true;
                cbYoneticiAktif.Checked = true;
                cbYonetici.Checked = true;
            }
            else
            {
                blnUygulamaYoneticiOlarakBasladi = false;
                cbYoneticiAktif.Checked = false;
                cbYonetici.Checked = false;
            }

            lblBilgisayarAdi.Text = $"( {Environment.MachineName} )";

            lblKullaniciAdi.Text = $"( {WindowsIdentity.GetCurrent().Name} )";

            // Called with the backup folder first and the data folder second, both taken from the
            // server queries above.
            KlasorYetkiVer(txtBackUpFolder.Text);

            KlasorYetkiVer(txtVeriTabaniYolu.Text);


            try
            {
                // The table is created only when RalvaroGenelTanimVarmi returns true; the same
                // call is made again before the license lookup below. An exception here is shown
                // in a message box and the handler goes on.
                if (RalvaroGenelTanimVarmi(SqlServer))
                {

                    // USE switches RalvaroSqlCnn to ORKAGENELTANIM for the rest of the session, so
                    // later commands on this connection either name their database explicitly or
                    // read server-wide views such as sys.databases. Any error inside TRY is
                    // swallowed by the empty CATCH and COMMIT still runs, so a failed CREATE
                    // leaves no table and shows no message. The column types are user-defined
                    // types that must already exist in ORKAGENELTANIM.
                    var sql = new SqlCommand(" USE ORKAGENELTANIM BEGIN TRANSACTION BEGIN TRY" +
                        "	 IF (SELECT COUNT(*) " +
                        "	 FROM INFORMATION_SCHEMA.TABLES " +
                        "	 WHERE TABLE_NAME = 'GNL_SERVISPLAN') = 00 " +
                        "	 CREATE TABLE [dbo].[GNL_SERVISPLAN]( " +
                        "	 [ID] [dbo].[tamsayi] IDENTITY(1,1) NOT NULL, " +
                        "	 [StrServiceTime] [dbo].[string30] NOT NULL, " +
                        "	 [BackUpPLanTip] [dbo].[tamsayi]  NULL, " +
                        "	 [FarkliBilgisayar] [dbo].[evethayir] NOT NULL, " +
                        "	 [BackUpDefaultPath] [dbo].[string200] NOT NULL, " +
                        "    [BackUpDay] [dbo].[tamsayi] NOT NULL, " +
                        "	 [BackUpDiffPath] [dbo].[string200]  NULL, " +
                        "	 [ServiceBackUpPath] [dbo].[string200] NOT NULL, " +
                        "	 [ServicePath] [dbo].[string200] NOT NULL, " +
                        "	 [RalvaroSqlSunucuAdi] [dbo].[string30] NOT NULL, " +
                        "	 [RalvaroSqlVeriTabani] [dbo].[string30] NOT NULL, " +
                        "	 [RalvaroSqlKullaniciAdi] [dbo].[string30] NOT NULL, " +
                        "	 [RalvaroSqlSifre] [dbo].[string30] NOT NULL, " +
                        "	 [RalvaroLisansNo] [dbo].[string30]  NULL, " +
                        "	 [RalvaroUnvan] [dbo].[string50]  NULL, " +
                        "	 [BilgisayarAdi] [dbo].[string30]  NULL, " +
                        "	 [BilgisayarKullaniciAdi] [dbo].[string30]  NULL, " +
                        "   CONSTRAINT [PK_GNL_SERVISPLAN] PRIMARY KEY CLUSTERED ( " +
                        "[ID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, " +
                        "ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY] ) ON [PRIMARY] END TRY" +
                        "	 BEGIN CATCH " +
                        "	 END CATCH" +
                        "	 COMMIT", RalvaroSqlCnn);

                    sql.ExecuteNonQuery();
                    
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

            // CloudBaglan runs on a new thread, which is a foreground thread by default and keeps
            // the process alive until it ends. Control access from it is not checked, because the
            // load handler turned the cross-thread check off.
            Thread CloudThread = new Thread(new ThreadStart(CloudBaglan));
            CloudThread.Start();

            // Once connected, the server list combo is hidden and emptied.
            cbServerList.Visible = false;
            cbServerList.Items.Clear();

            // Setting X and Y changes the Point field itself, so later code reading LctBaglanButon
            // also gets (148, 125).
            LctBaglanButon.X = 148;
            LctBaglanButon.Y = 125;
            btnBaglan.Location = LctBaglanButon;


            try
            {


                // If this key is missing, OpenSubKey returns null and GetValue throws. The catch
                // below then shows the error, and the license and service checks are skipped.
                string subkey = @"SYSTEM\CurrentControlSet\Control\Session Manager\Environment\";


                // DoNotExpandEnvironmentNames returns the raw text of an expandable value. An
                // absent RALVARO value yields the default empty string, which leads to set number
                // 001.
                strRalvaroSetNo = (string)Registry.LocalMachine.OpenSubKey(subkey).GetValue("RALVARO", "", RegistryValueOptions.DoNotExpandEnvironmentNames);

                if (string.IsNullOrEmpty(strRalvaroSetNo))
                {
                    MessageBox.Show("RALVARO SET NUMARASI BULUNAMADI 001 Kullanılacak...", "RALVARO VERİTABANI YÖNETİCİSİ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    strRalvaroSetNo = "001";
                }

                string FiziksekDosyaYolu = null;

                if (RalvaroGenelTanimVarmi(SqlServer))
                {
                    // TOP 1 without ORDER BY returns one matching terminal row, and the loop keeps
                    // its lookupdizin. With no matching row FiziksekDosyaYolu stays null,
                    // Directory.Exists(null) is false, and both labels read Tespit Edilemedi. A
                    // NULL lookupdizin makes GetString throw into the catch below.
                    SqlCommand GenlSQL = new SqlCommand("Select TOP 1 lookupdizin FROM ORKAGENELTANIM.dbo.GNL_TERMINALTANIM WITH(NOLOCK) WHERE terminalno = @TerminalNo", RalvaroSqlCnn);
                    GenlSQL.Parameters.AddWithValue("@TerminalNo", strRalvaroSetNo);

                    SqlDataReader readerSet = GenlSQL.ExecuteReader();

                    while (readerSet.Read())
                    {
                        FiziksekDosyaYolu = readerSet.GetString(0);
                    }
                    readerSet.Close();


                    if (Directory.Exists(FiziksekDosyaYolu))
                    {
                        // Cuts the path at the last "\Tanimlar" and appends "\Lisans". Example:
                        // "D:\Ralvaro\Data\Tanimlar\Set" becomes "D:\Ralvaro\Data\Lisans". If
                        // "\Tanimlar" is absent, LastIndexOf gives -1, Remove throws, and the
                        // outer catch shows the message.
                        strWinIcebergLisansDizin = FiziksekDosyaYolu.Remove(FiziksekDosyaYolu.LastIndexOf(@"\Tanimlar")) + @"\Lisans";

                        DirectoryInfo dirInfo = new DirectoryInfo(strWinIcebergLisansDizin);


                        if (!string.IsNullOrEmpty(strWinIcebergLisansDizin))
                        {
                            // GetFiles throws when the Lisans folder does not exist. The catch
                            // below then shows the error and the service check is skipped, leaving
                            // cbServisVarmi as it was.
                            FileInfo[] FilesLisansInf = dirInfo.GetFiles();

                            string strLisansPath = null;

                            // The first file in GetFiles order whose extension upper-cases to .INF
                            // is taken. With none, strLisansPath stays null, File.Exists(null) is
                            // false, and the license labels are left unchanged.
                            foreach (FileInfo item in FilesLisansInf)
                            {
                                if (Path.GetExtension(item.Name).ToUpper() == ".INF")
                                {
                                    strLisansPath = item.FullName;
                                    break;
                                }
                            }
                            if (File.Exists(strLisansPath))
                            {

                                // The file is read with code page 1254, the Windows Turkish code
                                // page, so Turkish letters in the title come through as text.
                                StreamReader infReader = new StreamReader(strLisansPath, Encoding.GetEncoding(1254));

                                if (!(infReader is null))
                                {
                                    // The first two lines are skipped; the third holds the license
                                    // number and the fourth the title. A file with fewer than four
                                    // lines gives a null from ReadLine, and Substring then throws
                                    // into the catch below.
                                    infReader.ReadLine();

                                    infReader.ReadLine();

                                    string strLicansNo = infReader.ReadLine();

                                    string strUnvan = infReader.ReadLine();



                                    // Substring(5) drops the first five characters and
                                    // Substring(6) the first six; for example, a third line
                                    // "ABCDE12345" leaves "12345". A shorter line throws
                                    // ArgumentOutOfRangeException.
                                    strRalvaroLisansNo = strLicansNo.Substring(5);
                                    strRalvaroUnvan = strUnvan.Substring(6);

                                    infReader.Close();

                                    tsRalvaroLisans.Text = "Ralvaro Lisans Numarası : " + strRalvaroLisansNo;
                                    tsRalvaroUnvan.Text = "Firma Ünvanı : " + strRalvaroUnvan;
                                }
                            }
                        }
                        else
                        {
                            tsRalvaroLisans.Text = "Ralvaro Lisans Numarası : Tespit Edilemedi...";
                            tsRalvaroUnvan.Text = "Firma Ünvanı : Tespit Edilemedi...";
                        }

                    }
                    else
                    {
                        tsRalvaroLisans.Text = "Ralvaro Lisans Numarası : Tespit Edilemedi...";
                        tsRalvaroUnvan.Text = "Firma Ünvanı : Tespit Edilemedi...";
                    }
                }
                else
                {

                    tsRalvaroLisans.Text = "Ralvaro Lisans Numarası : Tespit Edilemedi...";
                    tsRalvaroUnvan.Text = "Firma Ünvanı : Tespit Edilemedi...";
                }


                // Reached only when nothing above in this try threw. ServisVarmi decides whether
                // the balloon about the missing backup service appears, and cbServisVarmi is set
                // to match.
                if (!ServisVarmi(strServisAdi))
                {
                    notifyIcon1.ShowBalloonTip(750, "YEDEKLEME SERVİSİ", "Sisteminizde Otomatik Yedek Servisi Yüklü Değil, 'Yedekleme Planı' Bölümünden Oluşturabilirsiniz...", ToolTipIcon.Info);
                    cbServisVarmi.Checked = false;
                }
                else
                {

                    cbServisVarmi.Checked = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }


            // This runs whether or not the block above failed, and SistemInfo is called only when
            // SistemInfoKontrol returns true.
            if (SistemInfoKontrol())
            {
                SistemInfo();
            }
            else
            {
                lblSistemInfo.Text = "Sistem Özellikleri Tespit Edilemedi";
            }



        }

        /// <summary>
        /// Scans the data folder in txtVeriTabaniYolu, collecting candidate data files as FileSet
        /// objects and .LDF files in LogList. It then binds the data files to dgDataBaseList and
        /// hands each row to LogArastir. The online file list comes from OnlineVtSorgulaWithFiles,
        /// so the connection must be open.
        /// </summary>
        private void btnSorgula_Click(object sender, EventArgs e)
        {
            // GetFiles lists only the top folder, not subfolders. An empty path or a missing
            // folder throws out of the handler, since nothing here catches it.
            DirectoryInfo directory = new DirectoryInfo(txtVeriTabaniYolu.Text);
            FileInfo[] Files = directory.GetFiles();
            ArrayList arraydata = new ArrayList();
            DataTable viewOnline = OnlineVtSorgulaFirmaUnvanSiz();

            DataTable viewOnlineFiles = OnlineVtSorgulaWithFiles();

            bool IsOnline = true;

            // Holds each log's name without extension and its full path; the table is passed to
            // LogArastir for every bound row.
            DataTable LogList = new DataTable();

            LogList.Columns.Add("LogVtAdi");
            LogList.Columns.Add("LogVtPath");

            dgDataBaseList.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

            pbStatus.Value = 0;
            // One progress step per file in the folder, whether or not the file is listed.
            pbStatus.Maximum = Files.Length;
            pbStatus.Visible = true;
            bool logblnCntrl;
            string XFile;


            foreach (FileInfo item in Files)
            {
                // The name is upper-cased once, so every extension and keyword test below ignores
                // case.
                XFile = item.Name.ToUpper();

                logblnCntrl = true;

                // logblnCntrl starts true for each file and is cleared when any online data file
                // matches; the loop still visits every row after a match.
                foreach (DataRow onlineFileRow in viewOnlineFiles.Rows)
                {
                    if (!(XFile.LastIndexOf(".MDF") == -1))
                    {
                        // Skips an .MDF whose name without extension, upper-cased, equals the
                        // logical name (column 0) of an online RALVARO data file. Example:
                        // "RALVARO_A.MDF" is compared as "RALVARO_A".
                        if (onlineFileRow[0].ToString().ToUpper() == XFile.Remove(XFile.LastIndexOf(".MDF")))
                            logblnCntrl = false;
                    }
                }


                if (logblnCntrl == true)
                {
                    // The upper-cased keyword is matched against the upper-cased file name. An empty
                    // keyword matches every file.
                    if (!(XFile.IndexOf(txtAnahtarKelime.Text.ToUpper()) == -1))
                    {
                        // IndexOf finds .LDF anywhere in the name, so log files take this branch
                        // and all other names fall to the else branch.
                        if (!(XFile.IndexOf(".LDF") == -1))
                        {
                            try
                            {
                                IsOnline = true;

                                // A log file is listed unless its full path equals the
                                // physical_name (column 2) of a row from OnlineVtSorgulaWithFiles.
                                // The empty catch means an error in this test leaves the file out
                                // without a message.
                                foreach (DataRow dr in viewOnlineFiles.Rows)
                                {
                                    if (dr[2].ToString() == item.FullName)
                                    {
                                        IsOnline = false;
                                    }
                                }

                                if (IsOnline == true)
                                {
                                    LogList.Rows.Add(Path.GetFileNameWithoutExtension(item.Name), item.FullName);
                                }

                            }
                            catch (Exception)
                            {
                            }

                        }


                        else
                        {
                            // The name has no .LDF here. Any name containing MDF, such as
                            // RALVARO_A.MDF, becomes a FileSet.
                            if (XFile.IndexOf("MDF") != -1 || XFile.IndexOf("LDF") != -1)
                            {

                                FileSet fs = new FileSet();

                                fs.clsStrDosyaAdi = item.Name;
                                fs.clsStrrDosyaPath = item.FullName;
                                fs.clsStrrFullPath = item.DirectoryName;
                                // The size is formatted with group separators from the current
                                // culture; for example, 1048576 bytes shows as 1,048,576 in an
                                // English culture.
                                fs.clsIntDosyaBoyut = item.Length.ToString("N0");
                                fs.ClsDtSonKayitZamani = item.LastWriteTime;
                                fs.ClsStrUzantisizDosyaAdi = Path.GetFileNameWithoutExtension(item.FullName);

                                if (XFile.IndexOf(".MDF") != -1)
                                {
                                    // Only names with .MDF get a database name from DetachFileİnfo
                                    // and the DATA type, and btnKaydet_Click attaches only rows of
                                    // that type.
                                    fs.ClsStrDbName = DetachFileİnfo(item.FullName, SqlServerCNN, SqlServer);
                                    fs.ClsStrDbType = "DATA";
                                }


                                // DetachFileİnfo is called again with the same path. The file is
                                // listed only when that call returns a non-empty name and
                                // blnVeriTabaniZatenVar is false.
                                if ((blnVeriTabaniZatenVar == false) && (!(string.IsNullOrEmpty(DetachFileİnfo(item.FullName, SqlServerCNN, SqlServer)))))
                                {
                                    arraydata.Add(fs);
                                }

                            }
                        }



                    }

                }

                // DoEvents lets the progress bar repaint during the scan, and it also processes
                // other queued input while the loop runs.
                pbStatus.Value += 1;
                Application.DoEvents();
                pbStatus.ToolTipText = pbStatus.Value.ToString() + " / " + pbStatus.Maximum.ToString();
                // The flag is cleared after each file, so a true value left by one file does not
                // affect the next.
                blnVeriTabaniZatenVar = false;

            }
            pbStatus.Value = 0;
            pbStatus.Maximum = 0;
            pbStatus.Visible = false;

            // Binding the ArrayList creates the rows. The cell lookups below by column name rely
            // on dgDataBaseList having columns with those names.
            dgDataBaseList.DataSource = arraydata;

            // Both log columns start as false for every row before LogArastir runs. LogArastir
            // then gets the log list, the row's name without extension and the row index.
            for (int i = 0; i < dgDataBaseList.Rows.Count; i++)
            {
                dgDataBaseList.Rows[i].Cells["ClsStrLogPath"].Value = false;
            }

            for (int i = 0; i < dgDataBaseList.Rows.Count; i++)
            {
                dgDataBaseList.Rows[i].Cells["LogVarmi"].Value = false;
            }

            for (int i = 0; i < dgDataBaseList.Rows.Count; i++)
            {

                LogArastir(LogList, dgDataBaseList.Rows[i].Cells["ClsStrUzantisizDosyaAdi"].Value.ToString(), i);
            }

            lblStat.Text = dgDataBaseList.Rows.Count + " Veri Tabanı Listelendi...";


            if (dgDataBaseList.Rows.Count > 0)
            {
                btnKaydet.Enabled = true;
            }


            // isaret is set to false on every row because btnKaydet_Click casts it to bool, and
            // unboxing a null cell value would throw.
            for (int i = 0; i < dgDataBaseList.Rows.Count; i++)
            {
                dgDataBaseList.Rows[i].Cells["isaret"].Value = false;
            }

        }

        /// <summary>
        /// Returns one row per data file (type 0, the ROWS file type) of online databases whose
        /// logical file name starts with RALVARO. btnSorgula_Click reads the logical name from
        /// column 0 and physical_name from column 2 by index.
        /// </summary>
        private DataTable OnlineVtSorgulaWithFiles()
        {
            var sql = new SqlCommand("Select name , type, physical_name , state_desc FROM sys.master_files where state_desc = 'ONLINE' and name LIKE 'RALVARO%' and type = 0 ORDER BY name ", RalvaroSqlCnn);

            SqlDataReader reader = sql.ExecuteReader();

            DataTable OnlineFile = new DataTable();

            OnlineFile.Load(reader);

            return OnlineFile;
        }

        /// <summary>
        /// Lists online RALVARO databases whose last four name characters equal strYil, which
        /// defaults to the current year; for example, a name ending in 2024 matches "2024". Each
        /// row pairs the database name (Kod) with a title from GNL_FIRMATANIM.
        /// </summary>
        private DataTable OnlineVtSorgulaFirmaUnvanli(string strYil)
        {
            if (String.IsNullOrEmpty(strYil))
                strYil = DateTime.Now.Year.ToString();

            // When all firm name parts are NULL or empty, the concatenation is a single space. SQL
            // Server ignores trailing spaces in an = comparison, so that equals '' and the
            // database name is used as the title. Both output columns are collated
            // TURKISH_CS_AS_WS.
            var sql = new SqlCommand($"Select  SysMas.name COLLATE TURKISH_CS_AS_WS As Kod , CASE WHEN ISNULL(OrkFirmaTanim.unvan1,'') + ISNULL(OrkFirmaTanim.unvan2,'') + ' ' + ISNULL(OrkFirmaTanim.soyadi,'') = ''  THEN SysMas.name " +
                $"ELSE ISNULL(OrkFirmaTanim.unvan1,'') + ISNULL(OrkFirmaTanim.unvan2,'') + ' ' + ISNULL(OrkFirmaTanim.soyadi,'') END COLLATE TURKISH_CS_AS_WS    As unvan1 " +
                $"FROM sys.databases As SysMas " +
                $"LEFT JOIN ORKAGENELTANIM.dbo.GNL_FIRMATANIM As OrkFirmaTanim " +
                $" ON OrkFirmaTanim.veritabaniadi = SysMas.name COLLATE TURKISH_CS_AS_WS " +
                $"where state_desc = 'ONLINE' and name LIKE 'RALVARO%' AND RIGHT(SysMas.name,4) = @Yil AND subetanimi = 0 ORDER BY name ", RalvaroSqlCnn);
            // The year goes in as a parameter and is compared as text with RIGHT(name, 4).
            sql.Parameters.AddWithValue("@Yil", strYil);

            SqlDataReader reader = sql.ExecuteReader();

            DataTable OnlineFileWithTitle = new DataTable();

            OnlineFileWithTitle.Load(reader);

            return OnlineFileWithTitle;
        }

        /// <summary>
        /// Returns only the names (Kod) of online databases starting with RALVARO, with no join to
        /// the firm table.
        /// </summary>
        private DataTable OnlineVtSorgulaFirmaUnvanSiz()
        {
            var sql = new SqlCommand($"Select SysMas.name COLLATE TURKISH_CS_AS_WS As Kod  FROM sys.databases As SysMas where state_desc = 'ONLINE' and name LIKE 'RALVARO%' ORDER BY name", RalvaroSqlCnn);

            SqlDataReader reader = sql.ExecuteReader();

            DataTable OnlineFileWithNodTitle = new DataTable();

            OnlineFileWithNodTitle.Load(reader);

            return OnlineFileWithNodTitle;
        }

        /// <summary>
        /// Uses the same title logic as the year overload, but replaces the year and subetanimi
        /// tests with a konum test.
        /// </summary>
        private DataTable OnlineVtSorgulaFirmaUnvanli()
        {
            // In the interpolated string, {0} inserts the literal 0, so the filter reads konum =
            // 0. Because this tests a column of the joined table, databases with no GNL_FIRMATANIM
            // row are dropped.
            var sql = new SqlCommand($"Select  SysMas.name COLLATE TURKISH_CS_AS_WS As Kod , CASE WHEN ISNULL(OrkFirmaTanim.unvan1,'') + ISNULL(OrkFirmaTanim.unvan2,'') + ' ' + ISNULL(OrkFirmaTanim.soyadi,'') = ''  THEN SysMas.name " +
                  $"ELSE ISNULL(OrkFirmaTanim.unvan1,'') + ISNULL(OrkFirmaTanim.unvan2,'') + ' ' + ISNULL(OrkFirmaTanim.soyadi,'') END  COLLATE TURKISH_CS_AS_WS  As unvan1 " +
                  $"FROM sys.databases As SysMas " +
                  $"LEFT JOIN ORKAGENELTANIM.dbo.GNL_FIRMATANIM As OrkFirmaTanim " +
                  $" ON OrkFirmaTanim.veritabaniadi = SysMas.name COLLATE TURKISH_CS_AS_WS " +
                  $"where state_desc = 'ONLINE' and name LIKE 'RALVARO%' and OrkFirmaTanim.konum = {0}  ORDER BY name", RalvaroSqlCnn);
            SqlDataReader reader = sql.ExecuteReader();

            DataTable OnlineFileWithTitle = new DataTable();

            OnlineFileWithTitle.Load(reader);

            return OnlineFileWithTitle;
        }

        /// <summary>
        /// Counts the checked rows into the AttachCount field, asks for confirmation, then attaches
        /// each checked DATA row through AttachDataBase and collects a CREATE DATABASE ... FOR
        /// ATTACH script. AttachCount is set to zero on every path out, so the next click counts
        /// from scratch.
        /// </summary>
        private void btnKaydet_Click(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < dgDataBaseList.Rows.Count; i++)
            {
                // Every checked row is counted, whatever its ClsStrDbType, and the count becomes
                // the progress bar maximum.
                if ((bool)dgDataBaseList.Rows[i].Cells["isaret"].Value)
                {
                    AttachCount++;
                }
            }

            if (AttachCount > 0)
            {
                DialogResult dialogResult = MessageBox.Show(AttachCount.ToString() + " Adet İşaretlenmiş Veritabanı, SQL SERVER'a Eklenecektir. Devam Edilsin mi ?", "Seçim Yapınız", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (dialogResult == DialogResult.Yes)
                {
                    pbStatus.Visible = true;
                    pbStatus.Minimum = 0;
                    pbStatus.Maximum = AttachCount;
                    pbStatus.Value = 0;


                    for (int i = 0; i < dgDataBaseList.Rows.Count; i++)
                    {
                        // Rows of any other type are passed over even when checked.
                        if (dgDataBaseList.Rows[i].Cells["ClsStrDbType"].Value.ToString() == "DATA")
                        {
                            if ((bool)dgDataBaseList.Rows[i].Cells["isaret"].Value)
                            {

                                try
                                {

                                    // Passes the data file path, the log path cell as text, the
                                    // database name, the LogVarmi flag, both SMO objects and the
                                    // row index.
                                    AttachDataBase(
                                    dgDataBaseList.Rows[i].Cells["clsStrrDosyaPath"].Value.ToString(),
                                    dgDataBaseList.Rows[i].Cells["ClsStrLogPath"].Value.ToString(), dgDataBaseList.Rows[i].Cells["ClsStrDbName"].Value.ToString(),
                                    (bool)dgDataBaseList.Rows[i].Cells["LogVarmi"].Value, SqlServerCNN, SqlServer, i);
                                    // Appended only when AttachDataBase returned without throwing.
                                    // The name goes through SqlAdiKoru inside brackets and the
                                    // path through SqlMetniKoru inside N'', and only the data file
                                    // is named. For example, RALVARO_A with D:\Data\RALVARO_A.MDF,
                                    // if both helpers leave them as they are, gives CREATE
                                    // DATABASE [RALVARO_A] ON ( FILENAME =
                                    // N'D:\Data\RALVARO_A.MDF') FOR ATTACH.
                                    sb.AppendLine(string.Format("USE [master] \n CREATE DATABASE [{0}] ON \n ( FILENAME = N'{1}')  \n FOR ATTACH  \n", SqlAdiKoru(dgDataBaseList.Rows[i].Cells["ClsStrDbName"].Value.ToString()), SqlMetniKoru(dgDataBaseList.Rows[i].Cells["clsStrrDosyaPath"].Value.ToString())));

                                    pbStatus.Value += 1;
                                    lblStat.Text = pbStatus.Value.ToString() + " . Veritabanı İşlemi Yapılıyor... / " + pbStatus.Maximum.ToString();
                                    Application.DoEvents();
                                }
                                catch (Exception hata)
                                {
                                    // On failure the error text goes into the row's Mesaj cell,
                                    // and the progress bar does not advance.
                                    blnHataVarmi = true;
                                    dgDataBaseList.Rows[i].Cells["Mesaj"].Value = hata.Message;
                                }
                                if (!blnHataVarmi)
                                {
                                    // Refresh reloads the SMO database list, so later calls see
                                    // the newly attached database.
                                    SqlServer.Databases.Refresh();

                                    // From row index 10 on, the grid scrolls so that row i - 10 is
                                    // the first one shown; for example, i = 15 puts row 5 at the
                                    // top. For lower rows, continue skips the reset below, and the
                                    // flag is already false in this branch.
                                    if (i < 10)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        dgDataBaseList.FirstDisplayedScrollingRowIndex = (i - 10);
                                    }

                                }
                            }
                        }
                        // Cleared for every row, so one failed attach does not stop the refresh
                        // and scrolling for later rows.
                        blnHataVarmi = false;
                    }
                    if (cbAttachSorgu.Checked)
                    {
                        // Written once after the loop in code page 1254, replacing any earlier
                        // INSERT.SQL in strProgramPath.
                        File.WriteAllText(strProgramPath + @"\INSERT.SQL", sb.ToString(), Encoding.GetEncoding(1254));

                        MessageBox.Show(strProgramPath + " Dizinine INSERT.SQL adlı SQL SCRİPT dosyası oluşturuldu...");
                    }
                    lblStat.Text = "İşlem Tamamlandı...";
                    pbStatus.Visible = false;
                    AttachCount = 0;
                }
            }
            else
            {
                // Shown when no row is checked; the count is still reset below.
                MessageBox.Show("İşaretlenmiş Veritabanı Bulunamadı", "Veritabanı Kaldırma", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            AttachCount = 0;
            return;
        }

        /// <summary>
        /// Checks every row of the grid that belongs to the tab number in AktifTabPage, from 1 to
        /// 7; any other value does nothing.
        /// </summary>
        private void tsTumunuSec_Click(object sender, EventArgs e)
        {
            switch (AktifTabPage)
            {
                case 1:
                    for (int i = 0; i < dgDataBaseList.Rows.Count; i++)
                    {
                        dgDataBaseList.Rows[i].Cells["isaret"].Value = true;
                    }
                    break;
                case 2:
                    for (int i = 0; i < dgDetach.Rows.Count; i++)
                    {
                        dgDetach.Rows[i].Cells["dtisaret"].Value = true;
                    }
                    break;
                case 3:
                    for (int i = 0; i < dgBackUp.Rows.Count; i++)
                    {
                        dgBackUp.Rows[i].Cells["bkisaret"].Value = true;
                    }
                    break;
                case 4:
                    for (int i = 0; i < dgReStore.Rows.Count; i++)
                    {
                        dgReStore.Rows[i].Cells["rsisaret"].Value = true;
                    }
                    break;
                case 5:
                    for (int i = 0; i < dgDrop.Rows.Count; i++)
                    {
                        dgDrop.Rows[i].Cells["ddisaret"].Value = true;
                    }
                    break;
                case 6:
                    for (int i = 0; i < dgBackPlan.Rows.Count; i++)
                    {
                        dgBackPlan.Rows[i].Cells["dgBackPlanİsaret"].Value = true;
                    }
                    break;
                case 7:
                    for (int i = 0; i < gvTopluKomut.Rows.Count; i++)
                    {
                        gvTopluKomut.Rows[i].Cells["dtTopluisaret"].Value = true;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Unchecks all rows, using the same tab-number-to-grid mapping as tsTumunuSec_Click.
        /// </summary>
        private void isaretikaldir_Click(object sender, EventArgs e)
        {
            switch (AktifTabPage)
            {
                case 1:
                    for (int i = 0; i < dgDataBaseList.Rows.Count; i++)
                    {
                        dgDataBaseList.Rows[i].Cells["isaret"].Value = false;
                    }
                    break;
                case 2:
                    for (int i = 0; i < dgDetach.Rows.Count; i++)
                    {
                        dgDetach.Rows[i].Cells["dtisaret"].Value = false;
                    }
                    break;
                case 3:
                    for (int i = 0; i < dgBackUp.Rows.Count; i++)
                    {
                        dgBackUp.Rows[i].Cells["bkisaret"].Value = false;
                    }
                    break;
                case 4:
                    for (int i = 0; i < dgReStore.Rows.Count; i++)
                    {
                        dgReStore.Rows[i].Cells["rsisaret"].Value = false;
                    }
                    break;
                case 5:
                    for (int i = 0; i < dgDrop.Rows.Count; i++)
                    {
                        dgDrop.Rows[i].Cells["ddisaret"].Value = false;
                    }
                    break;
                case 6:
                    for (int i = 0; i < dgBackPlan.Rows.Count; i++)
                    {
                        dgBackPlan.Rows[i].Cells["dgBackPlanİsaret"].Value = false;
                    }
                    break;

                case 7:
                    for (int i = 0; i < gvTopluKomut.Rows.Count; i++)
                    {
                        gvTopluKomut.Rows[i].Cells["dtTopluisaret"].Value = false;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Sets up the background worker, progress bars and default options, and disables the
        /// option, query and day controls. btnBaglan_Click enables the option and query groups
        /// after a successful connection.
        /// </summary>
        private void FrmVeriTabanı_Load(object sender, EventArgs e)
        {
            // CancelAsync and ReportProgress throw InvalidOperationException unless these two
            // flags are set.
            backgroundWorker1.WorkerSupportsCancellation = true;
            backgroundWorker1.WorkerReportsProgress = true;

            // This turns off the cross-thread check, which raises an InvalidOperationException
            // when a control is touched from a thread other than its own.
            Control.CheckForIllegalCrossThreadCalls = false;

            pbRestore.Minimum = 0;
            btnRestoreDurdur.Visible = false;
            pbRestore.Visible = false;

            pbBackUp.Visible = false;
            pbBackUp.Minimum = 0;
            btnBackUpDurdur.Visible = false;
            rbGunluk.Checked = true;

            btnBaglan.Location = LctBaglanButon;

            // gbGunler is disabled here, and neither this handler nor btnBaglan_Click enables it.
            foreach (Control ctr in gbGunler.Controls)
            {
                ctr.Enabled = false;
            }

            foreach (Control ctr in tabSecenekler.Controls)
            {
                ctr.Enabled = false;
            }

            foreach (Control ctr in gbSorgu.Controls)
            {
                ctr.Enabled = false;
            }

            // A leftover GALRIRO-SIL.EXE in the temp path is deleted at load.
            // Thread.Sleep then blocks the UI thread for 3 seconds.
            if (System.IO.File.Exists(strtempPath + @"\GALRIRO-SIL.EXE"))
            {
                try
                {
                    System.IO.File.Delete(strtempPath + @"\GALRIRO-SIL.EXE");
                    Thread.Sleep(3000);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }

            }
        }
    }
}

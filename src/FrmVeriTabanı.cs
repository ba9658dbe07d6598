/*
 * Part of a Windows Forms form that manages SQL Server databases. It holds the form's controls and
 * shared state, and copies a module's tables from one database into another. It fills labels with
 * machine and SQL Server details, lists the SQL Server instances it can find, and turns loosely
 * typed values into bool. It also downloads any missing support files before starting
 * ProgramGuncelle. Every SQL command shown runs on the RalvaroSqlCnn field, which must already be
 * open. SqlServerBrowser updates cbServerList through Invoke and sets blnSqlBrowsBittimi when it
 * is done, so it can run off the UI thread.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Drawing;
using System.IO;
using System.Management;
using System.Net;
using System.Resources;
using System.Reflection;
using System.Security.AccessControl;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using Ionic.Zip;

namespace GalriRo
{
    public partial class FrmVeriTabanı : System.Windows.Forms.Form
    {
        #region User Defined Variables

        #region Connection SQL Variables
        /// <summary>
        /// Shared connection used by every SqlCommand in vdModulerReStore, SistemInfoKontrol and
        /// SistemInfo. None of them opens it, so it must be open before any of them is called.
        /// </summary>
        SqlConnection RalvaroSqlCnn = new SqlConnection();
        SqlConnection CloudCnn = new SqlConnection();
        /// <summary>
        /// Looks up resources under the base name Resources in Assembly.GetCallingAssembly. That
        /// call is evaluated once, when the form instance is created.
        /// </summary>
        private ResourceManager rm = new ResourceManager("Resources", Assembly.GetCallingAssembly());


        private string strRalvaroSqlSunucuAdi;
        private string strRalvaroSqlVeriTabani;
        private string strRalvaroSqlKullaniciAdi;
        private string strRalvaroSqlSifre;
        private int AttachCount;
        private int DetachCount;
        private Label lblDataKlasoru;
        private TextBox txtVeriTabaniYolu;
        private FolderBrowserDialog fbdDataKlasoruSec;
        private Button btnGozAt;
        private DataGridView dgDataBaseList;
        private GroupBox gbSorgu;
        private Button btnSorgula;
        private GroupBox gbBaglanti;
        private TextBox txtRalvaroSqlSunucuAdi;
        private Label lblServer;
        private TextBox txtRalvaroSqlVeriTabani;
        private Label lblRalvaroSqlVeriTabani;
        private TextBox txtRalvaroSqlSifre;
        private Label lblRalvaroSqlSifre;
        private TextBox txtRalvaroSqlKullaniciAdi;
        private Label lblRalvaroSqlKullaniciAdi;
        private PictureBox pictureBox1;
        private Button btnBaglan;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel lblStat;
        private Button btnKaydet;
        private ContextMenuStrip SagKlik;
        private ToolStripMenuItem tsTumunuSec;
        private ToolStripMenuItem isaretikaldir;
        private ToolStripProgressBar pbStatus;
        private TabControl tabSecenekler;
        private TabPage ATTACH;
        private TabPage DETACH;
        private TabPage BACKUP;
        private TabPage RESTORE;
        private TabPage DROP;
        private Microsoft.SqlServer.Management.Common.ServerConnection SqlServerCNN = null;
        private Microsoft.SqlServer.Management.Smo.Server SqlServer = null;
        private DataGridView dgDetach;
        private Button btnKaldır;
        private Point LctBaglanButon = new Point(148, 125);
        private Button btnOnlineVeriTabanlariListele;
        private TextBox txtBackUpFolder;
        private Button btnBackUpDizinSec;
        private Label lblBackup;
        private TabPage DRAG;
        private Label lblinfo;
        private ListBox lbDragAndDrop;
        private CheckBox cbAttachSorgu;
        private DataGridView dgBackUp;
        private Button btnYedeklemeBaslat;
        private Button BtnOnlineVtGetir;
        private DataGridView dgReStore;
        private BindingSource bsDetach = new BindingSource();
        private BindingSource bsDrop = new BindingSource();
        private BindingSource bsBackUp = new BindingSource();
        private Button btnYedekleriSorgula;
        private Panel panel2;
        private DataGridView dgDrop;
        private Button btnDrop;
        private Button btnGeriAl;
        /// <summary>
        /// Folder of the running executable. DownloadFiles builds the DLL and Service folder paths
        /// from it, and writes each downloaded file here before moving it.
        /// </summary>
        private string strProgramPath = Path.GetDirectoryName(Application.ExecutablePath);
        /// <summary>
        /// Path.GetTempPath returns a path ending in a directory separator, so a file name can be
        /// appended to it directly.
        /// </summary>
        private string strtempPath = Path.GetTempPath();
        private bool blnSqlBaglanti = false;
        private bool blnBackDizinSecili = false;
        /// <summary>
        /// Progress window created together with this form. DownloadFiles sets the range of its
        /// pbStat and the text of its lblDosyaAdi, then shows it and closes it around the
        /// downloads.
        /// </summary>
        private FrmStatus Form_Stat = new FrmStatus();
        private FrmEposta Form_Eposta = new FrmEposta();
        private string strServiceBackUpPath = null;
        private string strServicePath = null;
        private string strSqlDefaultBackupDir = null;
        private string strversiontarihi = "23/04/2015";
        /// <summary>
        /// The same name, with .exe added, is one of the two files DownloadFiles expects in the
        /// Service folder.
        /// </summary>
        private string strServisAdi = "ORKADBSERVICE";
        private string strServiceKurulumHata = null;
        private PictureBox pbOpenFolder;
        private PictureBox pictureBox3;
        private PictureBox pictureBox2;
        private Label label1;
        private Label label2;
        private Button btnRestoreDurdur;
        private ProgressBar pbRestore;
        private Label lblRestore;
        private GroupBox gbIslem;
        private ProgressBar pbBackUp;
        private Button btnBackUpDurdur;
        private GroupBox gbAttach;
        private Label lblSonYedekTarihi;
        private Label lblRestoreVeritabani;
        private Label lblYedekAlinanSunucu;
        private Label lblVersion;
        private Label label6;
        private Label label5;
        private Label label4;
        private Label label3;
        private Label lblSonucYedekVersion;
        private Label lblSonucSonYedekTarih;
        private Label lblSonucYedekAlinanSunucu;
        private Label lblSonucVeritabani;
        private Label lblSonucMesaj;
        private Label label8;
        private Label label7;
        private string[] DragDropDosyalarAttach = null;
        private string[] DragDropDosyalarRestore = null;
        private int AktifTabPage = 0;
        private int GuncelSatirNo = 0;
        private bool blnHataVarmi = false;
        private bool blnAutoBackupFarkliPc = false;
        private string strRalvaroSetNo = null;
        private string strWinIcebergLisansDizin = null;
        private bool blDragDropRestore = true;
        private bool blDragDropRestoreBasarili = true;
        private bool blnTumFirmalar = true;
        private bool blnUygulamaYoneticiOlarakBasladi = false;
        private bool blnVeriTabaniZatenVar = false;
        private string strRalvaroUnvan = null;
        private string strRalvaroLisansNo = null;
        private bool blnServisVarmi = false;
        private TabPage YEDEKPLANI;
        private GroupBox gbYedeklemeAyarlari;
        private DateTimePicker dtSaat;
        private Label lblSaat;
        private GroupBox gbAyarlar;
        private RadioButton rbAylik;
        private RadioButton rbHaftalik;
        private RadioButton rbGunluk;
        private GroupBox gbFirmalar;
        private CheckBox cbYilSecenek;
        private CheckBox cbTumRalvaroFirma;
        private CheckBox cbPazar;
        private CheckBox cbCumartesi;
        private CheckBox cbCuma;
        private CheckBox cbPersembe;
        private CheckBox cbCarsamba;
        private CheckBox cbSali;
        private CheckBox cbPazartesi;
        private NumericUpDown nudYil;
        private GroupBox gbServiceCont;
        private Label lblBilgisayarAdi;
        private Button btnKur;
        private CheckBox cbYoneticiAktif;
        private CheckBox cbServisYuklumu;
        private Label lblCompName;
        private Label lblYonetici;
        private Label lblServiceYuklu;
        private DataGridView dgBackPlan;
        private bool blnServisKaldirmaTamam = false;
        private bool blnServisKurulumuHataVarmi = false;
        private GroupBox bnFarklıBilgisayar;
        private Label lblFarkliBackUpDizin;
        private CheckBox cbFarkliBlgYedekle;
        private int versionnumarası = 1003;
        /// <summary>
        /// Scratch flag for DownloadFiles. It is true once the current file name has been found on
        /// disk, which keeps that name out of the download list. It is reset to false after every
        /// name.
        /// </summary>
        private bool blnIndirilcekDosyaVarmi = false;
        /// <summary>
        /// Stored as the int value of DayOfWeek.Thursday, which is 4 (Sunday is 0).
        /// </summary>
        private int BackUpSeciliGun = (int)DayOfWeek.Thursday;
        private GroupBox gbGunler;
        private int BackUpPlanTip = 0;
        /// <summary>
        /// Starts false and is set to true by SqlServerBrowser only after cbServerList has been
        /// refilled. If enumeration throws, it stays false.
        /// </summary>
        private bool blnSqlBrowsBittimi = false;
        private bool blnSqlKomutDosyaVarmi = false;
        private object[] aryIslemler = new object[] { "SurekleBirak", "Attach", "Detach", "Backup", "Restore", "Drop", "SQL_BROWSE" };
        private Label lblOzgunLogDosya;
        private Label lblOzgunDosya;
        #endregion
        #endregion
        private DataGridViewCheckBoxColumn bkisaret;
        private DataGridViewTextBoxColumn bkname;
        private DataGridViewTextBoxColumn bkUnvan1;
        private DataGridViewTextBoxColumn bkMesaj;
        private DataGridViewCheckBoxColumn dgBackPlanİsaret;
        private DataGridViewTextBoxColumn kod;
        private DataGridViewTextBoxColumn unvan1;
        private DataGridViewCheckBoxColumn ddisaret;
        private DataGridViewTextBoxColumn ddname;
        private DataGridViewTextBoxColumn ddunvan1;
        private DataGridViewTextBoxColumn ddMesaj;
        private DataGridViewCheckBoxColumn rsisaret;
        private DataGridViewTextBoxColumn clsBackUpDosyaAdi;
        private DataGridViewTextBoxColumn clsBackUpDosyaPath;
        private DataGridViewTextBoxColumn rsmesaj;
        private DataGridViewTextBoxColumn rsDbName;
        private DataGridViewTextBoxColumn rsSonYedekTarihi;
        private DataGridViewTextBoxColumn rsYedekSunucu;
        private DataGridViewTextBoxColumn rsOzgunDosya;
        private DataGridViewTextBoxColumn rsOzgunLogDosya;
        private Label lblKullaniciAdi;
        private Label label10;
        private DataGridViewCheckBoxColumn isaret;
        private DataGridViewTextBoxColumn VeriTabaniDosyaAdi;
        private DataGridViewTextBoxColumn ClsStrDbName;
        private DataGridViewTextBoxColumn clsStrrFullPath;
        private DataGridViewTextBoxColumn ClsStrDbType;
        private DataGridViewTextBoxColumn clsStrrDosyaPath;
        private DataGridViewTextBoxColumn Mesaj;
        private DataGridViewTextBoxColumn clsIntDosyaBoyut;
        private DataGridViewTextBoxColumn SonDegistirmeTarihi;
        private DataGridViewTextBoxColumn clsStrLogPath;
        private DataGridViewCheckBoxColumn LogVarmi;
        private DataGridViewTextBoxColumn ClsStrUzantisizDosyaAdi;
        private DataGridViewCheckBoxColumn dtisaret;
        private DataGridViewTextBoxColumn name;
        private DataGridViewTextBoxColumn online_unvan1;
        private DataGridViewTextBoxColumn dtMesaj;
        private Button btnServisKaldir;
        private TextBox txtDetachAra;
        private PictureBox pictureBox4;
        private PictureBox pictureBox5;
        private TextBox txtdropara;
        private Button button2;
        private PictureBox pictureBox6;
        private TextBox txtBackUpAra;
        private PictureBox pictureBox7;
        private PictureBox pictureBox8;
        private PictureBox pictureBox9;
        private PictureBox pictureBox10;
        private CheckBox cbYil;
        private NumericUpDown nudDetachYil;
        private NumericUpDown nudYedekYil;
        private CheckBox cbYedekYil;
        private NumericUpDown nudDropYil;
        private CheckBox cbDropYil;
        private ComboBox cbServerList;
        private PictureBox pbSunucuListele;
        private ToolStripMenuItem EpostaGonder;
        private ProgressBar pbSqlBrowser;
        private Label lblSqlBrowser;
        private Point LctSqlBrowserProgress = new Point(157, 132);
        private Point LctDropDownSqlBrowser = new Point(165, 132);
        private ImageList ımageList1;
        private Button btnEpostaGonder;
        public string strEpostaZipFileName = null;
        public string strEpostaShortFileName = null;
        public string strEpostaZipFileLenght = null;
        private NotifyIcon notifyIcon1;
        private ToolStripStatusLabel tsRalvaroLisans;
        private ToolStripStatusLabel tsRalvaroUnvan;
        private Label lblMdf;
        private Panel panel1;
        private GroupBox gbGenel;
        private Label label11;
        private Label lblKullaniciName;
        private Label label13;
        private CheckBox cbYonetici;
        private CheckBox cbServisVarmi;
        private Label lblBlgAdi;
        private Label lblYoneticiMod;
        private Label lblServisYuklumu;
        private Label lblRam;
        private Label lblIslemci;
        private CheckBox cbRalvaroVeriTip;
        private Label lblRalvaroVeriTip;
        private Label label12;
        private Label label15;
        private Label lblSqlSurum;
        private PictureBox pictureBox11;
        private Label lblOsVersion;
        private Label lblIslemciSayisi;
        private Label lblEkranKarti;
        private PictureBox pictureBox12;
        private Label label23;
        private Label label22;
        private Label label21;
        private Label label20;
        private Label label19;
        private Label label17;
        private Label label16;
        private Label label14;
        private Label txtWindowsVersion;
        private Label TxtİslemciSayisi;
        private Label txtEkranKarti;
        private Label txtRam;
        private Label txtProcName;
        private Label txtSqlVersion;
        private Label txtUserName;
        private Label txtComputerName;
        private TabPage TOPLUISLEM;
        private ToolStripStatusLabel lblSistemInfo;
        private BackgroundWorker backgroundWorker1;
        private Button button1;
        private DataGridView gvTopluKomut;
        private TextBox txtTopluKomutDtAra;
        private NumericUpDown nudTopluYil;
        private CheckBox CbTopluYil;
        private PictureBox pictureBox13;
        private Button btnCalistir;
        private Label lblTopluInfo;
        private DataGridViewCheckBoxColumn dtTopluisaret;
        private DataGridViewTextBoxColumn VtAdi;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dtTopluMesaj;
        private Label lblKomutInfo;
        private TextBox txtAnahtarKelime;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds the controls through InitializeComponent. The field initializers above, including
        /// Form_Stat, Form_Eposta and the three BindingSources, have already run by then.
        /// </summary>
        public FrmVeriTabanı()
        {
            InitializeComponent();
        }

        //Restore Kısmında ReModul Tablo Yedeklerinden seçili olanları geri yükleme
        #region RALVARO ReStore Moduler
        internal void vdModulerReStore(string strModulAdi, string SourceVt, string DestVt)
        {
            // The module's tables are listed from the backup's database (SourceVt); each one
            // replaces its namesake in DestVt, and DestVt's other tables stay.
            SqlCommand SourceTables = new SqlCommand(string.Format("Select name FROM {0}.sys.tables Where name LIKE @ModulAdi + '%' ORDER BY NAME", SourceVt), RalvaroSqlCnn);
            // The module name travels as a parameter and is joined to '%' inside SQL, so ABC
            // matches ABC, ABC1 and ABCX. An underscore or percent inside the name still acts as a
            // LIKE wildcard. A null name becomes DBNull, which matches no table, so nothing is
            // dropped or copied.
            SourceTables.Parameters.AddWithValue("@ModulAdi", (object)strModulAdi ?? DBNull.Value);
            SqlDataReader drSourceTablolar = SourceTables.ExecuteReader();
            DataTable dtSourceTablolar = new DataTable();
            // DataTable.Load reads every name into memory before any DROP runs on the same
            // connection, so no reader is still open when the next command starts.
            dtSourceTablolar.Load(drSourceTablolar);
            ArrayList arySourceTablolar = new ArrayList();
            foreach (DataRow dr2 in dtSourceTablolar.Rows)
            {
                arySourceTablolar.Add(dr2[0]);
            }
            // All matching tables are dropped in one pass before any copy, so the SELECT INTO
            // below never meets an existing table, which it would refuse. IF EXISTS turns a table
            // missing from DestVt into a no-op. Any ] in a name is doubled inside the brackets, so
            // a table named a]b is written [a]]b].
            foreach (object strVtTablosu in arySourceTablolar)
            {
                SqlCommand cmdDrop = new SqlCommand(string.Format("DROP TABLE IF EXISTS {0}.dbo.[{1}]",DestVt,strVtTablosu.ToString().Replace("]", "]]")),RalvaroSqlCnn);
                cmdDrop.ExecuteScalar();
            }

            foreach (object strVtTablosu in arySourceTablolar)
            {
                // SELECT INTO creates each destination table from the source's columns and rows,
                // without indexes, keys or constraints. The statements run one at a time. If one
                // fails, the tables before it are already replaced and the ones after it are
                // already dropped but not recreated.
                SqlCommand cmdReStoreTable = new SqlCommand(string.Format("Select * INTO {0}.dbo.[{1}] FROM {2}.dbo.[{1}]",DestVt,strVtTablosu.ToString().Replace("]", "]]"),SourceVt), RalvaroSqlCnn);
                cmdReStoreTable.ExecuteScalar();
            }


        }
        #endregion
        #region Sistem INFO Kontrol

        /// <summary>
        /// Fills the system labels with core count, machine and user name, OS version, CPU name,
        /// RAM, video adapter and SQL Server version. It returns false if any step throws, and
        /// labels filled before the failure keep their new text.
        /// </summary>
        private bool SistemInfoKontrol()
        {
            bool InfoDgr = true;
            try
            {
                TxtİslemciSayisi.Text = Environment.ProcessorCount.ToString() + " Çekirdek";
                txtComputerName.Text = Environment.MachineName;
                txtUserName.Text = Environment.UserName;
                txtWindowsVersion.Text = Environment.OSVersion.VersionString;

                // Reads the name of CPU 0 from the HARDWARE hive. OpenSubKey returns null when the
                // key is absent, and the next line then throws, so the method returns false.
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
                key = key.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\CentralProcessor\\0");
                txtProcName.Text = key.GetValue("ProcessorNameString").ToString();

                string Query = "SELECT * From Win32_ComputerSystem";
                ManagementObjectSearcher Searcher = new ManagementObjectSearcher(Query);

                foreach (ManagementObject Win in Searcher.Get())
                {
                    double b = Convert.ToDouble(Win["TotalPhysicalMemory"]);
                    // Bytes are divided by 2^30 and rounded up. For example, 8,500,000,000 bytes
                    // gives about 7.92, which shows as "8 GB". Exactly 8,589,934,592 bytes also
                    // shows as "8 GB".
                    double RAM = Math.Ceiling(b / 1073741824);
                    txtRam.Text = RAM.ToString() + " GB";
                }

                ManagementObjectSearcher WinPart = new ManagementObjectSearcher("Select * From Win32_VideoController");
                // With several video controllers, each one overwrites the label, so the last one
                // listed is shown. AdapterRam is appended as a raw number. If it is null, ToString
                // throws and the method returns false.
                foreach (ManagementObject Win in WinPart.Get())
                {
                    txtEkranKarti.Text = Win["name"].ToString() + " " + Win["AdapterRam"].ToString();
                }

                // LEFT(@@VERSION,40) keeps only the first 40 characters of the version banner. The
                // query returns a single row, so the loop sets the label once.
                SqlCommand Com = new SqlCommand("SELECT LEFT(@@VERSION,40)", RalvaroSqlCnn);

                SqlDataReader Dr = Com.ExecuteReader();

                while (Dr.Read())
                {
                    txtSqlVersion.Text = Dr.GetString(0);
                }
                // Closing the reader frees the connection for the next command that uses
                // RalvaroSqlCnn.
                Dr.Close();
            }
            catch (Exception)
            {
                InfoDgr = false;
            }

            return InfoDgr;
        }
        #endregion
        #region SistemInfo
        /// <summary>
        /// Does the same label filling as SistemInfoKontrol, but swallows any exception and returns
        /// nothing. Callers cannot tell whether it stopped partway; labels after the failing step
        /// keep their old text.
        /// </summary>
        private void SistemInfo()
        {
            try
            {
                TxtİslemciSayisi.Text = Environment.ProcessorCount.ToString() + " Çekirdek";
                txtComputerName.Text = Environment.MachineName;
                txtUserName.Text = Environment.UserName;
                txtWindowsVersion.Text = Environment.OSVersion.VersionString;

                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
                key = key.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\CentralProcessor\\0");
                txtProcName.Text = key.GetValue("ProcessorNameString").ToString();

                string Query = "SELECT * From Win32_ComputerSystem";
                ManagementObjectSearcher Searcher = new ManagementObjectSearcher(Query);
                foreach (ManagementObject Win in Searcher.Get())
                {
                    double b = Convert.ToDouble(Win["TotalPhysicalMemory"]);
                    double RAM = Math.Ceiling(b / 1073741824);
                    txtRam.Text = RAM.ToString() + " GB";
                }

                ManagementObjectSearcher WinPart = new ManagementObjectSearcher("Select * From Win32_VideoController");
                foreach (ManagementObject Win in WinPart.Get())
                {
                    txtEkranKarti.Text = Win["name"].ToString() + " " + Win["AdapterRam"].ToString();
                }

                SqlCommand Com = new SqlCommand("SELECT LEFT(@@VERSION,40)", RalvaroSqlCnn);

                SqlDataReader Dr = Com.ExecuteReader();

                while (Dr.Read())
                {
                    txtSqlVersion.Text = Dr.GetString(0);
                }
                Dr.Close();
            }
            catch (Exception)
            {	 
            }

        }
        #endregion
        #region SQL SERVER BROWSER
        /// <summary>
        /// Asks SqlDataSourceEnumerator for the SQL Server instances visible on the network and
        /// replaces the contents of cbServerList. The Invoke calls let it run on a worker thread;
        /// if it throws, the list may stay empty and blnSqlBrowsBittimi stays false.
        /// </summary>
        private void SqlServerBrowser()
        {
            System.Collections.ArrayList serverList = new ArrayList();
            DataTable dt = SqlDataSourceEnumerator.Instance.GetDataSources();
            // Invoke runs on the UI thread and waits for it to finish, so the old items are
            // cleared only after enumeration has already returned.
            Invoke((MethodInvoker)delegate { cbServerList.Items.Clear(); });

            foreach (DataRow dr in dt.Rows)
            {
                string serverName = dr["ServerName"].ToString();
                // A named instance is joined with a backslash. For example, ServerName PC1 with
                // InstanceName SQLEXPRESS becomes PC1\SQLEXPRESS, while an empty InstanceName
                // leaves just PC1.
                if (dr["InstanceName"] != null && dr["InstanceName"].ToString().Length > 0)
                    serverName = serverName + "\\" + dr["InstanceName"].ToString();
                serverList.Add(serverName);
            }

            // The full list is built first and then added in a single UI-thread call, instead of
            // one cross-thread call per server.
            Invoke((MethodInvoker)delegate
            {
                foreach (object objServerName in serverList)
                {
                    cbServerList.Items.Add(objServerName);
                }
            });

            // Set only after both Invoke calls have returned, so a caller polling this flag sees
            // the combo box already filled.
            blnSqlBrowsBittimi = true;
        }
        #endregion
        #region Boolean Tipine Dönüştürme
        /// <summary>
        /// Returns the value of Convert.ToBoolean when the conversion succeeds, otherwise false.
        /// For example, true, "True" and 1 give true. 0, "False" and null give false. "yes" and
        /// DBNull throw during the conversion, so they give false.
        /// </summary>
        public bool IsTrue(object x)
        {
            bool isBoolean = true;
            bool Donansonuc = true;
            try
            {
                // This first conversion only tests whether the value converts; its result is
                // thrown away and the conversion is repeated below.
                Convert.ToBoolean(x);
            }
            catch (Exception)
            {
                isBoolean = false;
            }

            if (isBoolean)
            {
                Donansonuc = Convert.ToBoolean(x);
            }
            else
            {
                Donansonuc = false;
            }
            return Donansonuc;

        }
        #endregion
        #region Online Update
        /// <summary>
        /// Finds which required DLL and service files are missing and downloads each one over FTP.
        /// It sorts them into the DLL or Service folder, copies Ionic.Zip.dll to the program
        /// folder, then starts ProgramGuncelle on a new thread. The form is hidden and Form_Stat
        /// shows progress while files are fetched.
        /// </summary>
        public void DownloadFiles()
        {
            try
            {
                //Önce Güncelleme Dosyalarını İndirin

                if (!Directory.Exists(strProgramPath + @"\Service"))
                    KlasorOlustur(strProgramPath + @"\Service");

                if (!Directory.Exists(strProgramPath + @"\DLL"))
                    KlasorOlustur(strProgramPath + @"\DLL");

                // Six file names expected in the DLL folder. Any name missing there is added to
                // the download list.
                System.Collections.ArrayList aryDllDosyalar = new System.Collections.ArrayList();
                aryDllDosyalar.Add("Microsoft.SqlServer.ConnectionInfo.dll");
                aryDllDosyalar.Add("Microsoft.SqlServer.Management.Sdk.Sfc.dll");
                aryDllDosyalar.Add("Microsoft.SqlServer.Smo.dll");
                aryDllDosyalar.Add("Microsoft.SqlServer.SmoExtended.dll");
                aryDllDosyalar.Add("Microsoft.SqlServer.SqlEnum.dll");
                aryDllDosyalar.Add("System.ServiceProcess.dll");

                DirectoryInfo DllDir = new DirectoryInfo(strProgramPath + @"\DLL");
                FileInfo[] FileDll = DllDir.GetFiles();

                System.Collections.ArrayList aryIndirilcekDosyalar = new System.Collections.ArrayList();

                // For each expected name, the folder listing is searched for an exact,
                // case-sensitive match on the file name. For example, if only
                // Microsoft.SqlServer.Smo.dll is absent, the list holds just that name. Resetting
                // the flag after each name keeps one match from hiding the next missing file.
                foreach (object objDllDosyaAdi in aryDllDosyalar)
                {
                    foreach (FileInfo fileDlldosyalari in FileDll)
                    {
                        if (objDllDosyaAdi.ToString() == fileDlldosyalari.Name)
                        {
                            blnIndirilcekDosyaVarmi = true;
                            break;
                        }
                    }
                    if (!blnIndirilcekDosyaVarmi)
                    {
                        aryIndirilcekDosyalar.Add(objDllDosyaAdi);
                    }
                    blnIndirilcekDosyaVarmi = false;
                }

                // Two file names expected in the Service folder, checked the same way and added to
                // the same download list.
                System.Collections.ArrayList aryServisDosyalari = new System.Collections.ArrayList();
                aryServisDosyalari.Add("Ionic.Zip.dll");
                aryServisDosyalari.Add("ORKADBSERVICE.exe");

                DirectoryInfo ServisDir = new DirectoryInfo(strProgramPath + @"\Service");
                FileInfo[] fileServis = ServisDir.GetFiles();

                // This loop has no break, so it keeps scanning after a match. The result is the
                // same, because the flag only ever changes from false to true.
                foreach (object objServisDosyalari in aryServisDosyalari)
                {
                    foreach (FileInfo fileServisdosyalari in fileServis)
                    {
                        if (objServisDosyalari.ToString() == fileServisdosyalari.Name)
                        {
                            blnIndirilcekDosyaVarmi = true;
                        }
                    }
                    if (!blnIndirilcekDosyaVarmi)
                    {
                        aryIndirilcekDosyalar.Add(objServisDosyalari);
                    }
                    blnIndirilcekDosyaVarmi = false;
                }
                // When nothing is missing, the status window, the hiding of the form and the
                // Ionic.Zip.dll copy are all skipped, and the method goes straight to starting
                // ProgramGuncelle.
                if (aryIndirilcekDosyalar.Count > 0)
                {
                    // One progress step per file. For example, three missing files give a range of
                    // 0 to 3, and the bar advances after each file is written.
                    Form_Stat.pbStat.Minimum = 0;
                    Form_Stat.pbStat.Maximum = aryIndirilcekDosyalar.Count;
                    Form_Stat.pbStat.Value = 0;


                    WebClient client = new WebClient();
                    client.Credentials = new System.Net.NetworkCredential("<ftp-user>", "<ftp-password>");
                    Form_Stat.Show();
                    this.Visible = false;

                    foreach (object objFilesDownload in aryIndirilcekDosyalar)
                    {
                        // DownloadData loads the whole file into memory. It is then written under
                        // its own name into the program folder before being moved.
                        byte[] newFileDownload = client.DownloadData(string.Format(@"ftp://updates.example/www/ORKADBEXE/Files/{0}", objFilesDownload));
                        FileStream Fs = File.Create(strProgramPath + @"\" + objFilesDownload.ToString());
                        Fs.Write(newFileDownload, 0, newFileDownload.Length);
                        Fs.Close();
                        Form_Stat.lblDosyaAdi.Text = objFilesDownload.ToString();
                        Form_Stat.pbStat.Value++;
                        // Lets the visible status window repaint between downloads, since the loop
                        // runs on the calling thread.
                        Application.DoEvents();

                        // Every .dll except Ionic.Zip.dll goes to the DLL folder, so
                        // System.ServiceProcess.dll goes there. Ionic.Zip.dll and the service .exe
                        // go to the Service folder.
                        if ((Path.GetExtension(strProgramPath + @"\" + objFilesDownload.ToString()) == ".dll") &&
                            (objFilesDownload.ToString() != "Ionic.Zip.dll"))
                        {
                            File.Move(strProgramPath + @"\" + objFilesDownload.ToString(), strProgramPath + @"\DLL\" + objFilesDownload.ToString());
                        }
                        else
                        {
                            File.Move(strProgramPath + @"\" + objFilesDownload.ToString(), strProgramPath + @"\Service\" + objFilesDownload.ToString());
                        }
                    }

                    // Copies Ionic.Zip.dll from the Service folder into the program folder,
                    // overwriting any copy already there. It runs only when at least one file was
                    // downloaded.
                    File.Copy(strProgramPath + @"\Service\Ionic.Zip.dll", strProgramPath + @"\Ionic.Zip.dll", true);

                    Form_Stat.Close();
                    this.Visible = true;
                    this.Activate();
                }

                // ProgramGuncelle starts whether or not anything was downloaded. It is not started
                // if any check, download, move or copy above threw.
                Thread MT = new Thread(new ThreadStart(ProgramGuncelle));
                MT.Start();
            }
            catch (Exception Hata)
            {
                // On any failure, the error text is shown and the form is made visible, activated
                // and kept on top.
                MessageBox.Show(Hata.Message);
                this.Visible = true;
                this.Activate();
                this.TopMost = true;
            }
        }
        #endregion
    }
}

/*
 * Builds and installs a scheduled database backup service and drives the company lists on the
 * detach, drop, backup and bulk-command tabs. The option handlers set shared fields:
 * BackUpSeciliGun, BackUpPlanTip, blnAutoBackupFarkliPc and blnTumFirmalar. btnKur_Click reads
 * those fields and writes Configuration.ini, a GNL_SERVISPLAN row, a remote record via
 * CloudKayitYap, Connection.ini and AutoBackUp.sql. It then copies the staging folder, installs
 * and starts the Windows service, and reports the result. Year checkboxes and up-down controls
 * reload lists through OnlineVtSorgulaFirmaUnvanli, and search boxes filter binding sources on
 * unvan1. EpostaGonder_Click backs up one marked database, zips it and passes the zip's name, path
 * and size to the e-mail form through shared fields.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Management;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using GalriRo.Properties;
using System.Text;
using Ionic.Zip;
namespace GalriRo
{
    public partial class FrmVeriTabanı : Form
    {
        
        /// <summary>
        /// Each day handler passes its own box to Gunler_Check_Box_Temizle, then stores that day's
        /// DayOfWeek number (Thursday 4, Friday 5, Saturday 6, Sunday 0). The value is not read
        /// from Checked, so the field holds the day of whichever box last raised CheckedChanged.
        /// btnKur_Click writes it as line five of Configuration.ini and as BackUpDay.
        /// </summary>
        private void cbPersembe_CheckedChanged(object sender, EventArgs e)
        {
            Gunler_Check_Box_Temizle(cbPersembe);
            BackUpSeciliGun = (int)DayOfWeek.Thursday;
        }

        private void cbCuma_CheckedChanged(object sender, EventArgs e)
        {
            Gunler_Check_Box_Temizle(cbCuma);
            // Friday is 5 in DayOfWeek.
            BackUpSeciliGun = (int)DayOfWeek.Friday;
        }

        private void cbCumartesi_CheckedChanged(object sender, EventArgs e)
        {
            Gunler_Check_Box_Temizle(cbCumartesi);
            // Saturday is 6 in DayOfWeek.
            BackUpSeciliGun = (int)DayOfWeek.Saturday;
        }

        private void cbPazar_CheckedChanged(object sender, EventArgs e)
        {
            Gunler_Check_Box_Temizle(cbPazar);
            // Sunday is 0 in DayOfWeek, not 7.
            BackUpSeciliGun = (int)DayOfWeek.Sunday;
        }

        /// <summary>
        /// Works in three stages. The first try writes the settings and scripts, and a failure
        /// there only shows a message, so the second stage still runs. The second try copies the
        /// files and installs and starts the service, and its failure sets the error flag. The
        /// final check then decides which result dialog appears. The first two stages run only when
        /// blnUygulamaYoneticiOlarakBasladi is set.
        /// </summary>
        private void btnKur_Click(object sender, EventArgs e)
        {
            // Resets the flag so that an error from an earlier click does not decide this click's
            // result message.
            blnServisKurulumuHataVarmi = false;
            if (blnUygulamaYoneticiOlarakBasladi)
            {
                try
                {
                    // The trailing backslash is needed because the all-companies script joins
                    // @path + @name with no separator. For example, "D:\Yedek" gives
                    // "D:\Yedek\RalvaroOtomatikYedeklemeServisi\RALVARO_0001_2014_yyyymmdd.BAK".
                    strServiceBackUpPath = txtBackUpFolder.Text + @"\RalvaroOtomatikYedeklemeServisi\";
                    // For example, "D:\Yedek" gives "D:\Yedek\SERVICE", the folder that receives
                    // the service executable and its ini and script files.
                    strServicePath = txtBackUpFolder.Text + @"\SERVICE";

                    if (!Directory.Exists(strServicePath))
                    {
                        KlasorOlustur(strServicePath);
                    }
                    // strProgramPath\Service is the staging folder. The files written below go
                    // here first and are copied into strServicePath in the second stage.
                    if (!Directory.Exists(strProgramPath + @"\Service\"))
                    {
                        KlasorOlustur(strProgramPath + @"\Service\");
                    }

                    // Each value is one line, so the order of these writes is the file's layout:
                    // time, plan type, other-computer flag, default backup folder, day,
                    // other-computer folder, service backup path, service path.
                    StreamWriter sw = new StreamWriter(strProgramPath + @"\Service\Configuration.ini");
                    // "T" is the current culture's long time pattern, so the text depends on
                    // regional settings, for example "14:30:00".
                    sw.WriteLine(dtSaat.Value.ToString("T"));
                    sw.WriteLine(BackUpPlanTip.ToString());
                    // This line is inverted relative to the FarkliBilgisayar column below: it
                    // writes 0 when backing up to another computer and 1 otherwise, while the
                    // column stores the bool itself.
                    sw.WriteLine(blnAutoBackupFarkliPc ? 0 : 1);
                    sw.WriteLine(strSqlDefaultBackupDir);
                    sw.WriteLine(BackUpSeciliGun.ToString());
                    sw.WriteLine(lblFarkliBackUpDizin.Text);
                    sw.WriteLine(strServiceBackUpPath);
                    sw.WriteLine(strServicePath);
                    // Close flushes the buffered lines to disk before the file is copied later.
                    sw.Close();
                    sw.Dispose();

                    // ExecuteNonQuery requires RalvaroSqlCnn to be open already; this method never
                    // opens it, and a closed connection throws into the catch below.
                    SqlCommand sqlCommand = new SqlCommand(" INSERT INTO GNL_SERVISPLAN " +
                        " (StrServiceTime,BackUpPLanTip,FarkliBilgisayar,BackUpDefaultPath,BackUpDay,BackUpDiffPath, " +
                        " ServiceBackUpPath, ServicePath , RalvaroSqlSunucuAdi , RalvaroSqlVeriTabani , RalvaroSqlKullaniciAdi ," +
                        " RalvaroSqlSifre, RalvaroLisansNo , RalvaroUnvan,BilgisayarAdi,BilgisayarKullaniciAdi ) VALUES ( @StrServiceTime,@BackUpPLanTip," +
                        "@FarkliBilgisayar,@BackUpDefaultPath,@BackUpDay,@BackUpDiffPath, @ServiceBackUpPath, @ServicePath, @RalvaroSqlSunucuAdi, @RalvaroSqlVeriTabani, @RalvaroSqlKullaniciAdi ,"
                        + " @RalvaroSqlSifre, @RalvaroLisansNo , @RalvaroUnvan,@BilgisayarAdi,@BilgisayarKullaniciAdi )", RalvaroSqlCnn);
                    // The first eight parameters carry the same values as Configuration.ini. The
                    // rest add the connection details, license number, title and the computer and
                    // user names typed on the form.
                    sqlCommand.Parameters.AddWithValue("@StrServiceTime", dtSaat.Value.ToString("T"));
                    sqlCommand.Parameters.AddWithValue("@BackUpPLanTip", BackUpPlanTip.ToString());
                    sqlCommand.Parameters.AddWithValue("@FarkliBilgisayar", blnAutoBackupFarkliPc);
                    sqlCommand.Parameters.AddWithValue("@BackUpDefaultPath", strSqlDefaultBackupDir);
                    sqlCommand.Parameters.AddWithValue("@BackUpDay", BackUpSeciliGun.ToString());
                    sqlCommand.Parameters.AddWithValue("@BackUpDiffPath", lblFarkliBackUpDizin.Text);
                    sqlCommand.Parameters.AddWithValue("@ServiceBackUpPath", strServiceBackUpPath);
                    sqlCommand.Parameters.AddWithValue("@ServicePath", strServicePath);
                    sqlCommand.Parameters.AddWithValue("@RalvaroSqlSunucuAdi", strRalvaroSqlSunucuAdi);
                    sqlCommand.Parameters.AddWithValue("@RalvaroSqlVeriTabani", strRalvaroSqlVeriTabani);
                    sqlCommand.Parameters.AddWithValue("@RalvaroSqlKullaniciAdi", strRalvaroSqlKullaniciAdi);
                    sqlCommand.Parameters.AddWithValue("@RalvaroSqlSifre", strRalvaroSqlSifre);
                    sqlCommand.Parameters.AddWithValue("@RalvaroLisansNo", strRalvaroLisansNo);
                    sqlCommand.Parameters.AddWithValue("@RalvaroUnvan", strRalvaroUnvan);
                    sqlCommand.Parameters.AddWithValue("@BilgisayarAdi", txtComputerName.Text);
                    sqlCommand.Parameters.AddWithValue("@BilgisayarKullaniciAdi", txtUserName.Text);

                    // The remote record is made before the local insert. CloudKayitYap catches its
                    // own exceptions and only shows a message, so a remote failure does not stop
                    // the insert.
                    CloudKayitYap(strRalvaroLisansNo, strRalvaroUnvan, DateTime.Now, strRalvaroSqlKullaniciAdi, strRalvaroSqlSifre,txtComputerName.Text,txtUserName.Text);
                    sqlCommand.ExecuteNonQuery();

                    // Connection.ini is written only when it is missing. An existing file keeps
                    // its old server, database, user and password lines even if those settings
                    // changed since.
                    if (!File.Exists(strProgramPath + @"\Service\Connection.ini"))
                    {
                        StreamWriter sw1 = new StreamWriter(strProgramPath + @"\Service\Connection.ini");

                        sw1.WriteLine(strRalvaroSqlSunucuAdi);
                        sw1.WriteLine(strRalvaroSqlVeriTabani);
                        sw1.WriteLine(strRalvaroSqlKullaniciAdi);
                        sw1.WriteLine(strRalvaroSqlSifre);
                        sw1.Close();
                        sw1.Dispose();
                    }

                    // Created here so the folder the backup script writes into exists before the
                    // service first runs.
                    if (!Directory.Exists(strServiceBackUpPath))
                    {
                        KlasorOlustur(strServiceBackUpPath);
                    }

                    // blnTumFirmalar is set by cbTumRalvaroFirma_CheckedChanged. When it is set,
                    // one script backs up every matching database; otherwise one BACKUP statement
                    // is written for each marked grid row.
                    if (blnTumFirmalar)
                    {
                        // This script passes through string.Format, so any literal { or } added to
                        // it must be doubled. Single quotes in the path are doubled to keep it a
                        // valid T-SQL literal. Style 112 gives the date as yyyymmdd. Only
                        // databases whose name contains RALVARO are backed up, and the four
                        // system databases are always skipped.
                        File.WriteAllText(strProgramPath + @"\Service\AutoBackUp.sql", string.Format("DECLARE @name VARCHAR(50) " +

                       "\nDECLARE @path VARCHAR(256) " +
                       "\n  DECLARE @fileName VARCHAR(256) " +
                       "\n DECLARE @fileDate VARCHAR(20) " +
                       "\n SET @path = '{0}' " +
                       "\n SELECT @fileDate = CONVERT(VARCHAR(20),GETDATE(),112) " +
                       "\n DECLARE db_cursor CURSOR FOR " +
                       "\n  SELECT name " +
                       "\n FROM master.dbo.sysdatabases " +
                       "\n WHERE name NOT IN ('master','model','msdb','tempdb') AND name like '%RALVARO%' " +
                       "\n OPEN db_cursor " +
                       "\n  FETCH NEXT FROM db_cursor INTO @name " +
                       "\n  WHILE @@FETCH_STATUS = 0 " +
                       "\n  BEGIN " +
                       "\n SET @fileName = @path + @name + '_' + @fileDate + '.BAK' " +
                       "\n BACKUP DATABASE @name TO DISK = @fileName " +
                       "\n FETCH NEXT FROM db_cursor INTO @name " +
                       "\n END " +
                       "\n  CLOSE db_cursor " +
                       "\nDEALLOCATE db_cursor \n", strServiceBackUpPath.Replace("'", "''")), Encoding.GetEncoding(1254));
                    }
                    else
                    {
                        // Marked rows are counted first so that no script is written when none is
                        // marked. In that case any AutoBackUp.sql from an earlier install is left
                        // as it was. The cast to bool expects every row's mark cell to hold a
                        // bool, which the year handlers ensure by setting each one to false after
                        // loading.
                        int SecilenFirmaSayisi = 0;
                        for (int i = 0; i < dgBackPlan.Rows.Count; i++)
                        {
                            if ((bool)dgBackPlan.Rows[i].Cells["dgBackPlanİsaret"].Value)
                            {
                                SecilenFirmaSayisi++;
                            }
                        }



                        if (SecilenFirmaSayisi > 0)
                        {
                            StringBuilder stblFirmalar = new StringBuilder();
                            for (int i = 0; i < dgBackPlan.Rows.Count; i++)
                            {
                                if ((bool)dgBackPlan.Rows[i].Cells["dgBackPlanİsaret"].Value)
                                {
                                    // The database is named by kod, with ] doubled for the
                                    // bracketed name, but the file is named by unvan1. For
                                    // example, kod "RALVARO_0001_2014" and unvan1 "ABC" with the
                                    // path above give DISK =
                                    // N'D:\Yedek\RalvaroOtomatikYedeklemeServisi\\ABC.BAK'. NOINIT
                                    // appends each run's backup set to that same file instead of
                                    // replacing it.
                                    stblFirmalar.AppendLine(
                                        string.Format("BACKUP DATABASE [{0}] TO  DISK = N'{1}\\{2}.BAK' WITH NOFORMAT, NOINIT,  NAME = N'{2}  Firma Yedek ', SKIP, NOREWIND, NOUNLOAD,  STATS = 10", dgBackPlan.Rows[i].Cells["kod"].Value.ToString().Replace("]", "]]"), strServiceBackUpPath.Replace("'", "''"), dgBackPlan.Rows[i].Cells["unvan1"].Value.ToString().Replace("'", "''"))
                                        );
                                }
                            }
                            // Code page 1254 is the Windows Turkish code page, so Turkish letters
                            // in company titles are written as single bytes in that encoding.
                            File.WriteAllText(strProgramPath + @"\Service\AutoBackUp.sql", stblFirmalar.ToString(), Encoding.GetEncoding(1254));
                        }
                        else
                        {
                            // With nothing marked, this only warns. Execution still continues to
                            // the file copy and service install below.
                            MessageBox.Show("Otomatik Yedek Alma İşlemi İçin İşaretlenmiş Veritabanı Bulunamadı... Lütfen İşaretleme Yapınız...", "Otomatik Yedek Alma Servisi", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
                catch (Exception hata)
                {
                    // The error flag is not set here, so the service stage still runs after a
                    // failure in writing the settings or scripts.
                    MessageBox.Show(hata.Message);
                }
                // Repeated here because the first try may have failed before creating this folder,
                // and the copy below needs it.
                if (!Directory.Exists(strServicePath))
                {
                    KlasorOlustur(strServicePath);
                }

                try
                {
                    // On Windows, path case is ignored, so "\SERVICE" here and "\Service\" above
                    // are the same folder. This copies the Configuration.ini, Connection.ini and
                    // AutoBackUp.sql written above, plus every other file in that folder, into
                    // strServicePath, overwriting older copies. A file there that is in use, such
                    // as the running service's, fails the copy, which is reported as a failed
                    // install.
                    DirectoryInfo dirInfo = new DirectoryInfo(strProgramPath + @"\SERVICE");
                    // GetFiles lists only the folder's top-level files, so subfolders of the
                    // staging folder are not copied.
                    FileInfo[] dosyalar = dirInfo.GetFiles();
                    foreach (FileInfo fileInfo in dosyalar)
                    {
                        File.Copy(fileInfo.FullName, strServicePath + @"\" + fileInfo.Name, true);
                    }

                    // ORKADBSERVICE.exe must be among the files just copied, since the service is
                    // installed from strServicePath under the name in strServisAdi and then
                    // started.
                    ServisKur(strServicePath + @"\ORKADBSERVICE.exe", strServisAdi);
                    ServisBaslat(strServisAdi);

                    // This scan only ever sets blnServisVarmi to true. The result dialog below
                    // asks ServisVarmi instead.
                    ServiceController[] servicesList = System.ServiceProcess.ServiceController.GetServices();
                    foreach (var item in servicesList)
                    {
                        if (item.ServiceName == strServisAdi)
                        {
                            blnServisVarmi = true;
                        }
                    }
                }
                catch (Exception hata)
                {
                    // The message is kept for the error dialog at the end, which shows it after
                    // the fixed text.
                    blnServisKurulumuHataVarmi = true;
                    strServiceKurulumHata = hata.Message;
                }
            }
            else
            {
                MessageBox.Show("Bu İşlemleri Yapabilmek İçin Uygulamanın Yönetici Yetkileriyle Açılmış Olması Gerekmektedir.. Lütfen Yönetici Olarak Uygulamayı Çalıştırınız...",
                    "Otomatik Yedek Alma Servisi", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Success needs both no error in the service stage and ServisVarmi reporting the
            // service. This check also runs after the non-administrator branch. Otherwise the
            // error dialog appends strServiceKurulumHata, which this method sets only when the
            // service stage fails.
            if ((!blnServisKurulumuHataVarmi && ServisVarmi(strServisAdi)))
            {
                MessageBox.Show("Servis Başarıyla Kuruldu ve Çalıştırıldı...", "Servis Kurulum İşlemleri", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("Servis Kurulum İşlemleri Sırasında Hatayla Karşılaşıldı... : " + strServiceKurulumHata, "Servis Kurulum İşlemleri", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// When checked, the chosen folder goes to lblFarkliBackUpDizin and the other-computer flag
        /// is set. When unchecked, the flag is cleared, a new local backup folder is chosen into
        /// txtBackUpFolder and the label is emptied. The dialog result is not checked, so
        /// cancelling keeps the dialog's previous SelectedPath.
        /// </summary>
        private void cbFarkliBlgYedekle_CheckedChanged(object sender, EventArgs e)
        {
            if (cbFarkliBlgYedekle.Checked)
            {
                fbdDataKlasoruSec.ShowDialog();
                lblFarkliBackUpDizin.Text = fbdDataKlasoruSec.SelectedPath;
                blnAutoBackupFarkliPc = true;
            }
            else
            {
                blnAutoBackupFarkliPc = false;
                fbdDataKlasoruSec.ShowDialog();
                txtBackUpFolder.Text = fbdDataKlasoruSec.SelectedPath;
                txtBackUpFolder.Enabled = true;
                lblFarkliBackUpDizin.Text = null;
            }
        }

        /// <summary>
        /// Weekly is plan type 1 and monthly is 2. The value goes to line two of Configuration.ini
        /// and to the BackUpPLanTip column.
        /// </summary>
        private void rbHaftalik_CheckedChanged(object sender, EventArgs e)
        {
            BackUpPlanTip = 1;
        }

        private void rbAylik_CheckedChanged(object sender, EventArgs e)
        {
            BackUpPlanTip = 2;
        }

        /// <summary>
        /// This handler and cbYilSecenek_CheckedChanged keep the two boxes opposite. Unchecking
        /// this box checks cbYilSecenek, which loads that year's companies into the plan grid.
        /// Unchecking cbYilSecenek checks this box. Setting Checked to its current value raises no
        /// event, so the two handlers do not loop.
        /// </summary>
        private void cbTumRalvaroFirma_CheckedChanged(object sender, EventArgs e)
        {
            if (cbTumRalvaroFirma.Checked)
            {
                cbYilSecenek.Checked = false;
                nudYil.Enabled = false;
                cbYilSecenek.Enabled = false;
                blnTumFirmalar = true;
            }
            else
            {
                cbYilSecenek.Enabled = true;
                nudYil.Enabled = true;
                cbYilSecenek.Checked = true;
                blnTumFirmalar = false;
            }
        }

        /// <summary>
        /// Acts only with an open SQL connection and when RalvaroGenelTanimVarmi finds the general
        /// definition database. Checking loads the companies for the year in nudYil straight into
        /// dgBackPlan.
        /// </summary>
        private void cbYilSecenek_CheckedChanged(object sender, EventArgs e)
        {
            if (blnSqlBaglanti)
            {
                if (RalvaroGenelTanimVarmi(SqlServer))
                {

                    if (cbYilSecenek.Checked)
                    {
                        DataTable dtbl = OnlineVtSorgulaFirmaUnvanli(nudYil.Value.ToString());
                        dgBackPlan.DataSource = dtbl;

                        // Every mark is cleared after loading, so nothing is backed up until the
                        // user marks rows. This also gives each mark cell the bool that
                        // btnKur_Click casts.
                        for (int i = 0; i < dgBackPlan.Rows.Count; i++)
                        {
                            dgBackPlan.Rows[i].Cells["dgBackPlanİsaret"].Value = false;
                        }

                    }
                    else
                    {
                        // Unchecking the year option switches to all-companies mode through
                        // cbTumRalvaroFirma's own handler.
                        cbTumRalvaroFirma.Checked = true;
                    }
                }
                else
                {
                    MessageBox.Show("ORKAGENELTANIM Veritabanı Sistemde Yokken Yedekleme Planı Oluşturamazssınız.. !", "Yedekleme Planı Oluşrurma", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Changing the year reloads the plan grid and clears its marks, but only while
        /// all-companies mode is off.
        /// </summary>
        private void nudYil_ValueChanged(object sender, EventArgs e)
        {
            if (blnSqlBaglanti)
            {
                if (RalvaroGenelTanimVarmi(SqlServer))
                {
                    if (!cbTumRalvaroFirma.Checked)
                    {
                        DataTable dtbl = OnlineVtSorgulaFirmaUnvanli(nudYil.Value.ToString());
                        dgBackPlan.DataSource = dtbl;

                        for (int i = 0; i < dgBackPlan.Rows.Count; i++)
                        {
                            dgBackPlan.Rows[i].Cells["dgBackPlanİsaret"].Value = false;
                        }
                    }
                }
                else
                {
                    MessageBox.Show("ORKAGENELTANIM Veritabanı Sistemde Yokken Yedekleme Planı Oluşturamazsınız.. !", "Yedekleme Planı Oluşrurma", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
        }

        private void btnServisKaldir_Click(object sender, EventArgs e)
        {
            // Reset so that a success from an earlier removal does not show its message again.
            blnServisKaldirmaTamam = false;
            try
            {
                // The service is stopped before removal. An exception is shown here, and the
                // success message appears only when blnServisKaldirmaTamam is set.
                ServisDurdur(strServisAdi);
                // Passes the path returned by GetServiceImagePath for strServisAdi, so the service
                // must still be registered when this runs.
                ServisKaldir(GetServiceImagePath(strServisAdi), strServisAdi);
            }
            catch (Exception hata)
            {
                MessageBox.Show(hata.Message);
            }

            if (blnServisKaldirmaTamam)
            {
                MessageBox.Show("Servis Kaldırma İşlemi Başarıyla Gerçekleştirildi...", "Servis Kaldırma İşlemleri", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {//Detach Aramida

            // The text becomes a DataView row filter, with single quotes doubled. For example,
            // Ali's gives unvan1 LIKE '%Ali''s%'. In this filter syntax, * and % typed by the user
            // also act as wildcards.
            bsDetach.Filter = string.Format("unvan1 LIKE '%{0}%'", txtDetachAra.Text.Replace("'", "''"));
        }
        private void CloudKayitYap(object prmLisansNo, object prmFirmaUnvan, object prmKayitTarihi, object prmSqlKullaniciAdi, object prmSqlPassword,object prmBilgisayarAdi,object prmBilgisayarKullaniciAdi)
        {//Cloud a Kayıt Yapılıyor...
            try
            {
                SqlCommand sqlCommandSrv = new SqlCommand("PROC_SERVIS_KAYDET", CloudCnn);
                if (CloudCnn.State == ConnectionState.Closed)
                {
                    CloudCnn.Open();
                }
                sqlCommandSrv.Parameters.AddWithValue("@LisansNo", prmLisansNo);
                sqlCommandSrv.Parameters.AddWithValue("@FirmaUnvani", prmFirmaUnvan);
                sqlCommandSrv.Parameters.AddWithValue("@KayitTarihi", DateTime.Now);
                sqlCommandSrv.Parameters.AddWithValue("@SqlKullaniciAdi", prmSqlKullaniciAdi);
                sqlCommandSrv.Parameters.AddWithValue("@SqlPassword", prmSqlPassword);
                sqlCommandSrv.Parameters.AddWithValue("@KayitKullanici", "RALVARO-DESTEK");
                sqlCommandSrv.Parameters.AddWithValue("@BilgisayarAdi", prmBilgisayarAdi);
                sqlCommandSrv.Parameters.AddWithValue("@BilgisayarKullaniciAdi", prmBilgisayarKullaniciAdi);
                sqlCommandSrv.CommandType = CommandType.StoredProcedure;
                // The scalar result is discarded; only the procedure's side effect matters here.
                sqlCommandSrv.ExecuteScalar();
            }
            catch (Exception hata)
            {
                MessageBox.Show("Uzak Sunucu Kayıt Hatası :  " + hata.Message);
            }
        }

        private void txtdropara_TextChanged(object sender, EventArgs e)
        {//DropTablodaki ArAMA
            // Same filter pattern as the detach search, applied to the drop tab's binding source.
            bsDrop.Filter = string.Format("unvan1 LIKE '%{0}%'", txtdropara.Text.Replace("'", "''"));
        }

        private void txtBackUpAra_TextChanged(object sender, EventArgs e)
        {//Backup Tablosundaki Arama
            // Same filter pattern, applied to the backup tab's binding source.
            bsBackUp.Filter = string.Format("unvan1 LIKE '%{0}%'", txtBackUpAra.Text.Replace("'", "''"));
        }

        /// <summary>
        /// Checking shows the year picker and loads that year's companies; unchecking hides it and
        /// loads the overload with no year. bsDetach is shared with the bulk-command grid and two
        /// search boxes, so reloading it here also changes what those show.
        /// </summary>
        private void cbYil_CheckedChanged(object sender, EventArgs e)
        {////Detach Yıllara Göre Listele
            if (blnSqlBaglanti)
            {
                if (RalvaroGenelTanimVarmi(SqlServer))
                {
                    if (cbYil.Checked)
                    {
                        nudDetachYil.Visible = true;
                        DataTable dtbl = OnlineVtSorgulaFirmaUnvanli(nudDetachYil.Value.ToString());
                        bsDetach.DataSource = dtbl;
                        dgDetach.DataSource = bsDetach;
                    }
                    else
                    {
                        nudDetachYil.Visible = false;
                        DataTable dtbl = OnlineVtSorgulaFirmaUnvanli();
                        bsDetach.DataSource = dtbl;
                        dgDetach.DataSource = bsDetach;

                    }
                }
                else
                {
                    MessageBox.Show("ORKAGENELTANIM Veritabanı Sistemde Yokken Yıllara Göre Sorgulama Yapamazssınız.. !", "Yedekleme Planı Oluşrurma", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Unlike the checkbox handler, this does not test the connection or the general definition
        /// database. It reloads only while the year box is checked.
        /// </summary>
        private void nudDetachYil_ValueChanged(object sender, EventArgs e)
        {
            if (cbYil.Checked)
            {
                DataTable dtbl = OnlineVtSorgulaFirmaUnvanli(nudDetachYil.Value.ToString());
                bsDetach.DataSource = dtbl;
                dgDetach.DataSource = bsDetach;
            }
        }

        /// <summary>
        /// Same pattern as the detach year option, using bsDrop and dgDrop.
        /// </summary>
        private void cbDropYil_CheckedChanged(object sender, EventArgs e)
        {
            if (blnSqlBaglanti)
            {
                if (RalvaroGenelTanimVarmi(SqlServer))
                {
                    if (cbDropYil.Checked)
                    {
                        nudDropYil.Visible = true;
                        DataTable dtbl = OnlineVtSorgulaFirmaUnvanli(nudDropYil.Value.ToString());
                        bsDrop.DataSource = dtbl;
                        dgDrop.DataSource = bsDrop;

                    }
                    else
                    {
                        nudDropYil.Visible = false;
                        DataTable dtbl = OnlineVtSorgulaFirmaUnvanli();
                        bsDrop.DataSource = dtbl;
                        dgDrop.DataSource = bsDrop;

                    }
                }
                else
                {
                    MessageBox.Show("ORKAGENELTANIM Veritabanı Sistemde Yokken Yıllara Göre Sorgulama Yapamazssınız.. !", "Yedekleme Planı Oluşrurma", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Reloads the drop list for the new year only while cbDropYil is checked.
        /// </summary>
        private void nudDropYil_ValueChanged(object sender, EventArgs e)
        {
            if (cbDropYil.Checked)
            {
                DataTable dtbl = OnlineVtSorgulaFirmaUnvanli(nudDropYil.Value.ToString());
                bsDrop.DataSource = dtbl;
                dgDrop.DataSource = bsDrop;
            }
        }

        /// <summary>
        /// Same pattern as the detach year option, using bsBackUp and dgBackUp, the grid whose
        /// marks EpostaGonder_Click reads.
        /// </summary>
        private void cbYedekYil_CheckedChanged(object sender, EventArgs e)
        {
            if (blnSqlBaglanti)
            {
                if (RalvaroGenelTanimVarmi(SqlServer))
                {
                    if (cbYedekYil.Checked)
                    {
                        nudYedekYil.Visible = true;
                        DataTable dtbl = OnlineVtSorgulaFirmaUnvanli(nudYedekYil.Value.ToString());
                        bsBackUp.DataSource = dtbl;
                        dgBackUp.DataSource = bsBackUp;

                    }
                    else
                    {
                        nudYedekYil.Visible = false;
                        DataTable dtbl = OnlineVtSorgulaFirmaUnvanli();
                        bsBackUp.DataSource = dtbl;
                        dgBackUp.DataSource = bsBackUp;

                    }
                }
                else
                {
                    MessageBox.Show("ORKAGENELTANIM Veritabanı Sistemde Yokken Yıllara Göre Sorgulama Yapamazssınız.. !", "Yedekleme Planı Oluşrurma", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
        }

        /// <summary>
        /// Reloads the backup list for the new year only while cbYedekYil is checked.
        /// </summary>
        private void nudYedekYil_ValueChanged(object sender, EventArgs e)
        {
            if (cbYedekYil.Checked)
            {
                DataTable dtbl = OnlineVtSorgulaFirmaUnvanli(nudYedekYil.Value.ToString());
                bsBackUp.DataSource = dtbl;
                dgBackUp.DataSource = bsBackUp;
            }
        }

        private void pbSunucuListele_Click(object sender, EventArgs e)
        {
            DialogResult diyalog = MessageBox.Show("Sisteminizdeki SQL Sunucular Araştırılsın mı ?", "SQL SUNUCULARI LİSTELE ?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (diyalog == DialogResult.Yes)
            {
                pbSqlBrowser.Visible = true;
                pbSqlBrowser.Style = ProgressBarStyle.Marquee;
                // The marquee bar shows activity of unknown length while backgroundWorker1 runs
                // the SQL_BROWSE entry of aryIslemler. RunWorkerAsync throws if the worker is
                // still busy from an earlier search.
                backgroundWorker1.RunWorkerAsync(aryIslemler[(int)enmIslemler.SQL_BROWSE]);
            }
        }

        private void cbServerList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Copies the chosen server name into the server text box.
            txtRalvaroSqlSunucuAdi.Text = cbServerList.SelectedItem.ToString();
        }

        private void SagKlik_Opening(object sender, CancelEventArgs e)
        {
            // The e-mail item is visible only while AktifTabPage is 3.
            if (this.AktifTabPage == 3)
            { EpostaGonder.Visible = true; }
            else
            {
                EpostaGonder.Visible = false;
            }
        }

        /// <summary>
        /// Counts marked rows in dgBackUp with IsTrue, and only exactly one marked row goes on to
        /// the backup, zip and e-mail steps. Zero or several marks only show a warning.
        /// </summary>
        private void EpostaGonder_Click(object sender, EventArgs e)
        {
            int secim = 0;
            for (int i = 0; i < dgBackUp.Rows.Count; i++)
            {
                if (IsTrue(dgBackUp.Rows[i].Cells["bkisaret"].Value))
                {
                    secim++;
                }
            }

            if (secim == 0)
            {
                MessageBox.Show("İşaretlenmiş Veritabanı Bulunamadı", "Eposta Gönderme İşlemleri", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (secim > 1)
            {
                MessageBox.Show("Aynı Anda 1'den Fazla Firma Yedeğini Eposta Gönderemezsiniz..", "Eposta Gönderme İşlemleri", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (secim == 1)
            {
                string strDosyaYol = null;
                try
                {
                    for (int i = 0; i < dgBackUp.Rows.Count; i++)
                    {
                        if (IsTrue(dgBackUp.Rows[i].Cells["bkisaret"].Value))
                        {
                            // The zip step looks for <folder>\<bkname>.BAK. With "D:\Yedek" and
                            // "RALVARO_0001_2014", it zips "D:\Yedek\RALVARO_0001_2014.BAK" into
                            // "...\RALVARO_0001_2014.zip".
                            DbBackUp(dgBackUp.Rows[i].Cells["bkname"].Value.ToString(), txtBackUpFolder.Text, i,true);
                            // strDosyaYol has no extension; ".BAK" is added to find the backup and
                            // ".zip" to name the archive.
                            strDosyaYol = txtBackUpFolder.Text + @"\" + dgBackUp.Rows[i].Cells["bkname"].Value.ToString();
                            strEpostaShortFileName = dgBackUp.Rows[i].Cells["bkname"].Value.ToString() + ".zip";
                        }
                    }


                    // The zip is made only if the backup file exists. If DbBackUp left no file, no
                    // zip is made and the form below does not open.
                    if (File.Exists(strDosyaYol + ".BAK"))
                    {
                        using (ZipFile zf = new ZipFile())
                        {
                            zf.AddFile((strDosyaYol + ".BAK"));
                            zf.Save(strDosyaYol + ".zip");
                        }
                    }

                    // strEpostaShortFileName, strEpostaZipFileName and strEpostaZipFileLenght are
                    // shared fields set before Form_Eposta opens. N0 formats with the current
                    // culture's group separator, so 1234567 bytes shows as "1,234,567" or
                    // "1.234.567".
                    if (File.Exists(strDosyaYol + ".zip"))
                    {
                        strEpostaZipFileName = strDosyaYol + ".zip";
                        FileInfo fi = new FileInfo(strEpostaZipFileName);
                        strEpostaZipFileLenght = fi.Length.ToString("N0");
                        Form_Eposta.MdiParent = this.MdiParent;

                        Form_Eposta.ShowDialog();
                    }

                }
                catch (Exception hata)
                {
                    MessageBox.Show("Eposta Gönderim İşlemleri Esnasında Hata Oluştu :  " + hata.Message, "Eposta Gönderme İşlemleri", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void button1_Click_3(object sender, EventArgs e)
        {
            // Forwards to the context-menu item, so this button runs the same checks as
            // EpostaGonder_Click.
            EpostaGonder.PerformClick();
        }

        private void notifyIcon1_BalloonTipClicked(object sender, EventArgs e)
        {
            // Clicking the balloon tip reruns the server search prompt.
            pbSunucuListele_Click(pbSunucuListele, null);
        }

        private void button1_Click_4(object sender, EventArgs e)
        {
            // Calls vdModulerReStore with fixed argument values rather than anything chosen on the
            // form.
            vdModulerReStore("PUB", "RALVARO_0001_2014", "RALVARO_0002_2014");
        }

        private void button1_Click_5(object sender, EventArgs e)
        {
        }

        private void txtTopluKomutDtAra_TextChanged(object sender, EventArgs e)
        {
            // Filters bsDetach, which the detach grid shares, so this search also narrows the
            // detach tab's list.
            bsDetach.Filter = string.Format("unvan1 LIKE '%{0}%'", txtTopluKomutDtAra.Text.Replace("'", "''"));
        }

        /// <summary>
        /// Year option for the bulk-command tab. It reloads the shared bsDetach and binds it to
        /// gvTopluKomut, which also changes the detach grid's contents.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (blnSqlBaglanti)
            {
                if (RalvaroGenelTanimVarmi(SqlServer))
                {
                    if (CbTopluYil.Checked)
                    {
                        nudTopluYil.Visible = true;
                        DataTable dtbl = OnlineVtSorgulaFirmaUnvanli(nudTopluYil.Value.ToString());
                        bsDetach.DataSource = dtbl;
                        gvTopluKomut.DataSource = bsDetach;
                    }
                    else
                    {
                        nudTopluYil.Visible = false;
                        DataTable dtbl = OnlineVtSorgulaFirmaUnvanli();
                        bsDetach.DataSource = dtbl;
                        gvTopluKomut.DataSource = bsDetach;

                    }
                }
                else
                {
                    MessageBox.Show("ORKAGENELTANIM Veritabanı Sistemde Yokken Yıllara Göre Sorgulama Yapamazssınız.. !", "Yedekleme Planı Oluşrurma", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void nudTopluYil_ValueChanged(object sender, EventArgs e)
        {
            // Reloads the shared list for the new year only while CbTopluYil is checked.
            if (CbTopluYil.Checked)
            {
                DataTable dtbl = OnlineVtSorgulaFirmaUnvanli(nudTopluYil.Value.ToString());
                bsDetach.DataSource = dtbl;
                gvTopluKomut.DataSource = bsDetach;
            }
        }
    }
}

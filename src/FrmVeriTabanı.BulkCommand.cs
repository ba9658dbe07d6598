/*
 * Runs the SQL in komut.sql against every database ticked in the gvTopluKomut grid and records
 * each outcome in that row's message cell. The click handler counts ticked rows first, stops when
 * none are ticked or when blnSqlKomutDosyaVarmi is false, and asks for confirmation. It then
 * connects to each ticked database using the shared server, user and password fields, substitutes
 * a name into the script and executes it. Dispose releases the form's component container.
 */
using System;
using System.Data;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Ionic.Zip;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.Win32;
using System.Data.SqlClient;
using System.ServiceProcess;
using System.Configuration.Install;

namespace GalriRo
{
    public partial class FrmVeriTabanı : System.Windows.Forms.Form
    {
        private void btnCalistir_Click(object sender, EventArgs e)
        {
            // Counts ticked rows so that a run with nothing selected stops before any question
            // about the script file.
            int intIsaretlimi = 0;
            for (int i = 0; i < gvTopluKomut.Rows.Count; i++)
            {
                if (IsTrue(gvTopluKomut.Rows[i].Cells["dtTopluisaret"].Value))
                {
                    intIsaretlimi = intIsaretlimi + 1;
                }
            }
            if (intIsaretlimi > 0)
            {
                // Whether the script exists is taken from this flag, not checked on disk here.
                if (blnSqlKomutDosyaVarmi)
                {
                    DialogResult result = MessageBox.Show("İşaretli Veritabanları Üzerinde komut.sql Dosyasının İçerisinde Yer Alan Sql Verisi Çalıştırılacak.. Onaylıyormusunuz ?", "komut.sql Dosyasınının Çalıştırılmasını Onayla...", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result != DialogResult.Yes)
                    {
                        return;
                    }
                }
                else
                {
                    MessageBox.Show("Program Dizini Altında komut.sql Dosyası Yok. Lütfen Dosyanızı Kopyalayınız...", "Dosya Kontrol", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Second pass over all rows; each row has its own try so one failing database does
                // not stop the rest.
                for (int i = 0; i < gvTopluKomut.Rows.Count; i++)
                {
                    try
                    {
                        if (Convert.ToBoolean(gvTopluKomut.Rows[i].Cells["dtTopluisaret"].Value))
                        {
                            // Only the database name changes per row; server, user and password
                            // are the same for every connection.
                            using (SqlConnection baglanti = new SqlConnection(string.Format("Server = {0}; DataBase =  {1} ; User id = {2} ; Password = {3} ; MultipleActiveResultSets=true", strRalvaroSqlSunucuAdi, gvTopluKomut.Rows[i].Cells["VtAdi"].Value.ToString(), strRalvaroSqlKullaniciAdi, strRalvaroSqlSifre)))
                            {
                                if (baglanti.State == ConnectionState.Closed)
                                {
                                    baglanti.Open();

                                    // For example, VtAdi "Sales2016" becomes "Sales2017"; that
                                    // altered name, not the connected database's name, replaces
                                    // every "@1" in the script.
                                    string strKomutVtAdi = gvTopluKomut.Rows[i].Cells["VtAdi"].Value.ToString().Replace("2016", "2017");

                                    // The script is read again for each database, decoded as
                                    // Windows code page 1254 so Turkish characters survive.
                                    var strKomutDosyaSql = File.ReadAllText(strProgramPath + "\\komut.sql",Encoding.GetEncoding(1254));

                                    // The whole file runs as one command, so it cannot contain GO
                                    // batch separators.
                                    SqlCommand cmd = new SqlCommand(strKomutDosyaSql.Replace("@1",strKomutVtAdi), baglanti);
                                    cmd.ExecuteNonQuery();
                                    baglanti.Close();
                                    // The success text is written only after ExecuteNonQuery
                                    // returns without throwing.
                                    gvTopluKomut.Rows[i].Cells["dtTopluMesaj"].Value = "KOMUT BAŞARIYLA TAMAMLANDI";
                                }

                                if (baglanti.State == ConnectionState.Executing)
                                {
                                    MessageBox.Show("Bir Önceki Veritabanına Ait Olan İşlem Halen Çalışıyor, Lütfen Daha Sonra Tekrar Deneyiniz", "Toplu Komut Çalıştırma İşlemleri", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }
                        }


                    }
                    catch (Exception exMessage)
                    {
                        // Any failure, such as a login or SQL error, shows its message in that
                        // row, and the loop moves on.
                        gvTopluKomut.Rows[i].Cells["dtTopluMesaj"].Value = exMessage.Message;
                        continue;
                    }
                }
            }
            else
            {
                MessageBox.Show("İşaretlenmiş Veri Tabanı Bulunumadı", "Veritabanı Kontrol", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds designer-created resources and is disposed only on an explicit
            // dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

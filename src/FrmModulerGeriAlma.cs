/*
 * Restores a backup file into a separate work database, then passes the module prefix, that work
 * database and the chosen target to the main form, which copies the tables. Before showing the
 * form, the caller must set the public connection, SMO server, data folder, backup path and
 * logical data file name. The load handler fills the target list from the server. The button runs
 * the whole sequence and writes the success line or the error text to the result label.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Smo;

namespace GalriRo
{
    /// <summary>
    /// Modular restore: the dropped backup is restored into a work database in the data folder,
    /// then the tables of the chosen module (table-name prefix) are copied from it into the chosen
    /// database by the main form's vdModulerReStore.
    /// </summary>
    public class FrmModulerGeriAlma : Form
    {
        public SqlConnection RalvaroSqlCnn;
        public Server SqlServer;
        public string txtVeritabaniYolu;
        public string strBackFilePath;
        public string strOzgunDosya;
        private Label lblModul;
        private TextBox txtModul;
        private Label lblHedefVeritabani;
        private ComboBox cbHedefVeritabani;
        private Button btnAktar;
        private Label lblSonuc;
        private IContainer components = null;

        public FrmModulerGeriAlma()
        {
            InitializeComponent();
        }

        private void FrmModulerGeriAlma_Load(object sender, EventArgs e)
        {
            foreach (Database Db in SqlServer.Databases)
            {
                cbHedefVeritabani.Items.Add(Db.Name);
            }
        }

        private void btnAktar_Click(object sender, EventArgs e)
        {
            try
            {
                // The work database name is the prefix plus the logical data file name; a logical
                // name SATIS gives MODULER_SATIS, stored as MODULER_SATIS.mdf and
                // MODULER_SATIS_log.LDF in the data folder.
                string strCalismaVt = "MODULER_" + strOzgunDosya;
                string strOzgunLogDosya = null;
                Restore restore = new Restore();
                restore.Devices.Add(new BackupDeviceItem(strBackFilePath, DeviceType.File));
                // Column 2 of the file list is the file type and column 0 the logical name; the
                // last row typed L supplies the log file to move.
                foreach (DataRow Dr in restore.ReadFileList(SqlServer).Rows)
                {
                    if (Dr[2].ToString() == "L")
                    {
                        strOzgunLogDosya = Dr[0].ToString();
                    }
                }

                // REPLACE lets the restore overwrite an existing work database of the same name,
                // so a repeated transfer reuses it.
                SqlCommand Command = new SqlCommand("RESTORE DATABASE @Vt FROM DISK = @Yedek WITH FILE = 1, MOVE @Dosya TO @Mdf, MOVE @LogDosya TO @Ldf, REPLACE", RalvaroSqlCnn);
                Command.Parameters.AddWithValue("@Vt", strCalismaVt);
                Command.Parameters.AddWithValue("@Yedek", strBackFilePath);
                Command.Parameters.AddWithValue("@Dosya", strOzgunDosya);
                Command.Parameters.AddWithValue("@Mdf", txtVeritabaniYolu + "\\" + strCalismaVt + ".mdf");
                Command.Parameters.AddWithValue("@LogDosya", strOzgunLogDosya);
                Command.Parameters.AddWithValue("@Ldf", txtVeritabaniYolu + "\\" + strCalismaVt + "_log.LDF");
                Command.CommandTimeout = 10000;
                Command.ExecuteNonQuery();

                // The main form is taken to be the application's first open form.
                FrmVeriTabanı FormVt = (FrmVeriTabanı)Application.OpenForms[0];
                FormVt.vdModulerReStore(txtModul.Text, strCalismaVt, cbHedefVeritabani.Text);
                lblSonuc.Text = txtModul.Text + " Modülü " + cbHedefVeritabani.Text + " Veritabanına Başarıyla Aktarıldı...";
            }
            catch (Exception hata)
            {
                lblSonuc.Text = hata.Message;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblModul = new Label();
            this.txtModul = new TextBox();
            this.lblHedefVeritabani = new Label();
            this.cbHedefVeritabani = new ComboBox();
            this.btnAktar = new Button();
            this.lblSonuc = new Label();
            this.SuspendLayout();
            // 
            // lblModul
            // 
            this.lblModul.Location = new Point(12, 15);
            this.lblModul.Name = "lblModul";
            this.lblModul.Size = new Size(140, 20);
            this.lblModul.TabIndex = 0;
            this.lblModul.Text = "Modül (Tablo Ön Eki)";
            // 
            // txtModul
            // 
            this.txtModul.Location = new Point(160, 12);
            this.txtModul.Name = "txtModul";
            this.txtModul.Size = new Size(228, 20);
            this.txtModul.TabIndex = 1;
            // 
            // lblHedefVeritabani
            // 
            this.lblHedefVeritabani.Location = new Point(12, 45);
            this.lblHedefVeritabani.Name = "lblHedefVeritabani";
            this.lblHedefVeritabani.Size = new Size(140, 20);
            this.lblHedefVeritabani.TabIndex = 2;
            this.lblHedefVeritabani.Text = "Hedef Veritabanı";
            // 
            // cbHedefVeritabani
            // 
            this.cbHedefVeritabani.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbHedefVeritabani.Location = new Point(160, 42);
            this.cbHedefVeritabani.Name = "cbHedefVeritabani";
            this.cbHedefVeritabani.Size = new Size(228, 21);
            this.cbHedefVeritabani.TabIndex = 3;
            // 
            // btnAktar
            // 
            this.btnAktar.Location = new Point(160, 75);
            this.btnAktar.Name = "btnAktar";
            this.btnAktar.Size = new Size(228, 30);
            this.btnAktar.TabIndex = 4;
            this.btnAktar.Text = "Modül Tablolarını Geri Yükle";
            this.btnAktar.UseVisualStyleBackColor = true;
            this.btnAktar.Click += new EventHandler(this.btnAktar_Click);
            // 
            // lblSonuc
            // 
            this.lblSonuc.Location = new Point(12, 115);
            this.lblSonuc.Name = "lblSonuc";
            this.lblSonuc.Size = new Size(376, 40);
            this.lblSonuc.TabIndex = 5;
            // 
            // FrmModulerGeriAlma
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ButtonHighlight;
            this.ClientSize = new Size(400, 165);
            this.Controls.Add(this.lblSonuc);
            this.Controls.Add(this.btnAktar);
            this.Controls.Add(this.cbHedefVeritabani);
            this.Controls.Add(this.lblHedefVeritabani);
            this.Controls.Add(this.txtModul);
            this.Controls.Add(this.lblModul);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "FrmModulerGeriAlma";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Modüler Yedek Gerialma";
            this.Load += new EventHandler(this.FrmModulerGeriAlma_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

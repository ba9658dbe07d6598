/*
 * Borderless window centred on screen that shows an image, a fixed wait message, a label for a
 * file name and a continuous progress bar.
 */
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System.ComponentModel;
using System.Drawing;
using System.Management;
using System.Windows.Forms;
using System.Security.Cryptography;
using GalriRo.Properties;



namespace GalriRo
{
    public class FrmStatus : Form
    {
        /// <summary>
        /// Public, so the code that owns this window can set the bar value and the current file
        /// name.
        /// </summary>
        public ProgressBar pbStat;
        private Label lblStat;
        public Label lblDosyaAdi;
        private PictureBox pictureBox1;
        private IContainer components = null;

        public FrmStatus()
        {
            InitializeComponent();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmStatus));
            this.pbStat = new ProgressBar();
            this.lblStat = new Label();
            this.lblDosyaAdi = new Label();
            this.pictureBox1 = new PictureBox();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pbStat
            // 
            this.pbStat.Location = new Point(76, 192);
            this.pbStat.Name = "pbStat";
            this.pbStat.Size = new Size(288, 17);
            this.pbStat.Style = ProgressBarStyle.Continuous;
            this.pbStat.TabIndex = 0;
            this.pbStat.UseWaitCursor = true;
            // 
            // lblStat
            // 
            this.lblStat.AutoSize = true;
            this.lblStat.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(162)));
            this.lblStat.Location = new Point(112, 144);
            this.lblStat.Name = "lblStat";
            this.lblStat.Size = new Size(210, 15);
            this.lblStat.TabIndex = 1;
            this.lblStat.Text = "Dosyalar İndirilirken Lütfen Bekleyiniz";
            // 
            // lblDosyaAdi
            // 
            this.lblDosyaAdi.AutoSize = true;
            this.lblDosyaAdi.Font = new Font("Microsoft Sans Serif", 7F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(162)));
            this.lblDosyaAdi.Location = new Point(78, 168);
            this.lblDosyaAdi.Name = "lblDosyaAdi";
            this.lblDosyaAdi.Size = new Size(0, 13);
            this.lblDosyaAdi.TabIndex = 2;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.Dosya_Indir;
            this.pictureBox1.Location = new Point(161, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(124, 119);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // FrmStatus
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ButtonHighlight;
            this.ClientSize = new Size(457, 222);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblDosyaAdi);
            this.Controls.Add(this.lblStat);
            this.Controls.Add(this.pbStat);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmStatus";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Servis Dosyaları İndirilirken Lütfen Bekleyin...";
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

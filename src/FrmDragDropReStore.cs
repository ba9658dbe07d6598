/*
 * A small modal choice dialog: each button stores the user's answer in the public flag and closes
 * the form, so the caller reads blnSecenek after the dialog returns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GalriRo
{
    /// <summary>
    /// Asks how a dropped backup is restored: blnSecenek is true for the original names, false for
    /// the modular restore.
    /// </summary>
    public class FrmDragDropReStore : Form
    {
        /// <summary>
        /// Stays false when the window is closed without pressing either button, which selects the
        /// modular path.
        /// </summary>
        public bool blnSecenek = false;
        private Label lblSoru;
        private Button btnOzgunAdlar;
        private Button btnModuler;
        private IContainer components = null;

        public FrmDragDropReStore()
        {
            InitializeComponent();
        }

        private void btnOzgunAdlar_Click(object sender, EventArgs e)
        {
            blnSecenek = true;
            this.Close();
        }

        private void btnModuler_Click(object sender, EventArgs e)
        {
            blnSecenek = false;
            this.Close();
        }

        /// <summary>
        /// Releases the designer container only on explicit disposal.
        /// </summary>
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
            this.lblSoru = new Label();
            this.btnOzgunAdlar = new Button();
            this.btnModuler = new Button();
            this.SuspendLayout();
            // 
            // lblSoru
            // 
            this.lblSoru.Location = new Point(12, 12);
            this.lblSoru.Name = "lblSoru";
            this.lblSoru.Size = new Size(376, 40);
            this.lblSoru.TabIndex = 0;
            this.lblSoru.Text = "Yedek Dosya Özgün Veritabanı Adıyla mı Geri Yüklensin, Yoksa Seçilecek Modülün Tabloları mı Aktarılsın ?";
            // 
            // btnOzgunAdlar
            // 
            this.btnOzgunAdlar.Location = new Point(12, 60);
            this.btnOzgunAdlar.Name = "btnOzgunAdlar";
            this.btnOzgunAdlar.Size = new Size(180, 30);
            this.btnOzgunAdlar.TabIndex = 1;
            this.btnOzgunAdlar.Text = "Özgün Adlarla Geri Yükle";
            this.btnOzgunAdlar.UseVisualStyleBackColor = true;
            this.btnOzgunAdlar.Click += new EventHandler(this.btnOzgunAdlar_Click);
            // 
            // btnModuler
            // 
            this.btnModuler.Location = new Point(208, 60);
            this.btnModuler.Name = "btnModuler";
            this.btnModuler.Size = new Size(180, 30);
            this.btnModuler.TabIndex = 2;
            this.btnModuler.Text = "Modüler Geri Yükle";
            this.btnModuler.UseVisualStyleBackColor = true;
            this.btnModuler.Click += new EventHandler(this.btnModuler_Click);
            // 
            // FrmDragDropReStore
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ButtonHighlight;
            this.ClientSize = new Size(400, 102);
            this.Controls.Add(this.btnModuler);
            this.Controls.Add(this.btnOzgunAdlar);
            this.Controls.Add(this.lblSoru);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "FrmDragDropReStore";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Yedek Gerialma Seçenekleri";
            this.ResumeLayout(false);
        }
    }
}

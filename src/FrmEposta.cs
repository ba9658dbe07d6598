/*
 * Collects a recipient address, sender name, subject and message, then mails the zip file prepared
 * by the main form as an attachment. The Load handler reads the attachment path and display text
 * from the first open form and sets the SMTP settings. The send button checks the two address
 * fields, asks for confirmation and starts the background worker. The worker builds and sends the
 * message on its own thread, then shows the result through Invoke and hides the marquee bar in
 * both the success and the failure case.
 */
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Mail;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography;
using GalriRo.Properties;



namespace GalriRo
{
    public class FrmEposta : Form
    {
        private string epostaHost;
        private string epostaUserName;
        private string epostaPassword;
        private bool epostaEnableSsl;
        private bool epostaUseDefaultCredentials;
        /// <summary>
        /// Becomes true only after Send returns without throwing; the worker resets it to false at
        /// the start of each run.
        /// </summary>
        private bool SendOk;
        private Label lblAliciEposta;
        private Label lblKonu;
        private Label lblAttachDosya;
        private Label lblMetin;
        private TextBox txtEposta;
        private TextBox txtKonu;
        private TextBox txtIleti;
        private Button btnGonder;
        private TextBox txtGonderen;
        private Label label2;
        private ProgressBar pbMail;
        public Label lblAttachFile;
        private PictureBox pictureBox1;
        private Label lblEpostaUyari;
        private Label lblGonderenUyari;
        /// <summary>
        /// Full path of the file to attach, copied from the main form on Load and passed to
        /// Attachment by the worker.
        /// </summary>
        private string strMailAttachFile = null;
        /// <summary>
        /// Reset to true on each click and cleared by either failed field check, so both must pass
        /// before sending.
        /// </summary>
        public bool adreskontrol = true;
        private IContainer components = null;

        public FrmEposta()
        {
            InitializeComponent();
        }
               
        private void FrmEposta_Load(object sender, EventArgs e)
        {
            // The cast requires the first form in Application.OpenForms to be FrmVeriTabanı; a
            // form of any other type there throws InvalidCastException.
            FrmVeriTabanı FormVt = (FrmVeriTabanı)Application.OpenForms[0];  // ana form objesi

            // For a short name of report.zip and a length value of 120, the label reads
            // "report.zip ( 120KB )".
            lblAttachFile.Text = FormVt.strEpostaShortFileName + " ( " + FormVt.strEpostaZipFileLenght  + "KB )";
            strMailAttachFile = FormVt.strEpostaZipFileName;

            SendOk = false;

            // epsota ayarlarını yükle
            epostaPort = 587;
            epostaHost = Properties.Settings.Default.EpostaHost;
            epostaEnableSsl = true;
            epostaUseDefaultCredentials = false;
           
            epostaUserName = "websend@company.example";
            // The password is obtained by passing a stored string and Resources.sss to
            // Kripto.Decrypt.
            epostaPassword = Kripto.Decrypt("<ENCRYPTED_SMTP_PASSWORD>", Resources.sss);
            
        }

        private void btnGonder_Click(object sender, EventArgs e)
        {
            adreskontrol = true;
            // Only the presence of '@' is checked; both checks always run, so both warnings can
            // show at once.
            if (txtEposta.Text.IndexOf("@") == -1)
            {
                adreskontrol = false;
                lblEpostaUyari.Text = "!!!";
            }
            else
            { lblEpostaUyari.Text=""; }

            // Appending "" turns a null Text into an empty string, so only a blank sender name
            // fails this check.
            if (txtGonderen.Text + "" == "")
            {
                lblGonderenUyari.Text = "!!!";
                adreskontrol = false;
            }
            else
            { lblGonderenUyari.Text=""; }

            if (adreskontrol)
            {
                // RunWorkerAsync throws InvalidOperationException while a run is in progress, so a
                // click during sending is ignored.
                if (backgroundWorker1.IsBusy)
                {
                    return;
                }

                DialogResult cevap = MessageBox.Show(txtEposta.Text + " Adresine Eposta Gönderimi Yapılacaktır, Devam Edilsin mi ?", "Eposta Gönderimini Onayla", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (cevap == DialogResult.Yes)
                {
                    backgroundWorker1.RunWorkerAsync();
                    pbMail.Visible = true;

                }
            }
        }

        private int epostaPort;

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            SendOk = false;
            try
            {
                using (SmtpClient mySmtpClient = new SmtpClient())
                {
                    mySmtpClient.Port = epostaPort;

                    mySmtpClient.Host = epostaHost;
                    //Secure Socket Layer Olsun mu True -False
                    mySmtpClient.EnableSsl = epostaEnableSsl;

                    //Windows Network Credentials
                    // Windows Oturum Açıldığında depolanan şifre kullanılsın mı ? 
                    mySmtpClient.UseDefaultCredentials = epostaUseDefaultCredentials;

                    // 300000 ms gives Send five minutes, which a large attachment may need before
                    // it times out.
                    mySmtpClient.Timeout = 300000;


                    mySmtpClient.Credentials = new System.Net.NetworkCredential(epostaUserName, epostaPassword);

                    using (MailMessage mymsg = new MailMessage())
                    {
                        // The sender address is always the login account; only the display name
                        // comes from the form.
                        mymsg.From = new MailAddress(epostaUserName, txtGonderen.Text + "");

                        mymsg.To.Add(txtEposta.Text);

                        // The file is read from disk here, so a missing or locked file throws and
                        // ends in the catch below.
                        mymsg.Attachments.Add(new Attachment(strMailAttachFile));

                        mymsg.Subject = txtKonu.Text;

                        mymsg.IsBodyHtml = false;

                        mymsg.Body = txtIleti.Text;

                        mySmtpClient.Send(mymsg);
                    }
                }

                SendOk = true;
                
            }
            catch (Exception ex)
            {
                // DoWork runs off the UI thread, so the message box and the progress bar change
                // are marshalled through Invoke.
                Invoke((MethodInvoker)delegate
                {
                    MessageBox.Show("Eposta Gönderimi Hatalı : " + ex.Message);
                    pbMail.Visible = false;
                });
            }

            if (SendOk)
            {
                Invoke((MethodInvoker)delegate
                {
                    MessageBox.Show("Eposta Gönderim İşlemi Başarılı... ", "Eposta Gönderme İşlemleri", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    pbMail.Visible = false;
                });
            }
        }

        BackgroundWorker backgroundWorker1;

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        /// <summary>
        /// Enter moves focus from recipient to sender name, from sender to subject, and from
        /// subject to the message body.
        /// </summary>
        private void txtEposta_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                txtGonderen.Select();
            }
        }

        private void txtGonderen_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                txtKonu.Select();
            }
        }

        private void txtKonu_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                txtIleti.Select();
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

        /// <summary>
        /// The marquee bar starts hidden and the warning labels start empty, so nothing shows until
        /// a send or a failed check.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmEposta));
            this.txtEposta = new TextBox();
            this.txtKonu = new TextBox();
            this.txtIleti = new TextBox();
            this.txtGonderen = new TextBox();
            this.pbMail = new ProgressBar();
            this.lblAttachFile = new Label();
            this.backgroundWorker1 = new BackgroundWorker();
            this.lblEpostaUyari = new Label();
            this.lblGonderenUyari = new Label();
            this.pictureBox1 = new PictureBox();
            this.label2 = new Label();
            this.btnGonder = new Button();
            this.lblMetin = new Label();
            this.lblAttachDosya = new Label();
            this.lblKonu = new Label();
            this.lblAliciEposta = new Label();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // txtEposta
            // 
            this.txtEposta.Location = new Point(193, 43);
            this.txtEposta.Name = "txtEposta";
            this.txtEposta.Size = new Size(205, 20);
            this.txtEposta.TabIndex = 4;
            this.txtEposta.KeyPress += new KeyPressEventHandler(this.txtEposta_KeyPress);
            // 
            // txtKonu
            // 
            this.txtKonu.Location = new Point(193, 103);
            this.txtKonu.Name = "txtKonu";
            this.txtKonu.Size = new Size(205, 20);
            this.txtKonu.TabIndex = 5;
            this.txtKonu.KeyPress += new KeyPressEventHandler(this.txtKonu_KeyPress);
            // 
            // txtIleti
            // 
            this.txtIleti.Location = new Point(103, 166);
            this.txtIleti.Multiline = true;
            this.txtIleti.Name = "txtIleti";
            this.txtIleti.Size = new Size(295, 149);
            this.txtIleti.TabIndex = 7;
            // 
            // txtGonderen
            // 
            this.txtGonderen.Location = new Point(193, 74);
            this.txtGonderen.Name = "txtGonderen";
            this.txtGonderen.Size = new Size(205, 20);
            this.txtGonderen.TabIndex = 11;
            this.txtGonderen.KeyPress += new KeyPressEventHandler(this.txtGonderen_KeyPress);
            // 
            // pbMail
            // 
            this.pbMail.Location = new Point(108, 330);
            this.pbMail.Name = "pbMail";
            this.pbMail.Size = new Size(241, 23);
            this.pbMail.Style = ProgressBarStyle.Marquee;
            this.pbMail.TabIndex = 12;
            this.pbMail.UseWaitCursor = true;
            this.pbMail.Visible = false;
            // 
            // lblAttachFile
            // 
            this.lblAttachFile.AutoSize = true;
            this.lblAttachFile.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(162)));
            this.lblAttachFile.ImageAlign = ContentAlignment.MiddleLeft;
            this.lblAttachFile.Location = new Point(214, 136);
            this.lblAttachFile.Name = "lblAttachFile";
            this.lblAttachFile.Size = new Size(0, 13);
            this.lblAttachFile.TabIndex = 6;
            this.lblAttachFile.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            // 
            // lblEpostaUyari
            // 
            this.lblEpostaUyari.AutoSize = true;
            this.lblEpostaUyari.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(162)));
            this.lblEpostaUyari.ForeColor = Color.Maroon;
            this.lblEpostaUyari.Location = new Point(405, 46);
            this.lblEpostaUyari.Name = "lblEpostaUyari";
            this.lblEpostaUyari.Size = new Size(0, 13);
            this.lblEpostaUyari.TabIndex = 14;
            // 
            // lblGonderenUyari
            // 
            this.lblGonderenUyari.AutoSize = true;
            this.lblGonderenUyari.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(162)));
            this.lblGonderenUyari.ForeColor = Color.Maroon;
            this.lblGonderenUyari.Location = new Point(405, 77);
            this.lblGonderenUyari.Name = "lblGonderenUyari";
            this.lblGonderenUyari.Size = new Size(0, 13);
            this.lblGonderenUyari.TabIndex = 15;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.zip;
            this.pictureBox1.Location = new Point(191, 130);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(23, 24);
            this.pictureBox1.TabIndex = 13;
            this.pictureBox1.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Image = Resources._1377280757_home;
            this.label2.ImageAlign = ContentAlignment.MiddleLeft;
            this.label2.Location = new Point(27, 77);
            this.label2.Name = "label2";
            this.label2.Size = new Size(161, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "       Gönderen Firma - Ad- Soyad";
            // 
            // btnGonder
            // 
            this.btnGonder.Image = Resources._1377281141_contact;
            this.btnGonder.Location = new Point(203, 362);
            this.btnGonder.Name = "btnGonder";
            this.btnGonder.Size = new Size(75, 23);
            this.btnGonder.TabIndex = 8;
            this.btnGonder.Text = "Gönder";
            this.btnGonder.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnGonder.UseVisualStyleBackColor = true;
            this.btnGonder.Click += new EventHandler(this.btnGonder_Click);
            // 
            // lblMetin
            // 
            this.lblMetin.AutoSize = true;
            this.lblMetin.Image = Resources._1377280877_type_list;
            this.lblMetin.ImageAlign = ContentAlignment.MiddleLeft;
            this.lblMetin.Location = new Point(27, 166);
            this.lblMetin.Name = "lblMetin";
            this.lblMetin.Size = new Size(44, 13);
            this.lblMetin.TabIndex = 3;
            this.lblMetin.Text = "       İleti";
            // 
            // lblAttachDosya
            // 
            this.lblAttachDosya.AutoSize = true;
            this.lblAttachDosya.Image = Resources._1377280921_clip;
            this.lblAttachDosya.ImageAlign = ContentAlignment.MiddleLeft;
            this.lblAttachDosya.Location = new Point(27, 136);
            this.lblAttachDosya.Name = "lblAttachDosya";
            this.lblAttachDosya.Size = new Size(121, 13);
            this.lblAttachDosya.TabIndex = 2;
            this.lblAttachDosya.Text = "      Gönderilecek Dosya";
            // 
            // lblKonu
            // 
            this.lblKonu.AutoSize = true;
            this.lblKonu.Image = Resources._1377280798_stock_insert_fields_subject;
            this.lblKonu.ImageAlign = ContentAlignment.MiddleLeft;
            this.lblKonu.Location = new Point(27, 106);
            this.lblKonu.Name = "lblKonu";
            this.lblKonu.Size = new Size(53, 13);
            this.lblKonu.TabIndex = 1;
            this.lblKonu.Text = "       Konu";
            // 
            // lblAliciEposta
            // 
            this.lblAliciEposta.AutoSize = true;
            this.lblAliciEposta.Image = Resources._1377280595_address;
            this.lblAliciEposta.ImageAlign = ContentAlignment.MiddleLeft;
            this.lblAliciEposta.Location = new Point(27, 46);
            this.lblAliciEposta.Name = "lblAliciEposta";
            this.lblAliciEposta.Size = new Size(121, 13);
            this.lblAliciEposta.TabIndex = 0;
            this.lblAliciEposta.Text = "       Gönderilecek Adres";
            // 
            // FrmEposta
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ButtonHighlight;
            this.ClientSize = new Size(464, 394);
            this.Controls.Add(this.lblGonderenUyari);
            this.Controls.Add(this.lblEpostaUyari);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.pbMail);
            this.Controls.Add(this.txtGonderen);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnGonder);
            this.Controls.Add(this.txtIleti);
            this.Controls.Add(this.lblAttachFile);
            this.Controls.Add(this.txtKonu);
            this.Controls.Add(this.txtEposta);
            this.Controls.Add(this.lblMetin);
            this.Controls.Add(this.lblAttachDosya);
            this.Controls.Add(this.lblKonu);
            this.Controls.Add(this.lblAliciEposta);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmEposta";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Eposta Gönderim Seçenekleri";
            this.Load += new EventHandler(this.FrmEposta_Load);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

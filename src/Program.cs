/*
 * Starts the Windows Forms app. It first hooks message-box handlers for unhandled exceptions, then
 * writes an embedded SNI.DLL into an x86 folder beside the executable if that file is missing.
 * Next it scans the installed Windows services and opens FrmVeriTabanı only when a service name
 * contains "MSSQL"; otherwise it shows an error dialog. An exception thrown during these startup
 * steps is shown in a message box.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.ServiceProcess;
namespace GalriRo
{
    static class Program
    {
        /// <summary>
        /// Set to true by Main when a matching service is found, and stays false otherwise.
        /// </summary>
        public static Boolean ServisVarmi = false; 
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Hooked before any other work, so exceptions raised after this point reach the
            // handlers below.
            Application.ThreadException += Application_ThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            try
            {
				string strProgramPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
			    if (!System.IO.Directory.Exists(strProgramPath + @"\x86"))
				     System.IO.Directory.CreateDirectory(strProgramPath + @"\x86");
			    // An existing file is never overwritten, so the resource is written only when the
			    // file is absent.
			    if (!System.IO.File.Exists(strProgramPath + @"\x86\SNI.DLL"))
				     System.IO.File.WriteAllBytes(strProgramPath + @"\x86\SNI.DLL", GalriRo.Properties.Resources.SNI);
               
                ServiceController[] services = ServiceController.GetServices();

              foreach (var item in services)
                    {
                       
                    // ToUpper makes the match case-insensitive and it matches anywhere in the
                    // name, so "MSSQLSERVER" and "mssql$dev" both count.
                    if (!(item.ServiceName.ToUpper().IndexOf("MSSQL") == -1))
                    {
                        ServisVarmi = true;
                        break;
                    }
                }
              
                if (ServisVarmi)
                {
                    Application.EnableVisualStyles();
				    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new FrmVeriTabanı());
                }
                else
                {
                    MessageBox.Show("Bu Programın Çalışabilmesi İçin SQL SERVER Hizmetinin Bu Bilgisayarda  Yüklü Olması Gerekmektedir...", "RALVARO VERİTABANI YÖNETİCİSİ", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Program Başlangıçı Esnasında Sorunla Karşışıldı :" + ex.Message);
            }
        }
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            MessageBox.Show(((Exception)e.ExceptionObject).Message, "Unhandled UI Exception");
        }
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.Message, "Unhandled Thread Exception");
        }
    }
}

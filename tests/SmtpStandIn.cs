/*
 * Starts the smtp.py script beside the test assembly with python3, giving it a fresh Maildir under
 * the temp folder, and keeps its process for one test. The constructor returns only after the
 * script writes its first output line. Messages lists what has arrived so far, and Dispose stops
 * the process and deletes the Maildir.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace GalriRo.Tests
{
    /// <summary>The SMTP stand-in (stubs/Smtp) on port 587 with its own Maildir, for one test.</summary>
    public sealed class SmtpStandIn : IDisposable
    {
        public readonly string Maildir = Path.Combine(Path.GetTempPath(), "galriro-mail-" + Guid.NewGuid().ToString("N"));
        private readonly Process process;

        public SmtpStandIn()
        {
            string script = Path.Combine(Path.GetDirectoryName(typeof(SmtpStandIn).Assembly.Location), "smtp.py");
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3", string.Format("\"{0}\" --maildir \"{1}\"", script, Maildir))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Blocks until the script writes its first line, so no test talks to it before then.
            process.StandardOutput.ReadLine();
        }

        /// <summary>The messages received, as the Maildir keeps them.</summary>
        public string[] Messages()
        {
            // Only the Maildir's "new" subfolder is read; Directory.GetFiles throws if that folder
            // does not exist yet.
            return Directory.GetFiles(Path.Combine(Maildir, "new"));
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            // The Maildir is deleted only after WaitForExit, so the script can no longer write
            // into it.
            Directory.Delete(Maildir, true);
        }
    }
}

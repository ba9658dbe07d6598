// Stand-in for the framework's System.Configuration.Install: Mono's AssemblyInstaller.Install and
// Uninstall do nothing. This one loads the assembly and runs its [RunInstaller(true)] installers,
// as installutil does, with the assembly's path in Context.Parameters["assemblypath"].
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.Configuration.Install
{
    public class InstallContext
    {
        public InstallContext(string logFilePath, string[] commandLine)
        {
            Parameters = new StringDictionary();
            foreach (string argument in commandLine ?? new string[0])
            {
                string[] pair = argument.TrimStart('/', '-').Split(new[] { '=' }, 2);
                if (pair.Length == 2)
                    Parameters[pair[0]] = pair[1];
            }
        }

        public StringDictionary Parameters { get; }
    }

    public class InstallerCollection : Collection<Installer>
    {
    }

    public class Installer : Component
    {
        public InstallContext Context { get; set; }
        public InstallerCollection Installers { get; } = new InstallerCollection();

        /// <summary>
        /// Raises no BeforeInstall or AfterInstall events, unlike the framework's
        /// Installer.Install.
        /// </summary>
        public virtual void Install(IDictionary stateSaver)
        {
            foreach (Installer installer in Installers)
            {
                installer.Context = Context;
                installer.Install(stateSaver);
            }
        }

        public virtual void Commit(IDictionary savedState)
        {
            foreach (Installer installer in Installers)
            {
                installer.Context = Context;
                installer.Commit(savedState);
            }
        }

        public virtual void Uninstall(IDictionary savedState)
        {
            foreach (Installer installer in Installers.Reverse())
            {
                installer.Context = Context;
                installer.Uninstall(savedState);
            }
        }
    }

    public class AssemblyInstaller : Installer
    {
        private readonly string path;
        private readonly string[] commandLine;
        private bool loaded;

        public AssemblyInstaller(string fileName, string[] commandLine)
        {
            // A Windows path (\) is a Unix one (/) here.
            path = Path.DirectorySeparatorChar == '/' ? fileName.Replace('\\', '/') : fileName;
            this.commandLine = commandLine;
        }

        /// <summary>
        /// Read by nothing in this stub.
        /// </summary>
        public bool UseNewContext { get; set; }

        public override void Install(IDictionary savedState)
        {
            Load();
            // The caller's state dictionary is ignored and each call gets a new Hashtable, so
            // nothing saved by Install reaches Commit or Uninstall; the framework passes the
            // caller's dictionary on to its installers.
            base.Install(new Hashtable());
        }

        public override void Commit(IDictionary savedState)
        {
            Load();
            base.Commit(new Hashtable());
        }

        public override void Uninstall(IDictionary savedState)
        {
            Load();
            base.Uninstall(new Hashtable());
        }

        private void Load()
        {
            if (loaded)
                return;
            Context = new InstallContext(null, commandLine);
            Context.Parameters["assemblypath"] = path;
            foreach (Type type in Assembly.LoadFrom(path).GetTypes())
            {
                RunInstallerAttribute runInstaller = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (typeof(Installer).IsAssignableFrom(type) && runInstaller != null && runInstaller.RunInstaller)
                    Installers.Add((Installer)Activator.CreateInstance(type));
            }
            loaded = true;
        }
    }
}

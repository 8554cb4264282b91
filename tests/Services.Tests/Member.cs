using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using WebApplication.Tests;

namespace Services.Tests
{
    /// <summary>
    /// One server of a <see cref="Cluster"/>: a framework installation (the file-based framework, in
    /// the registry of its Mono programs and in the registry stand-in of its pwsh), the console's
    /// folder that the cluster service takes its PowerShell modules from (the cluster service's own
    /// folder), and the cluster management feature that keeps the cluster's members, as set up.
    /// </summary>
    internal sealed class Member
    {
        public const string ClusterServiceExe = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe";

        public const string ClusterManagementClass = "4A9F261E-DB72-4980-A8CA-09E81927A766";

        public const string BasicClass = "6f4ad3a1-2f44-4ea8-9d5c-0c7d3f0a9b11";

        private readonly Cluster cluster;

        public Member(Cluster cluster, string folder, string hostName)
        {
            this.cluster = cluster;
            Folder = folder;
            HostName = hostName;
            Install();
        }

        /// <summary>
        /// Where the member's installation really is.
        /// </summary>
        public string Folder { get; private set; }

        /// <summary>
        /// The member's host name, which is its loopback address too.
        /// </summary>
        public string HostName { get; private set; }

        public Cluster Cluster
        {
            get { return cluster; }
        }

        /// <summary>
        /// The folder of a service's program, as the member's processes see it.
        /// </summary>
        public string ServiceFolder(string exe)
        {
            return Path.Combine(cluster.InstallPath, "services", Path.GetFileNameWithoutExtension(exe));
        }

        /// <summary>
        /// Where a path that the member's processes see really is.
        /// </summary>
        public string RealPath(string path)
        {
            return Folder + path.Substring(cluster.InstallPath.Length);
        }

        /// <summary>
        /// Starts a program on this member: in its namespaces, with the environment of its services.
        /// </summary>
        public ProcessStartInfo StartInfo(string program, string arguments)
        {
            var startInfo = new ProcessStartInfo("unshare", string.Format(
                "-m -u sh -c \"{0}hostname \\\"$2\\\" && shift 2 && exec \\\"$@\\\"\" \"{1}\" \"{2}\" \"{3}\" \"{4}\" {5}",
                Folder == cluster.InstallPath ? string.Empty : "mount --bind \\\"$0\\\" \\\"$1\\\" && ",
                Folder, cluster.InstallPath, HostName, program, arguments));
            startInfo.UseShellExecute = false;
            startInfo.EnvironmentVariables["PWSH"] = Path.Combine(WebServer.RepositoryRoot, ".tools", "pwsh");
            startInfo.EnvironmentVariables["WINDOWS_REGISTRY_ROOT"] = Path.Combine(cluster.InstallPath, "registry");
            startInfo.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(cluster.InstallPath, "mono-registry");
            startInfo.EnvironmentVariables["IIS_ROOT"] = Path.Combine(cluster.InstallPath, "iis");
            startInfo.EnvironmentVariables["LOCAL_GROUPS_ROOT"] = Path.Combine(cluster.InstallPath, "groups");
            // The signer of the services' modules is a trusted root of the machine for their pwsh.
            startInfo.EnvironmentVariables["SSL_CERT_FILE"] = cluster.TrustedRoots;
            return startInfo;
        }

        /// <summary>
        /// Runs the call as a program on the member would: on a thread with the member's host name
        /// (in a UTS namespace of its own).
        /// </summary>
        public T Run<T>(Func<T> call)
        {
            T result = default(T);
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    if (unshare(CloneNewUts) != 0 || sethostname(HostName, (IntPtr)HostName.Length) != 0)
                    {
                        throw new InvalidOperationException("No UTS namespace for " + HostName);
                    }
                    result = call();
                }
                catch (Exception exception)
                {
                    failure = exception;
                }
            });
            thread.Start();
            thread.Join();
            if (failure != null)
            {
                throw new TargetInvocationException(failure);
            }
            return result;
        }

        public string Pwsh(string script)
        {
            return cluster.Pwsh(this, script);
        }

        private void Install()
        {
            string bin = Cluster.BinDirectory;
            string install = cluster.InstallPath;
            var platform = new[]
            {
                Tuple.Create("InstallDir", Path.Combine(install, "platform")),
                Tuple.Create("FrameworkControllerType", "Obrotro.DeliveryServices.Framework.FileBased.FrameworkController"),
                Tuple.Create("FrameworkControllerAssemblyPath", Path.Combine(bin, "Obrotro.DeliveryServices.Framework.FileBased.dll")),
                Tuple.Create("IISAssemblyPath", Path.Combine(bin, "Obrotro.DeliveryServices.Web.IIS8.dll")),
                Tuple.Create("IISManagerType", "Obrotro.DeliveryServices.Web.IIS8.Impl.WebManager8")
            };
            var repository = Tuple.Create("DirectoryPath", Path.Combine(install, "repository"));

            // The registry stand-in of pwsh: a key is a folder, a value a file.
            string platformKey = Path.Combine(Folder, "registry", "SOFTWARE", "Obrotro", "DeliveryServices");
            Directory.CreateDirectory(Path.Combine(platformKey, "FrameworkControllerData"));
            foreach (var value in platform)
            {
                File.WriteAllText(Path.Combine(platformKey, value.Item1), value.Item2);
            }
            File.WriteAllText(Path.Combine(platformKey, "FrameworkControllerData", repository.Item1), repository.Item2);

            // Mono's registry: values.xml in the key's (lower case) folder.
            string monoKey = Path.Combine(Folder, "mono-registry", "LocalMachine", "software", "obrotro");
            WriteMonoValues(Path.Combine(monoKey, "deliveryservices"), platform);
            WriteMonoValues(Path.Combine(monoKey, "deliveryservices", "frameworkcontrollerdata"), repository);
            WriteMonoValues(Path.Combine(monoKey, "deliveryservicesmanagement"), Tuple.Create("InstallDir", ServiceFolder(ClusterServiceExe)));

            // The feature classes of the installation: the cluster management feature (with the
            // framework's basic deployer: its own also makes a local group, which pwsh cannot on
            // Linux) and a basic feature. The cluster management instance is the same one on every
            // member, as the cluster's replication leaves it.
            Directory.CreateDirectory(Path.Combine(Folder, "features", "template"));
            Pwsh(@"function New-Class($type, $name) {
    New-Object Obrotro.DeliveryServices.Framework.Feature.FeatureClass -Property @{
        Type = $type; Name = $name; Version = '1.0.0.0'; LocalisationPath = 'loc'; TitleKey = 'title'; DescriptionKey = 'description'
        DirectoryPath = '" + Path.Combine(install, "features") + @"'
        TemplateFiles = New-Object Obrotro.DeliveryServices.Framework.Install.Metadata.FolderDTO -Property @{ Name = 'template' }
        ClassDependencies = New-Object 'System.Collections.Generic.List[Obrotro.DeliveryServices.Framework.Feature.FeatureDependency]'
        InstanceFactoryType = 'Obrotro.DeliveryServices.Framework.Feature.Abstractions.BasicFeatureInstanceBase`1[[Obrotro.DeliveryServices.Framework.Deployment.Steps.BasicFeatureDeployer, Obrotro.DeliveryServices.Framework.Deployment.Steps]], Obrotro.DeliveryServices.Framework' }
}
$controller = Get-DSFrameworkController
$cluster = New-Class " + ClusterManagementClass + @" ClusterManagement
$controller.AddClass($cluster)
$controller.AddClass((New-Class " + BasicClass + @" Basic))
$data = New-Object 'System.Collections.Generic.Dictionary[string,string]'
$data['DeployFolder'] = '" + Path.Combine(install, "cluster") + @"'
$null = $controller.CreateInstance($cluster, $null, (New-Object Obrotro.DeliveryServices.Framework.Feature.Data.InstanceProperties $data), [Guid]'9d0c39e1-5bd2-4a5e-8c55-3f1f4f0b6a21')");
        }

        private const int CloneNewUts = 0x04000000;

        [DllImport("libc", SetLastError = true)]
        private static extern int unshare(int flags);

        [DllImport("libc", SetLastError = true)]
        private static extern int sethostname(string name, IntPtr length);

        private static void WriteMonoValues(string key, params Tuple<string, string>[] values)
        {
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values>\n" + string.Concat(values.Select(value =>
                "<value name=\"" + value.Item1 + "\" type=\"string\">" + SecurityElement.Escape(value.Item2) + "</value>\n")) + "</values>\n");
        }
    }
}

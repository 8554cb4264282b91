using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Exceptions;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Helpers;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Properties;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Support;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.PowerShell.Command.Runner
{
    /// <summary>
    /// Factory that creates command runners to be used to perform command line operations
    /// </summary>
    public class CommandRunnerFactory : ICommandRunnerFactory, IDisposable
    {
        // execution policy for a powershell host process that does not have GPO controls
        private const string ExecutionPolicyCommand = "switch (Get-ExecutionPolicy) {" +
                                                      @"  'Undefined'    {Set-ExecutionPolicy -ExecutionPolicy 'RemoteSigned' -Scope Process -Force}" +
                                                      @"  'Restricted'   {Set-ExecutionPolicy -ExecutionPolicy 'RemoteSigned' -Scope Process -Force}" +
                                                      @"  'AllSigned'    {Set-ExecutionPolicy -ExecutionPolicy 'RemoteSigned' -Scope Process -Force}" +
                                                      @"  'RemoteSigned' {break}" +
                                                      @"  'Bypass'       {break}" +
                                                      @"  'Unrestricted' {break}}";

        // command to check whether the certificate for signing is installed
        private const string CheckSignerCertIsInstalledCommandFormat = "if (($sig = Get-AuthenticodeSignature -FilePath '{0}')) {{" +
                                                                       @"  $sig.Status -eq 'Valid' -and (" +
                                                                       @"    (Test-Path -Path Cert:/LocalMachine/TrustedPublisher/$($sig.SignerCertificate.Thumbprint)) -or " +
                                                                       @"    (Test-Path -Path Cert:/CurrentUser/TrustedPublisher/$($sig.SignerCertificate.Thumbprint))" +
                                                                       @"  )" +
                                                                       @"}} else {{" +
                                                                       @"  $false" +
                                                                       @"}}";

        // command to check whether the current process execution policy can be changed
        private const string CheckCanChangeExecutionPolicyCommand = @"if (Test-Path -Path 'HKLM:\SOFTWARE\Policies\Microsoft\Windows\PowerShell') {" +
                                                                    @"  if (($policy = Get-ItemProperty -Path 'HKLM:\SOFTWARE\Policies\Microsoft\Windows\PowerShell' -Name 'ExecutionPolicy' -ErrorAction SilentlyContinue) -and ($policy)) {" +
                                                                    @"    $false" +
                                                                    @"  } else {" +
                                                                    @"    if (($enabledPolicy = Get-ItemProperty -Path 'HKLM:\SOFTWARE\Policies\Microsoft\Windows\PowerShell' -Name 'EnableScripts' -ErrorAction SilentlyContinue) -and ($enabledPolicy)) {" +
                                                                    @"      $enabledPolicy.EnableScripts -eq 1" +
                                                                    @"    } else {" +
                                                                    @"      $false" +
                                                                    @"    }" +
                                                                    @"  }" +
                                                                    @"} else {" +
                                                                    @"  $true" +
                                                                    @"}";

        // command to check whether the current process execution policy usable without signing certificate
        private const string CheckUsableExecutionPolicyNoCertificateCommand = "switch (Get-ExecutionPolicy) {" +
                                                                              @"  'Undefined'    {$false}" +
                                                                              @"  'Restricted'   {$false}" +
                                                                              @"  'AllSigned'    {$false}" +
                                                                              @"  'RemoteSigned' {$true}" +
                                                                              @"  'Bypass'       {$true}" +
                                                                              @"  'Unrestricted' {$true}}";

        // command to check whether the current process execution policy usable with signing certificate
        private const string CheckUsableExecutionPolicyWithCertificateCommand = "switch (Get-ExecutionPolicy) {" +
                                                                                @"  'Undefined'    {$false}" +
                                                                                @"  'Restricted'   {$false}" +
                                                                                @"  'AllSigned'    {$true}" +
                                                                                @"  'RemoteSigned' {$true}" +
                                                                                @"  'Bypass'       {$true}" +
                                                                                @"  'Unrestricted' {$true}}";

        // command to source the script
        private const string SourceScriptCommand = ". \"{0}\"";

        // command to import the module
        private const string ImportModuleCommand = "Import-Module -Name \"{0}\"";

        /// <summary>
        /// Suffix matching uses EndsWith without a comparison type, so it is case-sensitive: a path
        /// ending in ".PS1" is treated as neither a script nor a module.
        /// </summary>
        private const string ScriptSuffix = ".ps1";
        private const string ModuleSuffix = ".psm1";

        // only use a single runspace as runspace creation is expensive
        private static Runspace runspace;

        /// <summary>
        /// Shared with PowerShellCommandRunner.InvokeCommand, so runspace creation, replacement and
        /// every pipeline run are serialized across the process. Monitor locks are re-entrant,
        /// which lets the check methods lock again while Create already holds it.
        /// </summary>
        internal static readonly object LockObject = new object();

        /// <summary>
        /// These flags are static, so one check serves every factory instance. Registering a new
        /// module clears checkedPowerShellUsability, so the check runs again against it.
        /// </summary>
        private static bool checkedPowerShellUsability;
        private static bool canVerifySignatures;
        private static bool signerCertInstalled;
        private static bool canUseExecutionPolicy;
        private static bool canChangeExecutionPolicy;

        private bool disposed;

        /// <summary>
        /// Keyed by provider type, so only one provider per type is kept. The list is per instance,
        /// but the runspace it loads into is static and shared.
        /// </summary>
        private readonly Dictionary<Type, IPowerShellModuleProvider> powershellModules = new Dictionary<Type, IPowerShellModuleProvider>();

        /// <summary>
        /// Creates a command runner
        /// </summary>
        public CommandRunnerFactory()
        {
            CmdRunnerTraceHelper.Tracer.WriteInformation("Constructing {0}", GetType().FullName);
        }

        /// <summary>
        /// Finaliser for CommandRunnerFactory
        /// </summary>
        ~CommandRunnerFactory()
        {
            // Passes false, and Dispose(false) does nothing, so the finalizer never touches the
            // shared runspace.
            Dispose(false);
        }

        /// <summary>
        /// Checks PowerShell usability using the first registered module
        /// </summary>
        /// <returns></returns>
        public bool CheckPowerShellUsability()
        {
            lock (LockObject)
            {
                // Only the first registered module drives the policy check. Every module still has
                // its own signature checked in AddModule.
                if (powershellModules.Count > 0)
                {
                    var psPath = powershellModules.Values.First().GetModulePath();
                    CmdRunnerTraceHelper.Tracer.WriteInformation("Checking execution policy with first registered module: {0}", psPath);
                    return CheckCanRunSignedPowerShellScript(psPath);
                }

                CmdRunnerTraceHelper.Tracer.WriteInformation("No powershell modules registered, assuming inline code only");
                // With no modules there is nothing to sign-check, so the policy is taken as usable
                // and SetProcessExecutionPolicy changes nothing.
                canUseExecutionPolicy = true;
                checkedPowerShellUsability = true;
            }
            return true;
        }

        /// <summary>
        /// Checks PowerShell usability using specific script file
        /// </summary>
        /// <param name="psPath"></param>
        /// <returns></returns>
        public bool CheckPowerShellUsability(string psPath)
        {
            return CheckCanRunSignedPowerShellScript(psPath);
        }

        /// <summary>
        /// Returns whether PowerShell has been set up to allow signed powershell to be run
        /// this means that the execution policy has been set or is settable.
        /// <br/>Will return false if one of the other two booleans is false.
        /// </summary>
        /// <remarks>An actual process execution policy CANNOT be seen other than by reading 
        /// the PSExecutionPolicyPreference from the EnvironmentVariables, so we suppose it is ok
        /// but we might not be able to set it. (Happens when a GPO has an unsigned execusion policy set.)</remarks>
        public bool IsUsableProcessExecutionPolicy
        {
            // True when the current policy already allows the scripts, or when it can be relaxed
            // for this process.
            get { return canUseExecutionPolicy || canChangeExecutionPolicy; }
        }

        /// <summary>
        /// Returns whether the Powershell Authenticode signature can be verified, ie it is signed and OK.
        /// </summary>
        public bool CanVerifySigningBlock
        {
            get { return canVerifySignatures; }
        }

        /// <summary>
        /// Gets or Sets a directory that will be used to write Powershell logs to
        /// </summary>
        public string Folder { get; set; }

        /// <summary>
        /// Creates a command runner
        /// </summary>
        /// <returns></returns>
        public ICommandRunner Create()
        {
            return Create(false);
        }

        /// <summary>
        /// Creates a new command runner, the runspace is created if the factory class has not already created it
        /// </summary>
        /// <param name="forceNewRunspace">By default a runspace is only created once and reused for all instances
        ///  if true will force a new runspace to be created for the life of the factory</param>
        /// <returns></returns>
        public ICommandRunner Create(bool forceNewRunspace)
        {
            ICommandRunner commandRunner;

            lock (LockObject)
            {
                // Discards the static runspace, so every factory's runners get the new one.
                if (forceNewRunspace)
                {
                    RemoveRunspace();
                }

                if (runspace == null)
                {
                    // Order matters: the policy must be relaxed before AddModules sources or
                    // imports any script file.
                    CreateRunspace();
                    SetProcessExecutionPolicy();
                    AddModules();
                }

                commandRunner = new PowerShellCommandRunner(this);
            }

            return commandRunner;
        }

        /// <summary>
        /// Registers a PowerShell Module to be loaded when the shell is initialised
        /// </summary>
        /// <param name="module"></param>
        public void RegisterModule(IPowerShellModuleProvider module)
        {
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }

            lock (LockObject)
            {
                // A second provider of an already registered type is ignored and leaves the
                // runspace as it is.
                if (!powershellModules.ContainsKey(module.GetType()))
                {
                    CmdRunnerTraceHelper.Tracer.WriteInformation("Registered module {0}", module.GetType().FullName);
                    powershellModules.Add(module.GetType(), module);
                    // A new module means the execution policy must be checked against it.
                    checkedPowerShellUsability = false;

                    if (runspace != null)
                    {
                        // Dropping the runspace makes the next Create or Runspace call rebuild it
                        // and load all modules, including this one.
                        RemoveRunspace();
                    }
                }
            }
        }

        internal Runspace Runspace
        {
            get
            {
                lock (LockObject)
                {
                    if (runspace == null)
                    {
                        // Same build sequence as Create, so a runner never gets a runspace without
                        // its policy and modules.
                        CreateRunspace();
                        SetProcessExecutionPolicy();
                        AddModules();
                    }

                    // we must return the runspace once since this property is called for each powershell command run
                    // i.e. 10 times for the discovery wizard
                    return runspace;
                }
            }
        }

        private static void CreateRunspace()
        {
            CmdRunnerTraceHelper.Tracer.WriteInformation("Creating runspace");
            var runspaceSession = new PowerShellHost();
            runspace = RunspaceFactory.CreateRunspace(runspaceSession, InitialSessionState.CreateDefault2());
            runspace.Open();
        }

        private static void RemoveRunspace()
        {
            CmdRunnerTraceHelper.Tracer.WriteInformation("Removing runspace");

            if (runspace != null)
            {
                runspace.Dispose();
                runspace = null;
            }
        }

        /// <summary>
        /// Escapes a value for use inside a single-quoted PowerShell string
        /// </summary>
        private static string EscapeSingleQuoted(string value)
        {
            // Example: O'Brien becomes O''Brien, which keeps the path inside the '{0}' quotes.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Escapes a value for use inside a double-quoted PowerShell string
        /// </summary>
        private static string EscapeDoubleQuoted(string value)
        {
            // Backticks are escaped first so the backticks added for $ and " are not doubled.
            // Example: a$b"c becomes a`$b`"c.
            return value == null ? null : value.Replace("`", "``").Replace("$", "`$").Replace("\"", "`\"");
        }

        /// <summary>
        /// Checks PowerShell can be run, and checks to see whether we can set the execution policy on the current process
        /// </summary>
        private static bool CheckCanRunSignedPowerShellScript(string psPath)
        {
            // Set before the checks run, so a failed check is never retried by
            // SetProcessExecutionPolicy.
            checkedPowerShellUsability = true;
            if (CanVerifySignedPowerShell(psPath))
            {
                // Must run before CanUseProcessExecutionPolicy, which picks its policy table from
                // signerCertInstalled. When the signature is not valid, neither step runs and the
                // flags keep their earlier values.
                CheckSignerCertInstalled(psPath);
                return CanUseProcessExecutionPolicy();
            }
            return false;
        }

        /// <summary>
        /// Checks to see whether the powershell assembly (signed) can be verified
        /// </summary>
        /// <returns></returns>
        private static bool CanVerifySignedPowerShell(string path)
        {
            lock (LockObject)
            {
                // If a shared runspace already exists, it is used here and then disposed in the
                // finally block, so any loaded modules are lost.
                if (runspace == null)
                {
                    CreateRunspace();
                }

                if (runspace != null)
                {
                    try
                    {
                        CmdRunnerTraceHelper.Tracer.WriteInformation("Checking Signed Powershell can be verified");

                        var result = runspace.CreatePipeline(string.Format("Get-AuthenticodeSignature '{0}'", EscapeSingleQuoted(path))).Invoke();
                        // An empty result falls through to return false and leaves
                        // canVerifySignatures unchanged.
                        if (result != null && result.Count > 0)
                        {
                            var signature = result[0].BaseObject as Signature;
                            canVerifySignatures = signature != null && signature.Status == SignatureStatus.Valid;
                            CmdRunnerTraceHelper.Tracer.WriteInformation("Signed Powershell can{0} be verified", canVerifySignatures ? string.Empty : "not");
                            return canVerifySignatures;
                        }
                    }
                    finally
                    {
                        // Ensure the throw away runspace is cleaned up.
                        RemoveRunspace();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check to see if the certificate for the Powershell script has been installed on this machine
        /// </summary>
        private static void CheckSignerCertInstalled(string path)
        {
            lock (LockObject)
            {
                if (runspace == null)
                {
                    CreateRunspace();
                }

                if (runspace != null)
                {
                    try
                    {
                        CmdRunnerTraceHelper.Tracer.WriteInformation("Checking Signed Powershell certificate is installed");

                        // Braces are doubled for string.Format. The script yields true only for a
                        // Valid signature whose signer thumbprint is in TrustedPublisher of
                        // LocalMachine or CurrentUser.
                        var result = runspace.CreatePipeline(string.Format(CheckSignerCertIsInstalledCommandFormat, EscapeSingleQuoted(path))).Invoke();
                        if (result != null && result.Count > 0)
                        {
                            signerCertInstalled = Convert.ToBoolean(result[0].BaseObject);
                            CmdRunnerTraceHelper.Tracer.WriteInformation("Powershell signing certificate is{0} installed", signerCertInstalled ? string.Empty : " not");
                        }
                    }
                    catch
                    {
                        // Any failure counts as not installed instead of stopping the check.
                        signerCertInstalled = false;
                    }
                    finally
                    {
                        // Ensure the throw away runspace is cleaned up.
                        RemoveRunspace();
                    }
                }
                else
                {
                    signerCertInstalled = false;
                }
            }
        }

        /// <summary>
        /// Check to see whether the Execution Policy can be used with this process
        /// </summary>
        private static bool CanUseProcessExecutionPolicy()
        {
            lock (LockObject)
            {
                if (runspace == null)
                {
                    CreateRunspace();
                }

                if (runspace != null)
                {
                    try
                    {
                        CmdRunnerTraceHelper.Tracer.WriteInformation("Checking powershell execution policy with {0}certificate", signerCertInstalled ? string.Empty : "no ");
                        // A trusted signer makes AllSigned usable. Without one, only RemoteSigned,
                        // Bypass and Unrestricted pass. Undefined and Restricted never pass.
                        var result = runspace.CreatePipeline(signerCertInstalled ? CheckUsableExecutionPolicyWithCertificateCommand : CheckUsableExecutionPolicyNoCertificateCommand).Invoke();
                        if (result != null && result.Count > 0)
                        {
                            canUseExecutionPolicy = Convert.ToBoolean(result[0].BaseObject);
                            CmdRunnerTraceHelper.Tracer.WriteInformation("Execution policy is {0}", canUseExecutionPolicy ? "usable" : "not usable");

                            if (!canUseExecutionPolicy)
                            {
                                // Only asked when the current policy is unusable. The script
                                // returns true when the policy registry key is absent, false when
                                // it holds an ExecutionPolicy value, and otherwise whether
                                // EnableScripts equals 1.
                                result = runspace.CreatePipeline(CheckCanChangeExecutionPolicyCommand).Invoke();
                                if (result != null && result.Count > 0)
                                {
                                    canChangeExecutionPolicy = Convert.ToBoolean(result[0].BaseObject);
                                    CmdRunnerTraceHelper.Tracer.WriteInformation("Execution policy is {0}", canChangeExecutionPolicy ? "changeable" : "not changeable");
                                    return canChangeExecutionPolicy;
                                }
                            }

                            // if we can't use the execution policy, we only need to know if it can be changed, not whether it can be used.
                            return canUseExecutionPolicy;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in either query reaches callers as
                        // PowerShellExecutionException. The finally block still disposes the
                        // runspace.
                        throw new PowerShellExecutionException(Resources.CommandRunnerFactory_SetProcessExecutionPolicy_Failed_to_set_process_execution_policy, ex);
                    }
                    finally
                    {
                        // Ensure the throw away runspace is cleaned up.
                        RemoveRunspace();
                    }
                }

                CmdRunnerTraceHelper.Tracer.WriteError("Could not create runspace to check powershell execution policy");
                return false;
            }
        }

        /// <summary>
        /// Set the execution policy for the opened runspace
        /// </summary>
        private void SetProcessExecutionPolicy()
        {
            if (!checkedPowerShellUsability)
            {
                // The usability checks dispose the runspace they use, so a fresh one is created
                // afterwards for the policy change and module loading.
                CheckPowerShellUsability();
                CreateRunspace();
            }

            if (canUseExecutionPolicy)
            {
                return;
            }

            // the policy is locked down, don't bother to set it
            if (!canChangeExecutionPolicy)
            {
                CmdRunnerTraceHelper.Tracer.WriteError("Cannot set Powershell execution policy, set by GPO");
                // The runspace is removed so no caller gets one that cannot run the modules.
                // checkedPowerShellUsability stays true, so the checks are not repeated on the
                // next Create.
                RemoveRunspace();
                throw new PowerShellExecutionException(Resources.CommandRunnerFactory_SetProcessExecutionPolicy_Failed_to_set_process_execution_policy);
            }

            try
            {
                CmdRunnerTraceHelper.Tracer.WriteInformation("Setting powershell execution policy");
                // Only Undefined, Restricted and AllSigned are changed, to RemoteSigned at Process
                // scope, so other processes and the machine setting are unaffected.
                runspace.CreatePipeline(ExecutionPolicyCommand).Invoke();
            }
            catch (Exception ex)
            {
                CmdRunnerTraceHelper.Tracer.WriteError("Failed to set Powershell execution policy");
                RemoveRunspace();
                throw new PowerShellExecutionException(Resources.CommandRunnerFactory_SetProcessExecutionPolicy_Failed_to_set_process_execution_policy, ex);
            }
        }

        /// <summary>
        /// Add the modules to be available for loading for runspace
        /// </summary>
        private void AddModules()
        {
            CmdRunnerTraceHelper.Tracer.WriteInformation("PS module count {0}", powershellModules.Count);

            foreach (var module in powershellModules.Values)
            {
                AddModule(module);
            }
        }

        /// <summary>
        /// Add the specified module for PowerShell
        /// </summary>
        /// <param name="module"></param>
        private static void AddModule(IPowerShellModuleProvider module)
        {
            // Runs outside the try, so a missing file surfaces as FileNotFoundException rather
            // than PowerShellExecutionException.
            var modulePath = CheckModuleExists(module);
            try
            {
                // The signature is checked before the file is loaded, so an unsigned or altered
                // file never runs.
                CheckModuleIsSigned(modulePath);
                AddModuleToRunspace(modulePath);
            }
            catch (Exception ex)
            {
                // Any failure discards the runspace so a partly loaded set of modules is never
                // reused.
                RemoveRunspace();
                throw new PowerShellExecutionException(string.Format(Resources.CommandRunnerFactory_AddModule_Failed_to_import_required_module, module), ex);
            }
        }

        /// <summary>
        /// Check the path and type of module to add to Runspace
        /// </summary>
        /// <param name="modulePath"></param>
        private static void AddModuleToRunspace(string modulePath)
        {
            // A path with neither suffix is skipped without error.
            if (IsPowerShellScript(modulePath))
            {
                InvokeSourceScript(modulePath);
                return;
            }

            if (IsPowerShellModule(modulePath))
            {
                InvokeImportModule(modulePath);
                return;
            }
        }

        /// <summary>
        /// Returns true if the path points to a Powershell script file
        /// </summary>
        /// <param name="path">Path to file</param>
        private static bool IsPowerShellScript(string path)
        {
            return !string.IsNullOrEmpty(path) && path.EndsWith(ScriptSuffix);
        }

        /// <summary>
        /// Returns true if the path points to a Powershell module file
        /// </summary>
        /// <param name="path">Path to file</param>
        private static bool IsPowerShellModule(string path)
        {
            return !string.IsNullOrEmpty(path) && path.EndsWith(ModuleSuffix);
        }

        /// <summary>
        /// Check that the module file exists 
        /// </summary>
        private static string CheckModuleExists(IPowerShellModuleProvider module)
        {
            var modulePath = module.GetModulePath();
            CmdRunnerTraceHelper.Tracer.WriteInformation("Loading PS from {0}", modulePath);

            // File.Exists also returns false for a null or empty path, which then reports as not
            // found.
            if (!File.Exists(modulePath))
            {
                RemoveRunspace();
                throw new FileNotFoundException(Resources.CommandRunnerFactory_AddModule_PowerShell_module_not_found, modulePath);
            }
            return modulePath;
        }

        /// <summary>
        /// Check that the module is digitally signed
        /// </summary>
        private static void CheckModuleIsSigned(string module)
        {
            var isSigned = false;
            var signatureStatus = "";

            var commandText = string.Format(@"(Get-AuthenticodeSignature '{0}').Status", EscapeSingleQuoted(module));
            var result = runspace.CreatePipeline(commandText).Invoke();
            // Anything other than exactly one result leaves the status empty and fails the check.
            if (result.Count == 1)
            {
                signatureStatus = result[0].ToString();
                isSigned = signatureStatus.Equals("Valid");
            }

            if (!isSigned)
            {
                throw new InvalidOperationException(string.Format(Resources.PowerShellCommandRunner_CheckModuleSignedError, signatureStatus));
            }
        }

        /// <summary>
        /// This will "Source" the specified script into the current scope (which is the global scope)
        /// </summary>
        /// <param name="module"></param>
        private static void InvokeSourceScript(string module)
        {
            // dot source the library or else the functions won't get loaded
            var commandText = string.Format(SourceScriptCommand, EscapeDoubleQuoted(module));
            CmdRunnerTraceHelper.Tracer.WriteInformation("Executing: " + commandText);

            var pipeline = runspace.CreatePipeline(commandText);
            pipeline.Invoke();
            // Terminating errors throw from Invoke. Non-terminating ones only land in
            // pipeline.Error, and the first of them is reported.
            if (pipeline.Error != null && pipeline.Error.Count != 0)
            {
                throw new InvalidOperationException(pipeline.Error.Peek().ToString());
            }
        }

        /// <summary>
        /// This will import the specified module into the current scope (which is the global scope)
        /// </summary>
        private static void InvokeImportModule(string module)
        {
            var commandText = string.Format(ImportModuleCommand, EscapeDoubleQuoted(module));
            CmdRunnerTraceHelper.Tracer.WriteInformation("Executing: " + commandText);

            var pipeline = runspace.CreatePipeline(commandText);
            pipeline.Invoke();
            if (pipeline.Error != null && pipeline.Error.Count != 0)
            {
                throw new InvalidOperationException(pipeline.Error.Peek().ToString());
            }
        }

        /// <summary>
        /// Dispose method. Implements IDisposable 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected dispose method from IDisposable implementation
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Dispose(false) does nothing. The runspace is static, so disposing one factory
            // disposes the runspace of every factory, and the next use rebuilds it.
            if (disposing)
            {
                if (disposed)
                {
                    return;
                }
                try
                {
                    if (runspace != null)
                    {
                        runspace.Dispose();
                        runspace = null;
                    }
                }
                finally
                {
                    disposed = true;
                }
            }
        }
    }
}

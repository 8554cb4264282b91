/*
 * Provides the legacy PNA operations as methods: each one logs a trace line, builds the matching
 * command object, gets a new runner from the factory and runs the command on it. Only
 * GetDefaultPnaConfigUrl returns data, which it reads from the command after the run. Only
 * SetDefaultPnaStore catches exceptions, and only to log a warning before rethrowing; in the
 * others, runner failures reach the caller directly. The constructor sets the module name and the
 * .psm1 file path, which are used by the PowerShellModule base class.
 */
using Obrotro.DeliveryServices.Admin.LegacySupport.PowerShell;
using Obrotro.DeliveryServices.Admin.LegacySupport.PowerShell.Commands;
using Obrotro.DeliveryServices.Admin.LegacySupport.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.LegacySupport.PowerShell
{
    public class LegacySupportBL: PowerShellModule, ILegacySupportBL
    {

        public LegacySupportBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
	    {
            Logger.TraceInfo("Constructed LegacySupportBL");

            // Name and ModuleFile are set after the base constructor has run, so that constructor
            // cannot see these values.
            Name = "LegacySupportModule";
            // The path is relative, to a module file under a Cmdlets folder.
            ModuleFile = @"Cmdlets\LegacySupportModule.psm1";
	    }

        public void EnablePnaSupport(IISSiteDetails storeSiteDetails, bool allowUserPasswordChange)
        {
            Logger.TraceInfo(LegacySupport.PowerShell.Properties.Resources.LegacySupportBL_EnableLegacySupport, storeSiteDetails.FriendlyName);

            EnablePnaSupportCommand enablePnaSupportCommand = new EnablePnaSupportCommand(storeSiteDetails, allowUserPasswordChange);
            // Each call asks the factory for a new runner rather than keeping one on this object.
            this.CommandRunnerFactory.Create().RunCommand(enablePnaSupportCommand);
        }

        public void DisablePnaSupport(IISSiteDetails storeSiteDetails)
        {
            Logger.TraceInfo(LegacySupport.PowerShell.Properties.Resources.LegacySupportBL_DisableLegacySupport, storeSiteDetails.FriendlyName);

            DisablePnaSupportCommand disablePnaSupportCommand = new DisablePnaSupportCommand(storeSiteDetails);
            this.CommandRunnerFactory.Create().RunCommand(disablePnaSupportCommand);
        }

        public void ClearDefaultPnaStore(long siteId)
        {
            Logger.TraceInfo(LegacySupport.PowerShell.Properties.Resources.LegacySupportBL_ClearDefaultPnaStore, siteId);

            ClearDefaultPnaStoreCommand clearDefaultPnaStoreCommand = new ClearDefaultPnaStoreCommand(siteId);
            this.CommandRunnerFactory.Create().RunCommand(clearDefaultPnaStoreCommand);

        }

        public void SetDefaultPnaStore(long siteId, string pnaConfigFileUrl)
        {
            Logger.TraceInfo(LegacySupport.PowerShell.Properties.Resources.LegacySupportBL_SetDefaultPnaStore, siteId, pnaConfigFileUrl);

            // The failure is logged as a warning, then "throw;" rethrows the same exception with
            // its stack trace, so callers still see the failure.
            try
            {
                SetDefaultPnaStoreCommand setDefaultPnaStoreCommand = new SetDefaultPnaStoreCommand(siteId, pnaConfigFileUrl);
                this.CommandRunnerFactory.Create().RunCommand(setDefaultPnaStoreCommand);
            }
            catch
            {
                Logger.Warning(LegacySupport.PowerShell.Properties.Resources.LegacySupportBL_FailedToSetDefaultStore);
                throw;
            }

        }

        public string GetDefaultPnaConfigUrl(long siteId)
        {
            Logger.TraceInfo(LegacySupport.PowerShell.Properties.Resources.LegacySupportBL_GetDefaultPnaConfigUrl, siteId);

            GetDefaultPnaConfigUrlCommand getDefaultPnaConfigUrlCommand = new GetDefaultPnaConfigUrlCommand(siteId);
            // RunCommand is expected to hand the cmdlet output to the command's SetResult, which
            // fills DefaultPnaConfigUrl.
            this.CommandRunnerFactory.Create().RunCommand(getDefaultPnaConfigUrlCommand);
            // Returns null when the cmdlet produced no output.
            return getDefaultPnaConfigUrlCommand.DefaultPnaConfigUrl;
        }

        public void SetPasswordChangeOptionForAllPnaStore(bool allowUserPasswordChange)
        {
            Logger.TraceInfo(LegacySupport.PowerShell.Properties.Resources.LegacySupportBL_SetPasswordChangeOptionForAllPnaStore);

            SetPasswordChangeOptionForAllPnaStoreCommand setPasswordChangeOptionForAllPnaStoreCommand = 
                new SetPasswordChangeOptionForAllPnaStoreCommand(allowUserPasswordChange);
            // One call changes the password option for all PNA stores, so no site details are
            // needed.
            this.CommandRunnerFactory.Create().RunCommand(setPasswordChangeOptionForAllPnaStoreCommand);
        }
    }
}

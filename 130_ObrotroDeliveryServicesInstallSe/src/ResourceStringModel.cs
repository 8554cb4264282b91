/*
 * Supplies the setup wizard's summary and commit page texts from resource strings and keeps them
 * in step with the shared GuiModel resolved from the Unity container. A change to Mode refetches
 * the summary texts, and a change to Finished, InstallSucceeded or RebootRequested recomputes the
 * commit texts. The constructor runs both refreshes once so the properties hold values before any
 * event arrives. Each refresh sets its properties first and then calls UpdateWizard on the
 * GuiModel.
 */
using Obrotro.Velbelia.Common;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using Obrotro.DeliveryServices.Install.Tools.Resources.Images;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public class ResourceStringModel : DataModel
    {
        GuiModel _guiModel;

        public ResourceStringModel(IUnityContainer container)
        {
            _guiModel = container.Resolve<GuiModel>();
            // The subscription lasts as long as the GuiModel does; any other property name is
            // ignored.
            _guiModel.PropertyChanged += (sender, e) =>
            {
                switch (e.PropertyName)
                {
                    case "Mode":
                        UpdateSummaryPageStrings();
                        break;
                    case "Finished":
                    case "InstallSucceeded":
                    case "RebootRequested":
                        UpdateCommitPageStrings();
                        break;
                }
            };

            UpdateSummaryPageStrings();
            UpdateCommitPageStrings();
        }

        /// <summary>
        /// Fetches four fixed resource strings and reads no GuiModel state before calling
        /// UpdateWizard.
        /// </summary>
        void UpdateSummaryPageStrings()
        {
            SummaryPageButtonText = VelbeliaResourceManager.GetString("InstallButtonText");
            SummaryPageInstructionText = VelbeliaResourceManager.GetString("ReadyToInstall");
            SummaryPageInstructionTextDetail = VelbeliaResourceManager.GetString("ReviewSetupNotesBeforeInstall");
            SummaryPageInstallActionText = VelbeliaResourceManager.GetString("InstallNow");
            _guiModel.UpdateWizard();
        }

        /// <summary>
        /// Picks one of three text sets. While the install is not finished, it uses progress texts.
        /// When finished and successful, it uses the reboot or success heading with edition-based
        /// detail and note. When finished and failed, it uses error texts plus the ViewLog label.
        /// For example, Finished, InstallSucceeded and RebootRequested all true give the
        /// Prerequisites.PendingReboot heading and the Status.PendingReboot note.
        /// </summary>
        void UpdateCommitPageStrings()
        {
            if (_guiModel.Finished)
            {
                if (_guiModel.InstallSucceeded)
                {
                    CommitPageInstructionText = _guiModel.RebootRequested
                        ? VelbeliaResourceManager.GetString("Prerequisites.PendingReboot")
                        : VelbeliaResourceManager.GetString("SuccessfullyInstalledServerRoles");
                    CommitPageInstructionTextDetail = SuccessFinishText(_guiModel.CurrentEditionName);
                    CommitPageFinishNote = SuccessFinishNote(_guiModel.CurrentEditionName);
                }
                else
                {
                    CommitPageInstructionText = VelbeliaResourceManager.GetString("XenAppServerRolesDidNotInstall");
                    CommitPageInstructionTextDetail = FailureFinishText(_guiModel.CurrentEditionName);
                    CommitPageFinishNote = FailureFinishNote(_guiModel.CurrentEditionName);
                    this.ViewLog = VelbeliaResourceManager.GetString("ViewLog");
                }
            }
            else
            {
                CommitPageInstructionText = VelbeliaResourceManager.GetString("UpdatingServerRoles");
                CommitPageInstructionTextDetail = VelbeliaResourceManager.GetString("WaitWhileXenAppServerRolesUpdated");
            }
            _guiModel.UpdateWizard();
        }

        public string SummaryPageInstructionText
        {
            get { return Get<string>();}
            set { Set(value); }
        }

        public string SummaryPageInstructionTextDetail
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string SummaryPageButtonText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }      
        
        public string SummaryPageInstallActionText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string CommitPageInstructionText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string CommitPageInstructionTextDetail
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Fetched on every read rather than stored, so it raises no change notification of its
        /// own.
        /// </summary>
        public string CommitPageFinishNoteHeader
        {
            get { return VelbeliaResourceManager.GetString("Note"); }
        }

        public string CommitPageFinishNote
        {
            get { return Get<string>(); }
            set
            {
                // The has-note flag is recomputed only when Set returns true; a null or empty note
                // clears it.
                if (Set(value))
                {
                    CommitPageHasFinishNote = !string.IsNullOrEmpty(value);                    
                }
            }
        }

        public bool CommitPageHasFinishNote
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public string ViewLog
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string SuccessFinishText(string edition)
        {
            return VelbeliaResourceManager.GetString("InstalledXenAppWithSuccess", edition);
        }

        /// <summary>
        /// The edition is used only when no reboot is requested; with a reboot the note is the
        /// fixed Status.PendingReboot string.
        /// </summary>
        public string SuccessFinishNote(string edition)
        {
            return _guiModel.RebootRequested
                       ? VelbeliaResourceManager.GetString("Status.PendingReboot")
                       : VelbeliaResourceManager.GetString("SomeServerRolesCannotBeUsed", edition);
        }

        public string FailureFinishText(string edition)
        {
            return VelbeliaResourceManager.GetString("ErrorOccuredWhileInstallingXenApp", edition);
        }

        public string FailureFinishNote(string edition)
        {
            return VelbeliaResourceManager.GetString("ErrorSomeRolesMayNotHaveBeenInstalled", edition);
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Properties;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using ICertificate = Obrotro.DeliveryServices.Admin.Utils.Certificates.ICertificate;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell
{
    /// <summary>
    /// Certificate related operations implemented using PowerShell.
    /// </summary>
    public class CertificateBL : ICertificateBL
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commandRunnerFactory">ICommandRunnerFactory instance <see cref="ICommandRunnerFactory"/></param>
        public CertificateBL(ICommandRunnerFactory commandRunnerFactory)
        {
            // The factory is stored without a null check, so a null factory only fails later, when
            // a method calls Create.
            Logger.TraceInfo("Constructed CertificateBL");
            CommandRunnerFactory = commandRunnerFactory;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the commandRunnerFactory used for creating a command runner.
        /// </summary>
        protected ICommandRunnerFactory CommandRunnerFactory { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Gets a list of signed certificates.
        /// </summary>
        /// <returns>A list <see cref="ICertificate"/> instances wrapping an X.509 cert wrapper instance <see cref="X509CertificateWrapper"/>.</returns>
        public IList<ICertificate> GetCertificates()
        {
            Logger.TraceInfo("Getting valid certificates.");
            var getCertificatesCommand = new GetCertificatesCommand();

            // Each call builds a fresh runner from the factory, so no runner state is shared
            // between operations.
            ICommandRunner runner = CommandRunnerFactory.Create();
            runner.RunCommand(getCertificatesCommand);

            // ToList copies the command's sequence, so the caller gets a list it can change
            // without touching the command.
            return getCertificatesCommand.Certificates.ToList();
        }


        /// <summary>
        /// Creates a certificate.
        /// </summary>
        /// <param name="friendlyName">The friendly name of the certificate.</param>
        /// <returns>The newly created certificate object <see cref="ICertificate"/>.</returns>
        public ICertificate CreateCertificate(string friendlyName)
        {
            // The friendly name is logged before anything runs, so the log shows the request even
            // if the command then fails.
            Logger.Info(string.Format(Resources.UtilitiesBL_CreateSelfSignedCertificate_Creating_a_Self_Signed_certificate_called, friendlyName));

            var newCertificateCommand = new NewCertificateCommand(friendlyName);
            ICommandRunner runner = CommandRunnerFactory.Create();
            runner.RunCommand(newCertificateCommand);

            // The certificate comes from the command after RunCommand returns; it holds whatever
            // the command's result handling set.
            return newCertificateCommand.Certificate;
        }

        /// <summary>
        /// Gets a certificate by thumbprint.
        /// </summary>
        /// <param name="thumbprint">A string containing the thumbprint.</param>
        /// <returns>List <see cref="ICertificate"/> instance wrapping an X.509 cert wrapper instance <see cref="X509CertificateWrapper"/>.</returns>
        public IList<ICertificate> GetCertificate(string thumbprint)
        {
            // The thumbprint goes into the log and the command as given; this method does not
            // check or normalise it.
            Logger.Info(string.Format(Resources.UtilitiesBL_GetCertificate_by_thumbprint_called, thumbprint));

            var getCertificateCommand = new GetCertificateCommand(thumbprint);
            ICommandRunner runner = CommandRunnerFactory.Create();
            runner.RunCommand(getCertificateCommand);

            // Unlike GetCertificates, this returns the command's own list without copying it.
            return getCertificateCommand.Certificates;
        }

        /// <summary>
        /// Removes a certificate.
        /// </summary>
        /// <param name="certificate">The <see cref="ICertificate">certificate</see> to be removed.</param>
        public void RemoveCertificate(ICertificate certificate)
        {
            // IssuedTo is read before the command is built, so a null certificate throws
            // NullReferenceException here, not in the command.
            Logger.Info(string.Format(Resources.UtilitiesBL_RemoveCertificate_called, certificate.IssuedTo));

            var removeCertificateCommand = new RemoveCertificateCommand(certificate);
            ICommandRunner runner = CommandRunnerFactory.Create();
            runner.RunCommand(removeCertificateCommand);
        }

        /// <summary>
        /// Adds a certificate to the store.
        /// </summary>
        /// <param name="certificate">The <see cref="ICertificate">certificate</see> to be added.</param>
        public void AddCertificate(ICertificate certificate)
        {
            // As in RemoveCertificate, a null certificate fails here while the log message is
            // built.
            Logger.Info(string.Format(Resources.UtilitiesBL_AddCertificate_called, certificate.IssuedTo));

            var addCertificateCommand = new AddCertificateCommand(certificate);
            ICommandRunner runner = CommandRunnerFactory.Create();
            runner.RunCommand(addCertificateCommand);
        }

        #endregion
    }
}

namespace Obrotro.DeliveryServices.Workflow.NFuse.Installer {
    using System;

    /// <summary>
    /// Constants
    /// </summary>
    public static class Constants {

        /// <summary>
        /// The class id for this feature.
        /// </summary>
        public static readonly Guid FeatureClassId =
            new Guid("AAD74B4F-5A24-4C03-B6F4-3EE957A988F2");

        /// <summary>
        /// The Windows Powershell noun used for this feature.
        /// </summary>
        public const string FeatureNoun = "DSNFuseWorkflow";
    }
}

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Properties {
    /// Strongly-typed resource class, for looking up localized strings, etc.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        /// Returns the cached ResourceManager instance used by this class.
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.DeliveryServices.ResourcesCommon.Models.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static string ConflictingAggregationGroups {
            get {
                return ResourceManager.GetString("ConflictingAggregationGroups", resourceCulture);
            }
        }
        internal static string GatewayIdentificationError {
            get {
                return ResourceManager.GetString("GatewayIdentificationError", resourceCulture);
            }
        }
        internal static string GatewayRequestedButNoneConfigured {
            get {
                return ResourceManager.GetString("GatewayRequestedButNoneConfigured", resourceCulture);
            }
        }
        internal static string IcaFileSigning_CertificateCannotBeUsedForSigning {
            get {
                return ResourceManager.GetString("IcaFileSigning_CertificateCannotBeUsedForSigning", resourceCulture);
            }
        }
        internal static string IcaFileSigning_CertificateIdIsInvalid {
            get {
                return ResourceManager.GetString("IcaFileSigning_CertificateIdIsInvalid", resourceCulture);
            }
        }
        internal static string IcaFileSigning_CertificateIdIsNullOrEmpty {
            get {
                return ResourceManager.GetString("IcaFileSigning_CertificateIdIsNullOrEmpty", resourceCulture);
            }
        }
        internal static string IcaFileSigning_CertificateIsExpired {
            get {
                return ResourceManager.GetString("IcaFileSigning_CertificateIsExpired", resourceCulture);
            }
        }
        internal static string IcaFileSigning_HashAlgorithmIsInvalid {
            get {
                return ResourceManager.GetString("IcaFileSigning_HashAlgorithmIsInvalid", resourceCulture);
            }
        }
        internal static string IcaFileSigning_HashAlgorithmIsNullOrEmpty {
            get {
                return ResourceManager.GetString("IcaFileSigning_HashAlgorithmIsNullOrEmpty", resourceCulture);
            }
        }
        internal static string IcaFileSigning_IcaFileHasNotBeenSigned {
            get {
                return ResourceManager.GetString("IcaFileSigning_IcaFileHasNotBeenSigned", resourceCulture);
            }
        }
        internal static string IcaFileSigning_NoPrivateKeyFoundForCertificate {
            get {
                return ResourceManager.GetString("IcaFileSigning_NoPrivateKeyFoundForCertificate", resourceCulture);
            }
        }
        internal static string InvalidXObrotroViaHeader {
            get {
                return ResourceManager.GetString("InvalidXObrotroViaHeader", resourceCulture);
            }
        }
        internal static string MissingConfigurationElementEntry {
            get {
                return ResourceManager.GetString("MissingConfigurationElementEntry", resourceCulture);
            }
        }
        internal static string MissingConfigurationSectionEntry {
            get {
                return ResourceManager.GetString("MissingConfigurationSectionEntry", resourceCulture);
            }
        }
        internal static string MissingFarmGroupFilterFactory {
            get {
                return ResourceManager.GetString("MissingFarmGroupFilterFactory", resourceCulture);
            }
        }
        internal static string MissingOrInvalidConfigurationSection {
            get {
                return ResourceManager.GetString("MissingOrInvalidConfigurationSection", resourceCulture);
            }
        }
        internal static string MissingOrInvalidSubscriptionsConfiguration {
            get {
                return ResourceManager.GetString("MissingOrInvalidSubscriptionsConfiguration", resourceCulture);
            }
        }
        internal static string MissingResourcesManagerEntry {
            get {
                return ResourceManager.GetString("MissingResourcesManagerEntry", resourceCulture);
            }
        }
        internal static string MissingRouteDataTokens {
            get {
                return ResourceManager.GetString("MissingRouteDataTokens", resourceCulture);
            }
        }
        internal static string MissingSidsClaimInToken {
            get {
                return ResourceManager.GetString("MissingSidsClaimInToken", resourceCulture);
            }
        }
        internal static string MissingWingManager {
            get {
                return ResourceManager.GetString("MissingWingManager", resourceCulture);
            }
        }
        internal static string MissingWingManagerEntry {
            get {
                return ResourceManager.GetString("MissingWingManagerEntry", resourceCulture);
            }
        }
        internal static string MultipleResourcesForId {
            get {
                return ResourceManager.GetString("MultipleResourcesForId", resourceCulture);
            }
        }
        internal static string MultipleSessionsForId {
            get {
                return ResourceManager.GetString("MultipleSessionsForId", resourceCulture);
            }
        }
        internal static string MultipleSourcesFound {
            get {
                return ResourceManager.GetString("MultipleSourcesFound", resourceCulture);
            }
        }
        internal static string NoFarmsAvailable {
            get {
                return ResourceManager.GetString("NoFarmsAvailable", resourceCulture);
            }
        }
        internal static string NoFarmsReturnedGroupSids {
            get {
                return ResourceManager.GetString("NoFarmsReturnedGroupSids", resourceCulture);
            }
        }
        internal static string NoGroupsSpecifiedForFarm {
            get {
                return ResourceManager.GetString("NoGroupsSpecifiedForFarm", resourceCulture);
            }
        }
        internal static string OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForFarm {
            get {
                return ResourceManager.GetString("OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForFarm", resourceCulture);
            }
        }
        internal static string OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastOneHostname {
            get {
                return ResourceManager.GetString("OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastOneHostname", resourceCulture);
            }
        }
        internal static string OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastTwoStaURLs {
            get {
                return ResourceManager.GetString("OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastTwoStaURLs", resourceCulture);
            }
        }
        internal static string ProblemAccessingDataSource {
            get {
                return ResourceManager.GetString("ProblemAccessingDataSource", resourceCulture);
            }
        }
        internal static string ProblemCreatingSubscriptionManagerFactory {
            get {
                return ResourceManager.GetString("ProblemCreatingSubscriptionManagerFactory", resourceCulture);
            }
        }
        internal static string SidsNotFoundForGroups {
            get {
                return ResourceManager.GetString("SidsNotFoundForGroups", resourceCulture);
            }
        }
        internal static string SidsNotFoundForGroupsUsingAD {
            get {
                return ResourceManager.GetString("SidsNotFoundForGroupsUsingAD", resourceCulture);
            }
        }
        internal static string TokenClaimsInconsistent {
            get {
                return ResourceManager.GetString("TokenClaimsInconsistent", resourceCulture);
            }
        }
        internal static string UnableToLocateGatewayDespiteOfGatewayHeader {
            get {
                return ResourceManager.GetString("UnableToLocateGatewayDespiteOfGatewayHeader", resourceCulture);
            }
        }
        internal static string WingNotLicensedForRequest {
            get {
                return ResourceManager.GetString("WingNotLicensedForRequest", resourceCulture);
            }
        }
    }
}

/*
 * Answers GET requests for roaming account configuration as XML, either the whole list or one
 * account looked up by name. Both actions resolve the parsed configuration from the service
 * locator, which the startup module registers with the Windsor container. The ConvertToDto
 * overloads then map it to DTOs: account, then its updater type, annotated services, metadata,
 * trust settings and properties. A content hash is computed from each account's full DTO before
 * the details are removed for summary requests, so summary and detailed responses carry the same
 * hash for the same configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.AccountsService.Contract;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.ModelBinders;
using Obrotro.DeliveryServices.RoamingRecords.Configuration;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.ServiceRecords.Configuration;

namespace Obrotro.DeliveryServices.AccountsService
{
    public class AccountsController : BaseMvcController 
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;

        #region Actions

        /// <summary>
        /// Returns every configured account; the summary query flag decides whether each record
        /// keeps its Details block.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        [ControllerExceptionHandler(Order = 3)]
        [ClaimsAuthRequired(new string[] { }, Order = 1)]
        [AcceptResponseContentTypes(new[] {"application/vnd.obrotro.roamingaccounts+xml"}, Order = 2)]
        public ActionResult Accounts([ModelBinder(typeof(QueryStringFlagModelBinder))]bool summary)
        {
            var accountsConfig = ServiceLocation.GetInstance<AccountsServiceConfiguration>();
            // Details are included only when the summary flag binds to false, so a request without
            // the flag gets full records.
            var dto = ConvertToDto(accountsConfig, summary == false);

            return new XmlResult
            {
                ContentType = "application/vnd.obrotro.roamingaccounts+xml",
                Data = dto
            };
        }

        [AcceptVerbs(HttpVerbs.Get)]
        [ControllerExceptionHandler(Order = 3)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.roamingaccount+xml" }, Order = 2)]
        [ClaimsAuthRequired(new string[] {}, Order = 1)]
        public ActionResult Account(string name, [ModelBinder(typeof(QueryStringFlagModelBinder))]bool summary)
        {
            // Null and empty names are both answered with NotFound before any configuration
            // lookup.
            if (String.IsNullOrEmpty(name))
            {
                tracer.WriteInformation("Request for specific account with no name specified, return NotFound");
                return NotFound();
            }

            var accountsConfig = ServiceLocation.GetInstance<AccountsServiceConfiguration>();
            // A null Accounts list is treated as empty, and names match ordinally ignoring case,
            // so "Main" and "MAIN" find the same account; if several accounts share a name, the
            // first in configuration order wins.
            var account =
                (accountsConfig.Accounts ?? Enumerable.Empty<AccountConfiguration>()).FirstOrDefault(
                    candidate => name.Equals(candidate.Name, StringComparison.OrdinalIgnoreCase));
            if (account == null)
            {
                tracer.WriteInformation("No account found with name '{0}', return NotFound", name);
                return NotFound();
            }

            var dto = ConvertToDto(account, summary == false);

            return new XmlResult
            {
                ContentType = "application/vnd.obrotro.roamingaccount+xml",
                Data = dto
            };
        }

        #endregion Actions
        
        #region Helper Methods

        /// <summary>
        /// Keeps the configured account order and applies the same detail setting to every record.
        /// </summary>
        private static AccountRecordsDto ConvertToDto(AccountsServiceConfiguration accountsConfig, bool includeDetails)
        {
            var accountRecordsDto = new AccountRecordsDto
                                    {
                                        Accounts = accountsConfig.Accounts.Select(x => ConvertToDto(x, includeDetails)).ToList()
                                    };

            return accountRecordsDto;
        }

        /// <summary>
        /// Always builds the full Details block first, because the hash must cover it even when the
        /// caller asked for a summary.
        /// </summary>
        private static AccountRecordDto ConvertToDto(AccountConfiguration accountConfig, bool includeDetails)
        {
            var metadata = ConvertToDto(accountConfig.Metadata);

            var accountRecordDto = new AccountRecordDto
                                   {
                                       Id = accountConfig.Id,
                                       Name = accountConfig.Name,
                                       Description = accountConfig.Description,
                                       Published = accountConfig.Published,

                                       Details = new AccountDetailsDto
                                                 {
                                                     UpdaterType = ConvertToDto(accountConfig.UpdaterType),
                                                     AnnotatedServiceRecords =
                                                         accountConfig.AnnotatedServiceDescriptions
                                                                      .Select(ConvertToDto)
                                                                      .ToList(),
                                                     Metadata = metadata
                                                 }
                                   };

            // The hash is taken while Details is still populated and before ContentHash is set, so
            // clearing Details afterwards does not change it, and a summary record's hash matches
            // its detailed counterpart.
            accountRecordDto.ContentHash = GenerateContentHash(accountRecordDto);

            // Removing Details after hashing is what makes a summary response smaller without
            // giving it a different ContentHash.
            if (!includeDetails)
            {
                accountRecordDto.Details = null;
            }

            return accountRecordDto;
        }

        /// <summary>
        /// Serializes the DTO with the same XML formatter type used for output and takes a CRC32 of
        /// that text; any change to a serialized field changes the hash.
        /// </summary>
        private static string GenerateContentHash(AccountRecordDto dto)
        {
            var formattedText = XmlFormatter<AccountRecordDto>.Format(dto);
            // A null hash result is replaced with an empty string, so ContentHash is never null.
            var hashStr = CRC32Calculator.GetCRC32Hash(formattedText) ?? "";

            return hashStr;
        }

        /// <summary>
        /// All three collections start empty rather than null, so null metadata or a null sub-list
        /// still serializes as empty lists and callers never need null checks.
        /// </summary>
        private static ServiceMetadataDto ConvertToDto(Metadata metadata)
        {
            var serviceMetadataDto = new ServiceMetadataDto
                                     {
                                         Plugins = new List<string>(),
                                         TrustSettings = new List<TrustSettingDto>(),
                                         Properties = new List<SimplePropertyDto>(),
                                     };

            if (metadata != null)
            {
                if (metadata.Plugins != null)
                {
                    serviceMetadataDto.Plugins.AddRange(metadata.Plugins);
                }
                if (metadata.TrustSettings != null)
                {
                    // Each trust setting is mapped through the TrustSetting overload, which in
                    // turn maps its enum value.
                    serviceMetadataDto.TrustSettings.AddRange(metadata.TrustSettings.Select(ConvertToDto));
                }
                if (metadata.Properties != null)
                {
                    serviceMetadataDto.Properties.AddRange(metadata.Properties.Select(ConvertToDto));
                }
            }

            return serviceMetadataDto;
        }

        private static TrustSettingDto ConvertToDto(TrustSetting trustSetting)
        {
            var trustSettingDto = new TrustSettingDto
                                  {
                                      Name = trustSetting.Name,
                                      Value = ConvertToDto(trustSetting.Value)
                                  };

            return trustSettingDto;
        }

        /// <summary>
        /// Maps the configuration enum to the DTO enum by case rather than by numeric cast, so the
        /// two enums may number their members differently.
        /// </summary>
        private static TrustValueDto ConvertToDto(TrustValue trustValue)
        {
            switch (trustValue)
            {
                case TrustValue.Yes:
                    return TrustValueDto.Yes;
                case TrustValue.Ask:
                    return TrustValueDto.Ask;
                case TrustValue.No:
                // No and any unlisted enum value both map to No, so a new TrustValue
                // member is reported as No until a case is added.
                default:
                    return TrustValueDto.No;
            }
        }

        private static SimplePropertyDto ConvertToDto(SDProperty property)
        {
            var sdPropertyDto = new SimplePropertyDto
                                {
                                    Name = property.Name,
                                    Value = property.Value
                                };

            return sdPropertyDto;
        }

        private static UpdaterTypeDto ConvertToDto(UpdaterType updaterType)
        {
            switch (updaterType)
            {
                case UpdaterType.MerchandisingServer:
                    return UpdaterTypeDto.MerchandisingServer;
                case UpdaterType.Obrotro:
                    return UpdaterTypeDto.Obrotro;
                // None and any unlisted updater type both map to None.
                case UpdaterType.None:
                default:
                    return UpdaterTypeDto.None;
            }
        }

        /// <summary>
        /// The service record is carried over as it is, while its metadata gets the same
        /// null-to-empty handling as account metadata.
        /// </summary>
        private static AnnotatedServiceRecordDto ConvertToDto(AnnotatedServiceDescription annotatedService)
        {
            var metadataDto = ConvertToDto(annotatedService.Metadata);

            var annotatedServiceRecordDto = new AnnotatedServiceRecordDto
                                            {
                                                ServiceRecord = annotatedService.ServiceRecord,
                                                Metadata = metadataDto
                                            };

            return annotatedServiceRecordDto;
        }

        #endregion Helper Methods
    }

	/// <summary>
	/// Startup hook whose only work is in RegisterComponents; the other lifecycle methods do
	/// nothing.
	/// </summary>
	public class AccountsServiceModule : IStartupModule
    {
        #region Public Methods

        public void Initialize()
		{
		}

		/// <summary>
		/// Registers the configuration under a fixed name with a factory, so the parser runs when
		/// the component is first resolved rather than at registration, and with Windsor's default
		/// singleton lifestyle the parsed result is reused by later requests.
		/// </summary>
		public void RegisterComponents()
        {
            var container = GetWindsorContainer();

            container.Register(
                Component.For<AccountsServiceConfiguration>()
                         .Named("accountsServiceConfiguration")
                         .UsingFactoryMethod(() => new AccountsServiceConfigurationParser().Create()));
        }

		public void PreRegisterComponents()
		{
		}

		public void PostRegisterComponents()
		{
		}

        #endregion Public Methods

        #region Helper Methods

        /// <summary>
        /// Reaches the container through the static locator initializer, which must already be set
        /// up before RegisterComponents runs.
        /// </summary>
        private static Castle.Windsor.WindsorContainer GetWindsorContainer()
        {
            var windsorContainer = Obrotro.DeliveryServices.WindsorServiceLocator.WindsorServiceLocatorInitializer.Locator.Container;
            return windsorContainer;
        }

        #endregion Helper Methods
    }
}

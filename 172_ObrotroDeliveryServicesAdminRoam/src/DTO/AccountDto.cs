/*
 * Describes an account for data-contract serialization: its published flag, metadata, update mode,
 * remote access mode and annotated services. The two enums list the allowed update and remote
 * access choices.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    /// <summary>
    /// The Name values on DataContract and DataMember fix the serialized element names, so renaming
    /// a C# property does not change the serialized form.
    /// </summary>
    [DataContract(Name = "Account")]
    public class AccountDto
    {
        [DataMember(Name = "Id")]
        public string Id { get; set; }
        [DataMember(Name = "Name")]
        public string Name { get; set; }
        [DataMember(Name = "Description")]
        public string Description { get; set; }
        [DataMember(Name = "Published")]
        public bool Published { get; set; }
        [DataMember(Name = "MetaData")]
        public ServiceMetaDataDto MetaData { get; set; }
        [DataMember(Name = "UpdaterType")]
        public UpdaterTypeDto UpdaterType { get; set; }
        [DataMember(Name = "RemoteAccessType")]
        public RemoteAccessTypeDto RemoteAccessType { get; set; }
        [DataMember(Name = "AnnotatedServices")]
        public List<AnnotatedServiceDto> AnnotatedServices { get; set; }

        /// <summary>
        /// The constructor sets nothing, so MetaData and AnnotatedServices stay null until they are
        /// assigned.
        /// </summary>
        public AccountDto()
        {

        }
    }

    /// <summary>
    /// Summary description for UpdaterType used to setup the Receiver Upgrade Update.
    /// </summary>
    public enum UpdaterTypeDto
    {
        None,
        MerchandisingServer,
        Obrotro
    }

    public enum RemoteAccessTypeDto
    {
        None,
        StoresOnly,
        FullVPN


    }
}

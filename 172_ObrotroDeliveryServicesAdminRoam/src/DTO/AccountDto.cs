using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    /// <summary>
    /// AnnotatedServices and MetaData start null, unlike ServiceMetaDataDto and
    /// AnnotatedServiceDto, which create their members. Readers must handle null here.
    /// </summary>
    public class AccountDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Published { get; set; }
        public UpdaterTypeDto UpdaterType { get; set; }
        public RemoteAccessTypeDto RemoteAccessType { get; set; }
        public List<AnnotatedServiceDto> AnnotatedServices { get; set; }

        public ServiceMetaDataDto MetaData { get; set; }

        public AccountDto()
        {

        }
    }
}

/*
 * Pairs a service reference string with its metadata; the constructor starts MetaData as an empty
 * ServiceMetaDataDto, so it is non-null until replaced.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    public class AnnotatedServiceDto
    {
        public AnnotatedServiceDto()
        {
            MetaData = new ServiceMetaDataDto();
        }
        public String ServiceRef { get; set; }
        public ServiceMetaDataDto MetaData { get; set; }
    }
}

/*
 * Loads the framework repository file into a FrameworkMultiTenantDTO and passes its properties,
 * tenants, replicated folders, classes and instances to PopulateData. It also writes the
 * controller's current collections back as a new DTO. Reading goes through
 * FrameworkMultiTenantDTO.Read, so a loaded DTO has passed all feature and tenant validation
 * before any state is populated.
 */
using System.Collections.Generic;
using System.IO;
using Obrotro.DeliveryServices.Framework.FileBased.Abstractions;
using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;                       
using Obrotro.DeliveryServices.Framework.FileBased.Helpers;
using Obrotro.DeliveryServices.Framework.FileBased.Properties;
using Obrotro.DeliveryServices.Framework.Tenant;

namespace Obrotro.DeliveryServices.Framework.FileBased
{
    public class FrameworkController : FileBasedFrameworkControllerBase
    {
        public FrameworkController(IDictionary<string,object> registryData)
            : base(registryData )
        {
        }

        public override void Load()
        {
            // A missing repository file gives null, and Load then leaves the controller's state as
            // it was.
            FrameworkMultiTenantDTO dto = LoadRepository();

            if (dto != null)
            {
                // dto.Features is not null here, because Read throws when the features element is
                // missing.
                PopulateData(dto.FrameworkProperties, dto.Tenants, dto.ReplicatedFolders, dto.Features.FeatureClasses, dto.Features.FeatureInstances);
            }
        }

        public override void WriteDTO(FileStream fileStream)
        {
            // Replicated folders go into a new list and tenants go through GetTenants, so the DTO
            // being written does not hold the controller's own list objects for those collections.
            var dto = new FrameworkMultiTenantDTO
                          {
                              FrameworkProperties = FrameworkDTOHelper.GetFrameworkProperties(frameworkProperties),
                              ReplicatedFolders = new List<string>(ReplicatedFolders),
                              Tenants =FrameworkMultiTenantDTOHelper.GetTenants(featureTenants),
                              Features =
                                  new FeaturesDTO
                                      {
                                          FeatureClasses = FrameworkDTOHelper.GetFeatureClasses(featureClasses.Values),
                                          FeatureInstances =
                                              FrameworkDTOHelper.GetFeatureInstances(featureInstances.Values)
                                      }
                          };

            dto.Write( fileStream );
        }

        /// <summary>
        /// Load the repository and populate instance variables.
        /// </summary>
        protected FrameworkMultiTenantDTO LoadRepository()
        {
            FrameworkMultiTenantDTO dto = null;

            // RepositoryExisted is set on every call, including to false when the file is absent.
            RepositoryExisted = File.Exists( RepositoryPath );
            if (RepositoryExisted)
            {
                var fileInfo = new FileInfo(RepositoryPath);
                // FileShare.Read lets other readers open the file but blocks writers while it is
                // deserialized.
                using (var rfs = new FileStream(RepositoryPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    dto = FrameworkMultiTenantDTO.Read(rfs);
                    // The timestamp is set only after Read returns, so a read or validation
                    // failure leaves RepositoryLastWriteTime unchanged.
                    RepositoryLastWriteTime = fileInfo.LastWriteTimeUtc;
                    rfs.Close();
                }
            }

            return dto;
        }
    }
}

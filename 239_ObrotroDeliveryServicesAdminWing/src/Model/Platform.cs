using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.Admin.Wing.Model
{
    /// <summary>
    /// A farm platform that the user picks when adding a farm; one for each farm type, the first
    /// being the default.
    /// </summary>
    public class Platform
    {
        private static readonly List<Platform> availablePlatforms =
            System.Enum.GetValues(typeof(FarmType)).Cast<FarmType>().Select(farmType => new Platform(farmType)).ToList();

        private Platform(FarmType farmType)
        {
            FarmType = farmType;
        }

        public FarmType FarmType { get; private set; }

        public static IEnumerable<Platform> AvailablePlatforms
        {
            get { return availablePlatforms; }
        }

        public static Platform ForFarmType(FarmType farmType)
        {
            return availablePlatforms.First(platform => platform.FarmType == farmType);
        }

        public override string ToString()
        {
            return FarmType.ToString();
        }
    }
}

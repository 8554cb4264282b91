/*
 * Holds a group's Sid and Name as plain settable properties with no logic.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    public class GroupDto
    {
        public string Sid { get; set; }
        public string Name { get; set; }

        public GroupDto()
        {

        }
    }
}

/*
 * Identifies local icon images. Each member's EmbeddedResource attribute names its .ico resource,
 * and the values run 0, 1, 2.
 */
using Obrotro.IconConverter;

namespace Obrotro.GroupPolicy.Filters.Images
{
    /// <summary>
    /// Ids for local resources.
    /// </summary>
    public enum ImageId
    {
        [EmbeddedResource("000_Info3_Combo_Vista.ico")]
        Information = 0,

        [EmbeddedResource("000_WorkerGroup_Combo_Vista.ico")]
        WorkerGroup,

        [EmbeddedResource("000_WorkerGroupNode_Combo_Vista.ico")]
        WorkerGroupFolder
    }
}

using System.Windows.Controls;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// A panel of the console's look with a header above its content.
    /// </summary>
    public class HeaderedPanel : HeaderedContentControl
    {
    }
}

using System.Windows.Documents;
using System.Windows.Markup;
using Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent.Support;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent
{
    /// <summary>
    /// Represents a container for block-level UIElements that integrate naturally into flow content.
    /// This object is a shadowed object and will synchronize in both directions with an instance of a
    /// System.Windows.Documents.BlockUIContainer.
    /// </summary>
    [ContentProperty("Child")]
    public class BlockUIContainer : Block
    {
        public BlockUIContainer()
            : this(new System.Windows.Documents.BlockUIContainer())
        { }

        public BlockUIContainer(System.Windows.UIElement uiElement)
            : this(new System.Windows.Documents.BlockUIContainer(uiElement))
        { }

        internal BlockUIContainer(System.Windows.Documents.BlockUIContainer blockUIContainer)
            : base(blockUIContainer)
        { }

        /// <summary>
        /// Null if the wrapped element is not a WPF BlockUIContainer.
        /// </summary>
        private System.Windows.Documents.BlockUIContainer InnerElement
        {
            get
            {
                return InnerTextElement as System.Windows.Documents.BlockUIContainer;
            }
        }

        /// <summary>
        /// Gets or sets the UIElement that is shadowed in this BlockUIContainer. This is a synchronized
        /// two-way property, meaning that change on the shadowed class will be reflected on the
        /// System.Windows.Documents.BlockUIContainer equivalent, and vice versa. 
        /// </summary>
        public System.Windows.UIElement Child
        {
            // Reads and writes go straight to the wrapped WPF container; no value is stored on the
            // shadow itself.
            get { return InnerElement.Child; }
            set { InnerElement.Child = value; }
        }
    }
}

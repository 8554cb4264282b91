/*
 * Provides a shadow flow document that is itself a WPF FlowDocument. It hides the base Blocks with
 * a BlockCollection that wraps base.Blocks, and it reports the shadow blocks as its logical
 * children.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent.Support;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent
{
    [ContentProperty("Blocks")]
    [Localizability(LocalizationCategory.Inherit, Readability = Readability.Unreadable)]
    public class FlowDocument : System.Windows.Documents.FlowDocument, ISupportDynamicContent
    {
        public FlowDocument()
            : base()
        {
            // This must run before any Blocks.Add, as happens in the constructor below.
            Blocks = new BlockCollection(this, true, base.Blocks);
        }

        public FlowDocument(Block block)
            : this()
        {
            if (block == null)
                throw new ArgumentNullException("block");

            Blocks.Add(block);
        }

        /// <summary>
        /// Gives other shadow code access to the protected AddLogicalChild.
        /// </summary>
        public void AddDynamicChild(DependencyObject child)
        {
            AddLogicalChild(child);
        }

        /// <summary>
        /// The logical children are the shadow blocks from Blocks, not the base document's WPF
        /// blocks.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                return Blocks.GetEnumerator();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new BlockCollection Blocks { get; private set; }
    }
}

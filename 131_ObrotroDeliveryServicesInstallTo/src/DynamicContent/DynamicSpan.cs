/*
 * Provides shadow Span and Bold elements. Each public constructor builds the matching WPF element
 * and passes it down to the protected Span constructor. That constructor wraps the element's
 * Inlines in a shadow InlineCollection that treats the span as its parent. Bold reuses Span's
 * inline handling and only chooses the inner element type.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Documents;
using System.Windows.Markup;
using Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent.Support;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent
{
    [ContentProperty("Inlines")]
    public class Span : Inline
    {
        public Span()
            : this(new System.Windows.Documents.Span())
        {
        }

        public Span(Inline childInline)
            : this(new System.Windows.Documents.Span(childInline.InnerInlineElement))
        {
        }

        /// <summary>
        /// The WPF span is created with the child's inner element at insertionPosition, and then
        /// the shadow child is added to Inlines as well.
        /// </summary>
        public Span(Inline childInline, TextPointer insertionPosition)
            : this(new System.Windows.Documents.Span(childInline.InnerInlineElement, insertionPosition))
        {
            Inlines.Add(childInline);
        }

        public Span(TextPointer start, TextPointer end)
            : this(new System.Windows.Documents.Span(start, end))
        { }

        protected Span(System.Windows.Documents.Span span)
            : base(span)
        {
            // Every other constructor chains here, so this collection exists before any
            // Inlines.Add, including the one in the insertionPosition constructor.
            Inlines = new InlineCollection(this, true, InnerElement.Inlines);
        }

        private System.Windows.Documents.Span InnerElement
        {
            get
            {
                return InnerTextElement as System.Windows.Documents.Span;
            }
        }

        /// <summary>
        /// Whether Inlines is written out to XAML follows the inner span's decision.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeInlines(XamlDesignerSerializationManager manager)
        {
            return InnerElement.ShouldSerializeInlines(manager);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public InlineCollection Inlines { get; private set; }
    }

    public class Bold : Span
    {
        public Bold()
            : this(new System.Windows.Documents.Bold())
        {
        }
        public Bold(Inline childInline)
            : this(new System.Windows.Documents.Bold(childInline.InnerInlineElement))
        {
        }

        public Bold(Inline childInline, TextPointer insertionPosition)
            : this(new System.Windows.Documents.Bold(childInline.InnerInlineElement, insertionPosition))
        {
        }

        public Bold(TextPointer start, TextPointer end)
            : this(new System.Windows.Documents.Bold(start, end))
        {
        }

        internal Bold(System.Windows.Documents.Bold innerElement)
            : base(innerElement)
        { }
    }
}

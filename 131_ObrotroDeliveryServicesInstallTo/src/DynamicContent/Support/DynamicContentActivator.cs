/*
 * Creates shadow elements from WPF elements. DynamicContentActivator holds a creator type and a
 * creator instance. CreateInstance builds an instance from the type the first time one is needed
 * and reuses it afterwards, unless SetActivator supplied an instance.
 * DynamicContentInstanceCreator maps a WPF element to the shadow class that wraps it, choosing by
 * the requested shadow base type and the element's runtime type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent.Support
{
    internal static class DynamicContentActivator
    {
        /// <summary>
        /// Defaults to the base creator and can be replaced only by a type that derives from it.
        /// </summary>
        private static Type s_activatorType = typeof(DynamicContentInstanceCreator);
        private static DynamicContentInstanceCreator s_instanceCreator;

        public static void SetActivator(DynamicContentInstanceCreator instanceCreator)
        {
            s_instanceCreator = instanceCreator;
        }

        /// <summary>
        /// The type takes effect only while no creator instance exists, because CreateInstance
        /// builds from it only when s_instanceCreator is null.
        /// </summary>
        public static void SetActivator(Type activatorType)
        {
            if (!typeof(DynamicContentInstanceCreator).IsAssignableFrom(activatorType))
                throw new InvalidCastException("activatorType is not derived from DynamicContentInstanceCreator");

            s_activatorType = activatorType;
        }

        public static TDynamicElement CreateInstance<TDynamicElement, TElement>(TElement innerElement)
            where TDynamicElement : DependencyObject, ISupportVisiblity
        {
            // Activator.CreateInstance needs a public parameterless constructor on the chosen
            // type.
            if (s_instanceCreator == null)
                s_instanceCreator = (DynamicContentInstanceCreator)Activator.CreateInstance(s_activatorType);

            return s_instanceCreator.CreateInstance<TDynamicElement, TElement>(innerElement);
        }
    }

    /// <summary>
    /// Public and virtual, so a derived creator can map more element types; SetActivator(Type)
    /// accepts only such derived types.
    /// </summary>
    public class DynamicContentInstanceCreator
    {

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Code does not lend itself to be easier, more maintainable by separating into more methods.")]
        public virtual TDynamicElement CreateInstance<TDynamicElement, TElement>(TElement innerElement)
            where TDynamicElement : DependencyObject, ISupportVisiblity
        {
            // Inline and Block requests are matched against their own lists first. ListItem and
            // TableCell are then tried for any requested type.
            if (typeof(TDynamicElement) == typeof(DynamicContent.Inline))
            {
                if (innerElement is System.Windows.Documents.Run) return new DynamicContent.Run(innerElement as System.Windows.Documents.Run) as TDynamicElement;
                if (innerElement is System.Windows.Documents.Bold) return new DynamicContent.Bold(innerElement as System.Windows.Documents.Bold) as TDynamicElement;
                if (innerElement is System.Windows.Documents.Italic) return new DynamicContent.Italic(innerElement as System.Windows.Documents.Italic) as TDynamicElement;
                if (innerElement is System.Windows.Documents.Hyperlink) return new DynamicContent.Hyperlink(innerElement as System.Windows.Documents.Hyperlink) as TDynamicElement;
                if (innerElement is System.Windows.Documents.Figure) return new DynamicContent.Figure(innerElement as System.Windows.Documents.Figure) as TDynamicElement;
                if (innerElement is System.Windows.Documents.Floater) return new DynamicContent.Floater(innerElement as System.Windows.Documents.Floater) as TDynamicElement;
                // A UIElement becomes an InlineUIContainer only when an Inline is requested; for
                // example, a WPF Button with TDynamicElement set to Inline yields a shadow
                // InlineUIContainer holding it.
                if (innerElement is UIElement) return new DynamicContent.InlineUIContainer(innerElement as UIElement) as TDynamicElement;
            }
            else if (typeof(TDynamicElement) == typeof(DynamicContent.Block))
            {
                if (innerElement is System.Windows.Documents.BlockUIContainer) return new DynamicContent.BlockUIContainer(innerElement as System.Windows.Documents.BlockUIContainer) as TDynamicElement;
                if (innerElement is System.Windows.Documents.List) return new DynamicContent.List(innerElement as System.Windows.Documents.List) as TDynamicElement;
                if (innerElement is System.Windows.Documents.Paragraph) return new DynamicContent.Paragraph(innerElement as System.Windows.Documents.Paragraph) as TDynamicElement;
                if (innerElement is System.Windows.Documents.Section) return new DynamicContent.Section(innerElement as System.Windows.Documents.Section) as TDynamicElement;
                if (innerElement is System.Windows.Documents.Table) return new DynamicContent.Table(innerElement as System.Windows.Documents.Table) as TDynamicElement;
            }

            if (innerElement is System.Windows.Documents.ListItem) return new DynamicContent.ListItem(innerElement as System.Windows.Documents.ListItem) as TDynamicElement;
            if (innerElement is System.Windows.Documents.TableCell) return new DynamicContent.TableCell(innerElement as System.Windows.Documents.TableCell) as TDynamicElement;

            // An unmatched element gives null. For example, a WPF Paragraph requested as Inline
            // gives null, because Paragraph appears only in the Block list.
            return default(TDynamicElement);
        }
    }
}

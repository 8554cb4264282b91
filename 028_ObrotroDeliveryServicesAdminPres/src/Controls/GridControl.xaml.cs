/*
 * Code-behind that builds a GridView's columns at runtime from a GridControlViewModel held in
 * DataContext. The data-context handler gives the view model the control's Dispatcher, subscribes
 * to its PropertyChanged and rebuilds; an "Items" change triggers another rebuild. Each rebuild
 * clears the columns and adds one per header. Every header but the last gets a generated text cell
 * bound to DisplayPropertyValues at its index, while the last uses the LastColumnTemplate
 * resource.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    using Obrotro.DeliveryServices.Admin.Presentation.Model;

    public partial class GridControl : UserControl
    {

        public GridControl()
        {
            InitializeComponent();

        }

        private GridControlViewModel ViewModel
        {
            // Hard cast: a DataContext of another type throws InvalidCastException here, whereas
            // PopulateView uses 'as' and simply returns.
            get { return (GridControlViewModel)DataContext; }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                // The view model gets the control's Dispatcher before the first rebuild runs.
                ViewModel.Dispatcher = Dispatcher;
                ViewModel.PropertyChanged += OnViewModelPropertyChanged;
                PopulateView();
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Items")
            {
                PopulateView();
            }
        }

        private void PopulateView()
        {
            // Columns are cleared before the null and empty checks, so a missing view model or an
            // empty header list leaves no columns rather than stale ones.
            ItemsView.Columns.Clear();
            GridControlViewModel vm = this.DataContext as GridControlViewModel;

            if (vm == null)
            {
                return;
            }

            if (vm.ColumnHeaders.Count == 0)
            {
                return;
            }
		    // Stops one short of the end so the last header gets its own template; with 3 headers,
		    // indexes 0 and 1 get generated cells and index 2 uses LastColumnTemplate.
		    for (int index = 0; index < vm.ColumnHeaders.Count - 1; index++)
		    {
                ItemsView.Columns.Add(new GridViewColumn 
                { 
                    HeaderTemplate = GetHeaderTemplate(vm.MinimumWidthForColumns),  
                    Header = vm.ColumnHeaders[index], 
                    CellTemplate = GetDataTemplate(index)
                });
		    }

            // The resource lookup uses 'as', so a missing key or a non-DataTemplate value yields a
            // null cell template.
            ItemsView.Columns.Add(new GridViewColumn
            {
                HeaderTemplate = GetHeaderTemplate(vm.MinimumWidthForColumns), 
                Header = vm.ColumnHeaders[vm.ColumnHeaders.Count-1],
                CellTemplate = Resources["LastColumnTemplate"] as DataTemplate
            });

            Logger.TraceInfo("PopulateView Refreshing Item Source");
        }


	    private static DataTemplate GetDataTemplate(int index)
	    {
	        System.Windows.DataTemplate dataTemplate = new System.Windows.DataTemplate();
	        FrameworkElementFactory factory = new FrameworkElementFactory(typeof (TextBlock));
	        factory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
	        factory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            // For index 1 the path is DisplayPropertyValues[1], reading that element from each
            // row's item.
            factory.SetBinding(TextBlock.TextProperty, new Binding(string.Format("DisplayPropertyValues[{0}]", index)));
	        dataTemplate.VisualTree = factory;
	        return dataTemplate;
	    }

        private static DataTemplate GetHeaderTemplate(double minimumWidthForColumn)
	    {
	        System.Windows.DataTemplate headerTemplate = new System.Windows.DataTemplate();
	        FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
	        factory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
	        // The minimum width sits on the header TextBlock, so every header is at least
	        // vm.MinimumWidthForColumns wide.
	        factory.SetValue(FrameworkElement.MinWidthProperty, minimumWidthForColumn);
	        // A path-less Binding binds Text to the data context itself, which in a header
	        // template is the column's Header string.
	        factory.SetBinding(TextBlock.TextProperty, new Binding());
	        headerTemplate.VisualTree = factory;
	        return headerTemplate;
	    }
    }

}

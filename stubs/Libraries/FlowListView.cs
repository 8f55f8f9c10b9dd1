// Stand-in for DLToolkit.Forms.Controls.FlowListView: a ListView fed from FlowItemsSource whose
// item taps set FlowLastTappedItem and run FlowItemTappedCommand. Here each item is one row.
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static void Init()
        {
        }

        public static readonly BindableProperty FlowItemsSourceProperty = BindableProperty.Create(
            nameof(FlowItemsSource), typeof(IEnumerable), typeof(FlowListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).ItemsSource = (IEnumerable)newValue);

        public static readonly BindableProperty FlowItemTappedCommandProperty = BindableProperty.Create(
            nameof(FlowItemTappedCommand), typeof(ICommand), typeof(FlowListView));

        public static readonly BindableProperty FlowLastTappedItemProperty = BindableProperty.Create(
            nameof(FlowLastTappedItem), typeof(object), typeof(FlowListView), null, BindingMode.TwoWay);

        public static readonly BindableProperty FlowColumnCountProperty = BindableProperty.Create(
            nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1);

        /// <summary>
        /// The template is only stored here and never handed to the ListView as its ItemTemplate,
        /// whereas DLToolkit's FlowListView builds each item's view from FlowItemTemplate.
        /// </summary>
        public static readonly BindableProperty FlowItemTemplateProperty = BindableProperty.Create(
            nameof(FlowItemTemplate), typeof(DataTemplate), typeof(FlowListView));

        public IEnumerable FlowItemsSource
        {
            get => (IEnumerable)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        public ICommand FlowItemTappedCommand
        {
            get => (ICommand)GetValue(FlowItemTappedCommandProperty);
            set => SetValue(FlowItemTappedCommandProperty, value);
        }

        public object FlowLastTappedItem
        {
            get => GetValue(FlowLastTappedItemProperty);
            set => SetValue(FlowLastTappedItemProperty, value);
        }

        public int FlowColumnCount
        {
            get => (int)GetValue(FlowColumnCountProperty);
            set => SetValue(FlowColumnCountProperty, value);
        }

        public DataTemplate FlowItemTemplate
        {
            get => (DataTemplate)GetValue(FlowItemTemplateProperty);
            set => SetValue(FlowItemTemplateProperty, value);
        }

        /// <summary>What a tap on an item's cell does.</summary>
        public void TapItem(object item)
        {
            FlowLastTappedItem = item;
            var command = FlowItemTappedCommand;
            if (command != null && command.CanExecute(item))
                command.Execute(item);
        }
    }
}

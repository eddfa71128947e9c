// Stand-in for the Windows Runtime: the XAML framework's elements and controls
// (Windows.UI.Xaml, .Controls, .Media, .Shapes, .Input) that the app's views and code use. Nothing
// is drawn; elements hold what is set, and the Perform* members let the host raise the touches
// that the phone would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace Windows.UI
{
    public struct Color
    {
        public byte A;
        public byte R;
        public byte G;
        public byte B;

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
    }
}

namespace Windows.UI.Xaml
{
    public enum HorizontalAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Stretch = 3,
    }

    public enum VerticalAlignment
    {
        Top = 0,
        Center = 1,
        Bottom = 2,
        Stretch = 3,
    }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom)
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
        }

        public double Left;
        public double Top;
        public double Right;
        public double Bottom;
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public sealed class ExceptionRoutedEventArgs : RoutedEventArgs
    {
    }

    public delegate void ExceptionRoutedEventHandler(object sender, ExceptionRoutedEventArgs e);

    public sealed class ResourceDictionary : Dictionary<object, object>
    {
    }

    public sealed class DataTemplate : DependencyObject
    {
        /// <summary>
        /// The template's XAML, kept and not built.
        /// </summary>
        internal global::System.Xml.Linq.XElement Xaml { get; set; }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public bool IsHitTestVisible { get; set; } = true;
        public double Opacity { get; set; } = 1;
        /// <summary>
        /// ManipulationMode starts as None here; in WinRT an element's ManipulationMode defaults to
        /// System.
        /// </summary>
        public ManipulationModes ManipulationMode { get; set; }

        public event TappedEventHandler Tapped;
        public event ManipulationStartingEventHandler ManipulationStarting;

        /// <summary>
        /// Host: a tap on the element; it reaches only a visible element that takes touches.
        /// </summary>
        public void PerformTap()
        {
            // Only this element's handlers run here; in WinRT, Tapped is a routed event that then
            // bubbles to the element's ancestors.
            if (this.IsTouchable() && this.Tapped != null)
            {
                this.Tapped(this, new TappedRoutedEventArgs());
            }
        }

        /// <summary>
        /// Host: a touch that starts a manipulation on the element.
        /// </summary>
        public void PerformManipulationStarting()
        {
            // As with taps, the event stays on this element here, while in WinRT
            // ManipulationStarting is routed and bubbles up.
            if (this.IsTouchable() && this.ManipulationStarting != null)
            {
                this.ManipulationStarting(this, new ManipulationStartingRoutedEventArgs());
            }
        }

        internal bool IsTouchable()
        {
            for (UIElement element = this; element != null; element = (element as FrameworkElement)?.Parent as UIElement)
            {
                if (element.Visibility != Visibility.Visible || !element.IsHitTestVisible)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// An element with its bindings; DataContext is inherited from the parent unless set.
    /// </summary>
    public class FrameworkElement : UIElement
    {
        private object _dataContext;
        private bool _hasDataContext;
        internal readonly List<XamlBinding> Bindings = new List<XamlBinding>();
        internal Dictionary<string, object> NameScope;

        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public double MinWidth { get; set; }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;
        public object Tag { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public DependencyObject Parent { get; private set; }

        public object DataContext
        {
            get { return _hasDataContext ? _dataContext : (this.Parent as FrameworkElement)?.DataContext; }
            set
            {
                _dataContext = value;
                _hasDataContext = true;
                foreach (var binding in this.Bindings.Where(b => b.Property != "DataContext").ToList())
                {
                    binding.Refresh();
                }
                this.RefreshChildren();
            }
        }

        /// <summary>
        /// Finds an element by its x:Name in the XAML that built this element.
        /// </summary>
        public object FindName(string name)
        {
            object found = null;
            if (this.NameScope != null)
            {
                this.NameScope.TryGetValue(name, out found);
            }
            return found;
        }

        internal virtual IEnumerable<object> LogicalChildren
        {
            get { return Enumerable.Empty<object>(); }
        }

        /// <summary>
        /// False while the element is on a page that its frame has not yet shown, or has left.
        /// </summary>
        internal virtual bool IsLoaded
        {
            get { return this.Parent is FrameworkElement ? ((FrameworkElement)this.Parent).IsLoaded : true; }
        }

        /// <summary>
        /// Connects the bindings of the element and all it holds; once its page is left, drops
        /// their subscriptions.
        /// </summary>
        internal void RefreshBindings()
        {
            foreach (var binding in this.Bindings.ToList())
            {
                binding.Refresh();
            }
            foreach (var child in this.LogicalChildren.OfType<FrameworkElement>())
            {
                child.RefreshBindings();
            }
        }

        internal static void SetParent(object child, DependencyObject parent)
        {
            var element = child as FrameworkElement;
            if (element != null)
            {
                element.Parent = parent;
                element.InheritedContextChanged();
            }
        }

        private void InheritedContextChanged()
        {
            foreach (var binding in this.Bindings.Where(b => b.Property == "DataContext" || !_hasDataContext).ToList())
            {
                binding.Refresh();
            }
            if (!_hasDataContext)
            {
                this.RefreshChildren();
            }
        }

        private void RefreshChildren()
        {
            foreach (var child in this.LogicalChildren.OfType<FrameworkElement>())
            {
                child.InheritedContextChanged();
            }
        }
    }
}

namespace Windows.UI.Xaml.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public string Name;
    }
}

namespace Windows.UI.Xaml.Input
{
    [Flags]
    public enum ManipulationModes
    {
        None = 0,
        All = 0xFFFF,
    }

    public sealed class TappedRoutedEventArgs : RoutedEventArgs
    {
    }

    public delegate void TappedEventHandler(object sender, TappedRoutedEventArgs e);

    public sealed class ManipulationStartingRoutedEventArgs : RoutedEventArgs
    {
    }

    public delegate void ManipulationStartingEventHandler(object sender, ManipulationStartingRoutedEventArgs e);
}

namespace Windows.UI.Xaml.Media
{
    public class Brush : DependencyObject
    {
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Windows.UI.Color color)
        {
            this.Color = color;
        }

        public Windows.UI.Color Color { get; set; }
    }

    public class ImageSource : DependencyObject
    {
    }

    public enum Stretch
    {
        None = 0,
        Uniform = 2,
    }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    public sealed class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            this.UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }
}

namespace Windows.UI.Xaml.Shapes
{
    public sealed class Rectangle : FrameworkElement
    {
        public Brush Fill { get; set; }
    }
}

namespace Windows.UI.Xaml.Controls
{
    public enum Orientation
    {
        Vertical = 0,
        Horizontal = 1,
    }

    public class Control : FrameworkElement
    {
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
    }

    [ContentProperty(Name = "Content")]
    public class ContentControl : Control
    {
        private object _content;

        public object Content
        {
            get { return _content; }
            set
            {
                _content = value;
                FrameworkElement.SetParent(value, this);
            }
        }

        internal override IEnumerable<object> LogicalChildren
        {
            get { return new[] { _content }; }
        }
    }

    [ContentProperty(Name = "Content")]
    public class UserControl : Control
    {
        private UIElement _content;

        public UIElement Content
        {
            get { return _content; }
            set
            {
                _content = value;
                FrameworkElement.SetParent(value, this);
            }
        }

        internal override IEnumerable<object> LogicalChildren
        {
            get { return new object[] { _content }; }
        }
    }

    /// <summary>
    /// The children of a panel; each one added gets the panel as its parent.
    /// </summary>
    public sealed class UIElementCollection : Collection<UIElement>
    {
        private readonly DependencyObject _owner;

        internal UIElementCollection(DependencyObject owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            // An element that already has a parent is added here without complaint and just takes
            // this owner; WinRT throws when an element that is already the child of another
            // element is added.
            base.InsertItem(index, item);
            FrameworkElement.SetParent(item, _owner);
        }
    }

    [ContentProperty(Name = "Children")]
    public class Panel : FrameworkElement
    {
        public Panel()
        {
            this.Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }

        internal override IEnumerable<object> LogicalChildren
        {
            get { return this.Children; }
        }
    }

    public sealed class RowDefinition : DependencyObject
    {
    }

    public sealed class ColumnDefinition : DependencyObject
    {
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static int GetRow(FrameworkElement element) { return (int)element.GetValue(RowProperty); }
        public static void SetRow(FrameworkElement element, int value) { element.SetValue(RowProperty, value); }
        public static int GetColumn(FrameworkElement element) { return (int)element.GetValue(ColumnProperty); }
        public static void SetColumn(FrameworkElement element, int value) { element.SetValue(ColumnProperty, value); }
        public static int GetRowSpan(FrameworkElement element) { return (int)element.GetValue(RowSpanProperty); }
        public static void SetRowSpan(FrameworkElement element, int value) { element.SetValue(RowSpanProperty, value); }
        public static int GetColumnSpan(FrameworkElement element) { return (int)element.GetValue(ColumnSpanProperty); }
        public static void SetColumnSpan(FrameworkElement element, int value) { element.SetValue(ColumnSpanProperty, value); }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public static class Canvas
    {
        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.RegisterAttached("ZIndex", typeof(int), typeof(Canvas), new PropertyMetadata(0));

        public static void SetZIndex(UIElement element, int value)
        {
            element.SetValue(ZIndexProperty, value);
        }
    }

    public sealed class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; } = 15;
    }

    public sealed class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public sealed class ProgressRing : Control
    {
        public bool IsActive { get; set; }
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>
        /// Host: a press on the button.
        /// </summary>
        public void PerformClick()
        {
            if (this.IsTouchable() && this.Click != null)
            {
                this.Click(this, new RoutedEventArgs());
            }
        }
    }

    public class Button : ButtonBase
    {
    }

    public sealed class AppBarButton : ButtonBase
    {
        public string Label { get; set; }
    }

    public class AppBar : ContentControl
    {
    }

    [ContentProperty(Name = "PrimaryCommands")]
    public sealed class CommandBar : AppBar
    {
        public List<object> PrimaryCommands { get; } = new List<object>();

        internal override IEnumerable<object> LogicalChildren
        {
            get { return this.PrimaryCommands; }
        }
    }

    public class ItemsControl : Control
    {
        public object ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
    }

    public sealed class SelectionChangedEventArgs : RoutedEventArgs
    {
        internal SelectionChangedEventArgs(IList<object> addedItems)
        {
            this.AddedItems = addedItems;
        }

        public IList<object> AddedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class Selector : ItemsControl
    {
        private object _selectedItem;

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Raises SelectionChanged when it changes.
        /// </summary>
        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (!object.Equals(_selectedItem, value))
                {
                    _selectedItem = value;
                    if (this.SelectionChanged != null)
                    {
                        // The args carry only the new item; WinRT's SelectionChangedEventArgs also
                        // lists the removed items in RemovedItems.
                        var added = value == null ? new List<object>() : new List<object> { value };
                        this.SelectionChanged(this, new SelectionChangedEventArgs(added));
                    }
                }
            }
        }
    }

    public sealed class ComboBox : Selector
    {
        public bool IsDropDownOpen { get; set; }
    }

    public sealed class ItemClickEventArgs : RoutedEventArgs
    {
        internal ItemClickEventArgs(object clickedItem)
        {
            this.ClickedItem = clickedItem;
        }

        public object ClickedItem { get; private set; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ListViewBase : Selector
    {
        public bool IsItemClickEnabled { get; set; }

        public event ItemClickEventHandler ItemClick;

        /// <summary>
        /// Host: a tap on one of the list's items; raises ItemClick while IsItemClickEnabled.
        /// </summary>
        public void PerformItemClick(object item)
        {
            if (this.IsTouchable() && this.IsItemClickEnabled && this.ItemClick != null)
            {
                this.ItemClick(this, new ItemClickEventArgs(item));
            }
        }
    }

    public sealed class ListView : ListViewBase
    {
    }
}

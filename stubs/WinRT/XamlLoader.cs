// Stand-in for the Windows Runtime: the XAML reader behind Application.LoadComponent, and the
// {Binding} engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;

namespace Windows.UI.Xaml
{
    /// <summary>
    /// Builds a XAML file onto its component: elements, attributes converted to the property's type,
    /// attached properties, property elements, content properties, resources, x:Name, events,
    /// {StaticResource} and {Binding}.
    /// </summary>
    internal sealed class XamlLoader
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly Dictionary<string, Type> _platformTypes = typeof(XamlLoader).Assembly.GetExportedTypes()
            .Where(t => t.Namespace != null && t.Namespace.StartsWith("Windows.UI.Xaml"))
            .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

        private readonly object _component;
        private readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        private XamlLoader(object component)
        {
            _component = component;
        }

        public static void Load(object component, Uri uri)
        {
            var path = Path.Combine(AppContext.BaseDirectory, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
            var loader = new XamlLoader(component);
            var element = component as FrameworkElement;
            if (element != null)
            {
                element.NameScope = loader._names;
            }
            loader.Fill(component, XDocument.Load(path).Root);
        }

        private void Fill(object target, XElement element)
        {
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name.NamespaceName == XamlNamespace && attribute.Name.LocalName == "Name")
                {
                    this.SetName(target, attribute.Value);
                }
                else if (attribute.Name.NamespaceName == "")
                {
                    this.SetMember(target, attribute.Name.LocalName, attribute.Value, element);
                }
            }
            foreach (var child in element.Elements())
            {
                var name = child.Name.LocalName;
                if (name.Contains('.'))
                {
                    var property = target.GetType().GetProperty(name.Substring(name.IndexOf('.') + 1));
                    foreach (var item in child.Elements())
                    {
                        this.Add(target, property, item);
                    }
                }
                else
                {
                    var content = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
                    this.Add(target, target.GetType().GetProperty(content.Name), child);
                }
            }
        }

        /// <summary>
        /// Adds the element to a collection or dictionary property, or sets it as the value.
        /// </summary>
        private void Add(object target, PropertyInfo property, XElement item)
        {
            var value = this.Create(item);
            var current = property.GetValue(target);
            if (current is IDictionary)
            {
                var key = item.Attribute(XName.Get("Key", XamlNamespace)) ?? item.Attribute(XName.Get("Name", XamlNamespace));
                ((IDictionary)current)[key.Value] = value;
            }
            else if (current is IList)
            {
                ((IList)current).Add(value);
            }
            else
            {
                property.SetValue(target, value);
            }
        }

        private object Create(XElement element)
        {
            var value = Activator.CreateInstance(this.ResolveType(element.Name));
            if (value is DataTemplate)
            {
                ((DataTemplate)value).Xaml = element;
                return value;
            }
            if (value is Storyboard)
            {
                ((Storyboard)value).NameScope = _names;
            }
            this.Fill(value, element);
            return value;
        }

        private Type ResolveType(XName name)
        {
            var ns = name.NamespaceName;
            if (ns.StartsWith("using:"))
            {
                var fullName = ns.Substring("using:".Length) + "." + name.LocalName;
                return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).First(t => t != null);
            }
            if (ns != PresentationNamespace)
            {
                throw new InvalidDataException("Unknown XAML namespace: " + ns);
            }
            return _platformTypes[name.LocalName];
        }

        private void SetName(object target, string name)
        {
            _names[name] = target;
            var field = _component.GetType().GetField(name, AnyInstance);
            if (field != null && field.FieldType.IsInstanceOfType(target))
            {
                field.SetValue(_component, target);
            }
        }

        private void SetMember(object target, string name, string text, XElement element)
        {
            if (name.Contains('.'))
            {
                var owner = this.ResolveType(XName.Get(name.Substring(0, name.IndexOf('.')), element.GetDefaultNamespace().NamespaceName));
                var setter = owner.GetMethod("Set" + name.Substring(name.IndexOf('.') + 1), BindingFlags.Static | BindingFlags.Public);
                setter.Invoke(null, new[] { target, Convert(text, setter.GetParameters()[1].ParameterType) });
                return;
            }
            var ev = target.GetType().GetEvent(name);
            if (ev != null)
            {
                var handler = _component.GetType().GetMethod(text, AnyInstance);
                ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, _component, handler));
                return;
            }
            var property = target.GetType().GetProperty(name);
            if (property == null)
            {
                throw new InvalidDataException("No property " + name + " on " + target.GetType().Name);
            }
            if (text.StartsWith("{"))
            {
                var extension = this.MarkupExtension(text);
                var binding = extension as XamlBinding.Description;
                if (binding != null)
                {
                    var bound = new XamlBinding((FrameworkElement)target, property, binding);
                    ((FrameworkElement)target).Bindings.Add(bound);
                    bound.Refresh();
                }
                else
                {
                    property.SetValue(target, extension);
                }
                return;
            }
            property.SetValue(target, Convert(text, property.PropertyType));
        }

        /// <summary>
        /// {StaticResource Key} gives the resource; {Binding Path, Mode=TwoWay, Source=...} a
        /// binding's description.
        /// </summary>
        private object MarkupExtension(string text)
        {
            var body = text.Substring(1, text.Length - 2).Trim();
            var space = body.IndexOf(' ');
            var kind = space < 0 ? body : body.Substring(0, space);
            var parts = SplitTopLevel(space < 0 ? "" : body.Substring(space + 1));
            if (kind == "StaticResource")
            {
                return this.FindResource(parts[0]);
            }
            // Markup extensions other than StaticResource and Binding throw here. The Windows
            // Runtime also accepts others, such as ThemeResource and x:Null.
            if (kind != "Binding")
            {
                throw new InvalidDataException("Unknown markup extension: " + text);
            }
            var description = new XamlBinding.Description();
            foreach (var part in parts)
            {
                var equals = part.IndexOf('=');
                var key = equals < 0 ? "Path" : part.Substring(0, equals).Trim();
                var value = equals < 0 ? part : part.Substring(equals + 1).Trim();
                // Only Path, Mode and Source are read; keys such as Converter or ElementName are
                // skipped without error. Any Mode other than TwoWay, OneTime included, still
                // follows source changes, whereas in the Windows Runtime OneTime reads the value
                // only once.
                if (key == "Path")
                {
                    description.Path = value;
                }
                else if (key == "Mode")
                {
                    description.TwoWay = value == "TwoWay";
                }
                else if (key == "Source")
                {
                    description.Source = this.MarkupExtension(value);
                    description.HasSource = true;
                }
            }
            return description;
        }

        private static List<string> SplitTopLevel(string text)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                if (i == text.Length || (text[i] == ',' && depth == 0))
                {
                    if (text.Substring(start, i - start).Trim().Length > 0)
                    {
                        parts.Add(text.Substring(start, i - start).Trim());
                    }
                    start = i + 1;
                }
                else if (text[i] == '{')
                {
                    depth++;
                }
                else if (text[i] == '}')
                {
                    depth--;
                }
            }
            return parts;
        }

        /// <summary>
        /// StaticResource is looked up only in the loaded component's Resources and then in the
        /// application's. The Windows Runtime also searches the resources of enclosing elements and
        /// merged dictionaries.
        /// </summary>
        private object FindResource(string key)
        {
            var element = _component as FrameworkElement;
            if (element != null && element.Resources.ContainsKey(key))
            {
                return element.Resources[key];
            }
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Converts attribute text to the property's type.
        /// </summary>
        internal static object Convert(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(Thickness))
            {
                var n = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0], n[0], n[0], n[0])
                    : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type.IsAssignableFrom(typeof(SolidColorBrush)))
            {
                return new SolidColorBrush(ParseColor(text));
            }
            if (type.IsAssignableFrom(typeof(BitmapImage)))
            {
                return new BitmapImage(new Uri(new Uri("ms-appx:///"), text));
            }
            if (type == typeof(Uri))
            {
                return new Uri(text, UriKind.RelativeOrAbsolute);
            }
            return global::System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static Windows.UI.Color ParseColor(string text)
        {
            if (!text.StartsWith("#"))
            {
                return (Windows.UI.Color)typeof(Windows.UI.Colors).GetProperty(text).GetValue(null);
            }
            var argb = uint.Parse(text.Substring(1), NumberStyles.HexNumber);
            if (text.Length == 7)
            {
                argb |= 0xFF000000;
            }
            return Windows.UI.Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }

    /// <summary>
    /// A {Binding} of an element's property to a dotted path on its DataContext (or Source): follows
    /// changes through INotifyPropertyChanged on the UI thread and, when TwoWay, writes the
    /// element's changes back to the source.
    /// </summary>
    internal sealed class XamlBinding
    {
        internal sealed class Description
        {
            public string Path = "";
            public bool TwoWay;
            public object Source;
            public bool HasSource;
        }

        private readonly FrameworkElement _target;
        private readonly PropertyInfo _property;
        private readonly Description _description;
        private readonly string[] _path;
        private readonly List<INotifyPropertyChanged> _watched = new List<INotifyPropertyChanged>();
        private bool _updating;

        public XamlBinding(FrameworkElement target, PropertyInfo property, Description description)
        {
            _target = target;
            _property = property;
            _description = description;
            _path = description.Path.Split('.', StringSplitOptions.RemoveEmptyEntries);
            if (description.TwoWay)
            {
                target.ValueChanged += this.OnTargetChanged;
            }
        }

        public string Property
        {
            get { return _property.Name; }
        }

        public void Refresh()
        {
            if (!_target.Dispatcher.HasThreadAccess)
            {
                _target.Dispatcher.Post(this.Refresh);
                return;
            }
            foreach (var watched in _watched)
            {
                watched.PropertyChanged -= this.OnSourceChanged;
            }
            _watched.Clear();
            if (!_description.HasSource && !_target.IsLoaded)
            {
                return;
            }
            var value = this.Root();
            foreach (var segment in _path)
            {
                if (value == null)
                {
                    return;
                }
                var notifying = value as INotifyPropertyChanged;
                if (notifying != null)
                {
                    notifying.PropertyChanged += this.OnSourceChanged;
                    _watched.Add(notifying);
                }
                value = value.GetType().GetProperty(segment).GetValue(value);
            }
            if (value != null && !_property.PropertyType.IsInstanceOfType(value))
            {
                value = _property.PropertyType == typeof(string) ? value.ToString() : XamlLoader.Convert(value.ToString(), _property.PropertyType);
            }
            if (value != null || !_property.PropertyType.IsValueType)
            {
                _updating = true;
                try
                {
                    _property.SetValue(_target, value);
                }
                finally
                {
                    _updating = false;
                }
            }
        }

        private object Root()
        {
            if (_description.HasSource)
            {
                return _description.Source;
            }
            return _property.Name == "DataContext" ? (_target.Parent as FrameworkElement)?.DataContext : _target.DataContext;
        }

        private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || _path.Contains(e.PropertyName))
            {
                this.Refresh();
            }
        }

        private void OnTargetChanged(DependencyProperty dp)
        {
            if (_updating || dp.Name != _property.Name || _path.Length == 0)
            {
                return;
            }
            var owner = this.Root();
            for (int i = 0; i < _path.Length - 1 && owner != null; i++)
            {
                owner = owner.GetType().GetProperty(_path[i]).GetValue(owner);
            }
            if (owner != null)
            {
                owner.GetType().GetProperty(_path[_path.Length - 1]).SetValue(owner, _property.GetValue(_target));
            }
        }
    }
}

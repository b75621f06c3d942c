// Stand-in for the phone: the XAML reader behind Application.LoadComponent. It reads the XAML that
// the app embeds and applies it to the component: attributes set properties or wire events to the
// component's methods, child elements are created by type name. Layout is ignored.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class Xaml
    {
        private static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static XElement Read(Assembly assembly, string path)
        {
            using (var stream = assembly.GetManifestResourceStream(path))
                return stream == null ? null : XElement.Load(stream);
        }

        // The page class whose XAML has this path, or null.
        internal static Type ClassOf(Assembly assembly, string path)
        {
            var name = (string)Read(assembly, path)?.Attribute(x + "Class");
            return name == null ? null : assembly.GetType(name);
        }

        // resourceLocator is "/ASSEMBLY;component/PATH".
        internal static void Load(object component, Uri resourceLocator)
        {
            var parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            var assembly = component.GetType().Assembly;
            if (assembly.GetName().Name != parts[0]) assembly = Assembly.Load(parts[0]);
            var root = Read(assembly, parts[1]) ?? throw new InvalidOperationException("No XAML at " + resourceLocator);
            Apply(component, root, component);
        }

        private static void Apply(object target, XElement element, object component)
        {
            var type = target.GetType();
            foreach (var attribute in element.Attributes())
            {
                var name = attribute.Name.LocalName;
                if (attribute.Name == x + "Name")
                {
                    (component as FrameworkElement)?.Names.Add(attribute.Value, target);
                    if (target is FrameworkElement named) named.Name = attribute.Value;
                    continue;
                }
                if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace != XNamespace.None || name.Contains('.')) continue;
                var ev = type.GetEvent(name);
                if (ev != null)
                {
                    var method = component.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        ?? throw new InvalidOperationException(component.GetType().Name + " has no method " + attribute.Value + " for " + name);
                    ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, component, method));
                    continue;
                }
                var property = type.GetProperty(name);
                // Values in braces, such as {Binding} or {StaticResource}, are skipped, so no
                // binding or resource is applied as the phone's XAML reader would apply it.
                if (property != null && property.CanWrite && !attribute.Value.StartsWith("{"))
                    property.SetValue(target, Convert(attribute.Value, property.PropertyType));
            }
            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    Add(target, Create(child, component));
                    continue;
                }
                var property = type.GetProperty(child.Name.LocalName.Substring(dot + 1));
                // A property element naming a property the type lacks is dropped, where the
                // phone's XAML reader fails the load.
                if (property == null) continue;
                if (typeof(IList).IsAssignableFrom(property.PropertyType))
                    foreach (var item in child.Elements()) ((IList)property.GetValue(target)).Add(Create(item, component));
                else
                    property.SetValue(target, Create(child.Elements().Single(), component));
            }
        }

        private static object Create(XElement element, object component)
        {
            var ns = element.Name.NamespaceName;
            var name = (ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] : "System.Windows.Controls") + "." + element.Name.LocalName;
            var type = typeof(Xaml).Assembly.GetType(name) ?? component.GetType().Assembly.GetType(name)
                ?? throw new InvalidOperationException("The phone has no element " + name);
            var created = Activator.CreateInstance(type);
            Apply(created, element, component);
            return created;
        }

        // To the parent's Children, else Items, else Content.
        private static void Add(object parent, object child)
        {
            var type = parent.GetType();
            if ((type.GetProperty("Children") ?? type.GetProperty("Items"))?.GetValue(parent) is IList list) list.Add(child);
            else (type.GetProperty("Content") ?? throw new InvalidOperationException(type.Name + " takes no child")).SetValue(parent, child);
        }

        private static object Convert(string value, Type type)
        {
            if (type == typeof(Uri)) return new Uri(value, value.Contains("://") ? UriKind.Absolute : UriKind.Relative);
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(object)) return value;
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}

// Stand-in for Silverlight's .xaml reader: turns an embedded .xaml into real objects on its component,
// for the constructs that src/'s .xaml use: elements, attributes converted to their property's type,
// x:Name into the component's names, property elements, attached attributes and property
// elements, content and element text. Element names are looked up among this stand-in's types.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class Xaml
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        internal static void Load(object component, Stream stream)
        {
            Fill(component, XElement.Load(stream), component as FrameworkElement);
        }

        private static readonly Dictionary<string, Type> Types =
            typeof(Xaml).Assembly.GetExportedTypes().ToDictionary(t => t.Name);

        private static void Fill(object target, XElement element, FrameworkElement scope)
        {
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name == X + "Name")
                {
                    scope.Names[attribute.Value] = target;
                    target.GetType().GetProperty("Name")?.SetValue(target, attribute.Value);
                }
                else if (attribute.Name != X + "Class")
                {
                    Assign(target, attribute.Name.LocalName, attribute.Value);
                }
            }
            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName.Contains('.'))
                {
                    foreach (XElement value in child.Elements())
                    {
                        Assign(target, child.Name.LocalName, Create(value, scope));
                    }
                }
                else
                {
                    Assign(target, target.GetType().GetCustomAttribute<ContentPropertyAttribute>().Name, Create(child, scope));
                }
            }
        }

        private static object Create(XElement element, FrameworkElement scope)
        {
            // Types are matched by local name alone, ignoring the XML namespace; an unknown name
            // throws KeyNotFoundException here, where Silverlight's parser reports a
            // XamlParseException.
            Type type = Types[element.Name.LocalName];
            if (type.IsValueType)
            {
                return FromText(type, element.Value.Trim());
            }
            object created = Activator.CreateInstance(type);
            Fill(created, element, scope);
            return created;
        }

        /// <summary>
        /// Sets member ("Property", "Type.Property" or an attached "Owner.Property") on target, or adds
        /// value to it when it holds a collection.
        /// </summary>
        private static void Assign(object target, string member, object value)
        {
            string[] parts = member.Split('.');
            string property = parts[parts.Length - 1];
            Type owner = parts.Length == 2 ? Types[parts[0]] : null;
            if (owner != null && !owner.IsInstanceOfType(target))
            {
                if (owner.GetMethod("Get" + property)?.Invoke(null, new[] { target }) is IList attached)
                {
                    attached.Add(value);
                    return;
                }
                MethodInfo setter = owner.GetMethod("Set" + property);
                setter.Invoke(null, new[] { target, Convert(value, setter.GetParameters()[1].ParameterType) });
                return;
            }
            PropertyInfo info = target.GetType().GetProperty(property);
            if (info.GetValue(target) is IList list)
            {
                list.Add(value);
            }
            else
            {
                info.SetValue(target, Convert(value, info.PropertyType));
            }
        }

        private static object Convert(object value, Type type) =>
            value is string text && type != typeof(object) ? FromText(type, text) : value;

        /// <summary>
        /// Attribute text goes only to a type converter, so markup extensions such as {Binding} or
        /// {StaticResource} stay plain text here, unlike Silverlight's parser, which evaluates
        /// them.
        /// </summary>
        private static object FromText(Type type, string text) =>
            type == typeof(Brush) ? new Brush(text) : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
    }
}

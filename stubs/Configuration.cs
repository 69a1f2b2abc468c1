// Stand-in for Lantedor.Configuration and the product's folder definitions, which can't be had
// here. A section is read from <file>.gconfig (plain XML) in the application's folder.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Lantedor.Configuration
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConfigurationClassAttribute : Attribute
    {
        public string DefaultName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ConfigurationPropertyAttribute : Attribute
    {
        public string Name { get; set; }
        public object DefaultValue { get; set; }
    }

    public static class GlobalConfigurationManager
    {
        /// <summary>
        /// A new T with every configuration property set to its default value through its setter,
        /// then to the attributes of the element named after the class's DefaultName in
        /// &lt;file&gt;.gconfig, when that file exists.
        /// </summary>
        public static T GetConfigurationSection<T>(string file) where T : new()
        {
            var section = new T();
            var properties = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Select(p => (Property: p, Attribute: p.GetCustomAttribute<ConfigurationPropertyAttribute>()))
                .Where(p => p.Attribute != null)
                .ToList();

            foreach (var (property, attribute) in properties.Where(p => p.Attribute.DefaultValue != null))
            {
                property.SetValue(section, ConvertTo(attribute.DefaultValue, property.PropertyType));
            }

            var elementName = typeof(T).GetCustomAttribute<ConfigurationClassAttribute>()?.DefaultName;
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file + ".gconfig");
            if (elementName == null || !File.Exists(path))
            {
                return section;
            }

            var element = XDocument.Load(path).Descendants(elementName).FirstOrDefault();
            if (element != null)
            {
                foreach (var (property, attribute) in properties)
                {
                    var value = element.Attribute(attribute.Name ?? property.Name);
                    if (value != null)
                    {
                        property.SetValue(section, ConvertTo(value.Value, property.PropertyType));
                    }
                }
            }

            return section;
        }

        private static object ConvertTo(object value, Type type)
        {
            return type.IsEnum
                ? Enum.Parse(type, value.ToString(), true)
                : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}

namespace Lantedor.Synergis.Common.Config
{
    public static class Define
    {
        public static class Product
        {
            /// <summary>
            /// This machine's data folder of the product, under the common application data folder.
            /// </summary>
            public static string MachineApplicationData { get; } =
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lantedor");
        }
    }
}

// Stand-in for System.Management (WMI), which is part of Windows and which Mono does not implement.
// It holds only what Security calls. Its instances come from machine.xml in the program's folder,
// read anew on each query; an element's child elements are the instances related to it.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly XElement instance;

        internal ManagementObject(XElement instance)
        {
            this.instance = instance;
        }

        public object this[string propertyName]
        {
            get
            {
                XAttribute property = instance.Attribute(propertyName);
                return property == null ? null : property.Value;
            }
        }

        public ManagementObjectCollection GetRelated(string relatedClass)
        {
            return new ManagementObjectCollection(instance.Elements(relatedClass));
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(IEnumerable<XElement> instances)
        {
            objects = instances.Select(instance => new ManagementObject(instance)).ToList();
        }

        // The instances of a class, or only those whose property holds the value when one is named.
        internal static ManagementObjectCollection Of(string className, string property, string value)
        {
            XDocument machine = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "machine.xml"));
            return new ManagementObjectCollection(machine.Descendants(className)
                .Where(instance => property == null || (string)instance.Attribute(property) == value));
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementClass
    {
        private readonly string className;

        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            return ManagementObjectCollection.Of(className, null, null);
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            Match query = Regex.Match(queryString, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*'?([^']*?)'?)?\s*$", RegexOptions.IgnoreCase);
            if (!query.Success) throw new ArgumentException("Unsupported WMI query: " + queryString);
            string property = query.Groups[2].Success ? query.Groups[2].Value : null;
            return ManagementObjectCollection.Of(query.Groups[1].Value, property, query.Groups[3].Value);
        }
    }
}

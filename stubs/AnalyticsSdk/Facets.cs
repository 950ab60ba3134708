// Stand-in for the usage-analytics SDK's facets: the parts of an event that part 007 fills in.
using System;
using System.Collections.Generic;

namespace Autodesk.ADPDesktopSDK.Facets
{
    /// <summary>
    /// One event: its type, its scope and the facets that carry its data.
    /// </summary>
    public class Core
    {
        private readonly Dictionary<Type, object> facets = new Dictionary<Type, object>();

        public enum TypeEnum
        {
            Track,
            FileAccess
        }

        [Flags]
        public enum ScopeEnum
        {
            Application = 1,
            Component = 2,
            File = 4,
            Read = 8,
            Write = 16,
            CacheLocation = 32,
            Remote = 64
        }

        public Core(JsonValue value)
        {
        }

        public TypeEnum Type { get; set; }

        public ScopeEnum Scope { get; set; }

        public T Facet<T>() where T : new()
        {
            if (!facets.TryGetValue(typeof(T), out var facet))
            {
                facet = new T();
                facets[typeof(T)] = facet;
            }
            return (T)facet;
        }
    }

    public class Component
    {
        public string ComponentName { get; set; }
        public string ComponentType { get; set; }

        /// <summary>Host side: the attributes set on the component.</summary>
        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

        public void SetComponentAttribute(string name, string value)
        {
            Attributes[name] = value;
        }
    }

    public class Content
    {
        public string ContentId { get; set; }
        public string ContentType { get; set; }
        public long ContentSize { get; set; }
    }
}

// Stand-in for the maker's label printing engine (CylaLia.LabelPrinting.Core), which is outside this
// project: the singleton base and the order file serializer, with only the members that this project calls.
using System;
using System.IO;
using System.Xml.Serialization;

namespace CylaLia.LabelPrinting.Core
{
    public class SingletonBaseClass<T> where T : class, new()
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => new T());

        public static T Instance => instance.Value;
    }
}

namespace CylaLia.LabelPrinting.Core.Tools
{
    /// <summary>Reads the XmlSerializer documents that other programs write as order files.</summary>
    public class Serializer
    {
        public T DeSerializeObject<T>(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }
}

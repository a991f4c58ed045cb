/*
 * Turns an XML string into an object of the requested type with XmlSerializer. The reader ignores
 * DTDs and has no resolver, so no external entities are loaded. Malformed XML, or a root element
 * that does not match the type, makes Deserialize throw InvalidOperationException.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CylaLia.LabelPrintingProxy.API.Utilities
{
    public class Deserializer
    {
        public static T XmlDeserializeFromString<T>(string objectData)
        {
            return (T)XmlDeserializeFromString(objectData, typeof(T));
        }

        public static object XmlDeserializeFromString(string objectData, System.Type type)
        {
            var serializer = new XmlSerializer(type);
            object result;

            using (TextReader reader = new StringReader(objectData))
            using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                result = serializer.Deserialize(xmlReader);
            }

            return result;
        }
    }
}

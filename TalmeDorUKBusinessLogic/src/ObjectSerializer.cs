/*
 * Turns an object of type T into XML text with XmlSerializer and back again; each call builds its
 * own serializer, and SerializeObject's output is the text DeserializeObject reads.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace TalmeDor.UK.BusinessLogic
{
    public class ObjectSerializer<T>
    {
        public T DeserializeObject(string returningData)
        {
            var serializer = new XmlSerializer(typeof(T));
            // With DTD processing prohibited, input that contains a document type declaration
            // throws instead of being read.
            using (StringReader textReader = new StringReader(returningData))
            using (var xmlReader = XmlReader.Create(textReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
            {
                return (T)serializer.Deserialize(xmlReader);
            }
        }

        public string SerializeObject(T returningData)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var stringWriter = new StringWriter())
            {
                serializer.Serialize(stringWriter, returningData);
                return stringWriter.ToString();
            }
        }
    }
}

/*
 * Deep-copies an object by writing it to XML with DataContractSerializer, turning the bytes into a
 * UTF-8 string, and reading that string back with a serializer for the same runtime type. Only
 * data the contract serializer writes is carried into the copy.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace Grassland.Applications
{
    public class EntityCloner
    {
        /// <summary>
        /// Calling clone.GetType() means a null argument throws, and the result is cast back to T.
        /// </summary>
        public static T Clone<T>(T clone)
        {
            var text = Serialize(clone);
            var result = (T)Deserialize(text, clone.GetType());

            return result;
        }


        private static string Serialize(object data)
        {
            MemoryStream writer = new MemoryStream();
            // The writer uses the runtime type, and Deserialize reads with the same runtime type.
            DataContractSerializer serializier = new DataContractSerializer(data.GetType());
            serializier.WriteObject(writer, data);

            string result;
            using (writer)
            {
                writer.Position = 0;
                result = Encoding.UTF8.GetString(writer.ToArray());
            }

            return result;
        }

        private static object Deserialize(string text, System.Type type)
        {
            DataContractSerializer serializier = new DataContractSerializer(type);
            using (System.IO.MemoryStream reader = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(text)))
            {
                return serializier.ReadObject(reader);
            }
        }
    }
}

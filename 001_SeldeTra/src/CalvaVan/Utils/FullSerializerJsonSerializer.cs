/*
 * Puts FullSerializer behind the project's JSON interfaces, writing compact JSON and reading it
 * back through one shared fsSerializer.
 */
using Common.Json;
using FullSerializer;

namespace CalvaVan.Utils
{
    public class FullSerializerJsonSerializer : IJsonSerializer, IJsonDeserializer
    {
        private readonly fsSerializer _serializer;

        public FullSerializerJsonSerializer()
        {
            _serializer = new fsSerializer();
        }

        public string Serialize<T>(T obj)
        {
            // A failed serialization returns this empty string instead of throwing.
            var result = string.Empty;
            fsData data;
            if (_serializer.TrySerialize<T>(obj, out data).Succeeded)
            {
                result = fsJsonPrinter.CompressedJson(data);
            }

            return result;
        }

        public T Deserialize<T>(string json)
        {
            var obj = default(T);
            fsData data = fsJsonParser.Parse(json);
            // Failure is not reported: the caller gets whatever obj holds afterwards, which is
            // default(T) when nothing was filled.
            _serializer.TryDeserialize(data, ref obj);
            return obj;
        }

        public T DeserializeTo<T>(string json, T target)
        {
            // Fills the given object in place; fields missing from the JSON keep their values.
            fsData data = fsJsonParser.Parse(json);
            _serializer.TryDeserialize(data, ref target);
            return target;
        }
    }
}

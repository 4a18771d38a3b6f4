/*
 * Abstracts turning a JSON string into an object of a chosen type.
 */
namespace CalvaVan.Utils
{
    public interface IJsonDeserializer
    {
        T Deserialize<T>(string json);
    }
}

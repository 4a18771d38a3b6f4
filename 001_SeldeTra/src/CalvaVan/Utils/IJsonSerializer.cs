/*
 * Abstracts turning an object of any type into a JSON string.
 */
namespace CalvaVan.Utils
{
    public interface IJsonSerializer
    {
        string Serialize<T>(T obj);
    }
}

namespace Common.Json
{
	/// <summary>
	/// Describes a service object that is able to deserialize JSON data.
	/// </summary>
	public interface IJsonDeserializer
	{
		/// <summary>
		/// Deserializes a JSON string to an appropriate object.
		/// </summary>
		T Deserialize<T>(string json);

		/// <summary>
		/// Deserializes a JSON string into a given target object.
		/// </summary>
		T DeserializeTo<T>(string json, T target);
	}
}

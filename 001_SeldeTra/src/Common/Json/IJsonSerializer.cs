namespace Common.Json
{
	/// <summary>
	/// Describes a service object that is able to serialize data to JSON.
	/// </summary>
	public interface IJsonSerializer
	{
		/// <summary>
		/// Serializes an object to a JSON string representation.
		/// </summary>
		string Serialize<T>(T obj);
	}
}

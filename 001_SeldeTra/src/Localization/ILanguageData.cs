namespace Localization
{
	/// <summary>
	/// An object that provides localized translations.
	/// </summary>
	public interface ILanguageData
	{
		/// <summary>
		/// Gets the localized text by key if it exists, else returns the key.
		/// </summary>
		string this[string key] { get; }

		/// <summary>
		/// Checks whether a translation by the given key exists.
		/// </summary>
		bool ContainsKey(string key);
	}
}

using Common.Content;

namespace Localization
{
	/// <summary>
	/// An object that manages the user's current language preferences.
	/// </summary>
	public interface ILanguagePreference : ICurrentLanguage
	{
		/// <summary>
		/// IsCurrentFallbackLanguage compares the current language against this code.
		/// </summary>
		string FallbackLanguageCode { get; } 

		/// <summary>
		/// Checks whether the current language is the fallback language.
		/// </summary>
		bool IsCurrentFallbackLanguage { get; }

		/// <summary>
		/// Sets the current language to the given language code.
		/// </summary>
		void SetLanguage(string languageCode);
	}
}

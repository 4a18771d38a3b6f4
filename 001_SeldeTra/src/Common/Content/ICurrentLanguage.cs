/*
 * Exposes current and preferred language codes, with one variant for the empty case.
 */
namespace Common.Content
{
	public interface ICurrentLanguage
	{
		string CurrentLanguageCode { get; }
		string CurrentLanguageCodeOrEmpty { get; }
		string PreferredLanguageCode { get; }
	}
}

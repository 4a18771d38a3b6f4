/*
 * Replaces every "{name}" placeholder with the value's text, so "{count} left".WithParam("count",
 * 3) gives "3 left".
 */
using Dalton;

namespace Localization
{
	public static class LocalizedStringExt
	{
	    public static string WithParam(this string input, string param, object value)
	    {
	        return input.Replace("{"+param+"}", value.ToString());
	    }
	}
}

/*
 * Reads the Android device's default Java locale through Unity's JNI bridge and returns it whole
 * or as its language or country part. The methods share no state; each call looks up
 * java.util.Locale.getDefault() afresh.
 */
using UnityEngine;

namespace Temple.Mobile
{
    /// <summary>
    /// 安卓机型语言环境获取接口实现类
    /// </summary>
    public static class DeviceLocale
    {
        /// <summary>
        /// 获取完整机型语言环境标识
        /// </summary>
        public static string GetLocaleIdentifier()
        {
            AndroidJavaClass localeClass = new AndroidJavaClass("java/util/Locale");
            AndroidJavaObject localeObject = localeClass.CallStatic<AndroidJavaObject>("getDefault");
            // Java's Locale.toString joins language and country with an underscore, so a US
            // English device gives "en_US".
            return localeObject.Call<string>("toString");
        }

        /// <summary>
        /// 获取国家/地区标识
        /// </summary>
        public static string GetCountryCode()
        {
            AndroidJavaClass localeClass = new AndroidJavaClass("java/util/Locale");
            AndroidJavaObject localeObject = localeClass.CallStatic<AndroidJavaObject>("getDefault");
            // Java returns an empty string when the default locale has no country.
            return localeObject.Call<string>("getCountry");
        }

        /// <summary>
        /// 获取语言标识
        /// </summary>
        public static string GetLanguageCode()
        {
            AndroidJavaClass localeClass = new AndroidJavaClass("java/util/Locale");
            AndroidJavaObject localeObject = localeClass.CallStatic<AndroidJavaObject>("getDefault");
            // For the "en_US" locale this gives "en".
            return localeObject.Call<string>("getLanguage");
        }

        public static string GetPreferredLanguageIdentifier()
        {
            // Returns the same full identifier as GetLocaleIdentifier.
            return GetLocaleIdentifier();
        }
    }
}

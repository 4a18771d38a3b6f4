// Stand-in for FullSerializer (JSON serializer): fsSerializer, fsData, fsResult, fsJsonParser and fsJsonPrinter
// as the game calls them, handing the work to Newtonsoft.Json. Like FullSerializer it writes enums by name and
// skips properties that cannot be set.
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace FullSerializer
{
    public sealed class fsData
    {
        internal readonly JToken Token;

        internal fsData(JToken token)
        {
            Token = token ?? JValue.CreateNull();
        }
    }

    /// <summary>
    /// Only Succeeded is exposed, and the stored exception is never surfaced. FullSerializer's own
    /// fsResult also offers Failed, its messages and warnings, AsException and AssertSuccess.
    /// </summary>
    public struct fsResult
    {
        private readonly Exception _error;

        internal fsResult(Exception error)
        {
            _error = error;
        }

        public bool Succeeded
        {
            get { return _error == null; }
        }
    }

    public class fsSerializer
    {
        private class MemberResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member is PropertyInfo && !property.Writable)
                {
                    property.Ignored = true;
                }

                return property;
            }
        }

        private readonly JsonSerializer _json = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new MemberResolver(),
            Converters = { new StringEnumConverter() },
            NullValueHandling = NullValueHandling.Include
        });

        public fsResult TrySerialize<T>(T instance, out fsData data)
        {
            try
            {
                data = new fsData(instance == null ? JValue.CreateNull() : JToken.FromObject(instance, _json));
                return new fsResult(null);
            }
            catch (Exception ex)
            {
                data = null;
                return new fsResult(ex);
            }
        }

        // Fills an existing object in place when there is one, as FullSerializer does; otherwise creates it.
        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            try
            {
                if (instance != null && !(instance is string) && data.Token is JObject && !typeof(T).IsValueType)
                {
                    using (var reader = data.Token.CreateReader())
                    {
                        _json.Populate(reader, instance);
                    }
                }
                else
                {
                    instance = data.Token.ToObject<T>(_json);
                }

                return new fsResult(null);
            }
            catch (Exception ex)
            {
                return new fsResult(ex);
            }
        }
    }

    public static class fsJsonParser
    {
        public static fsData Parse(string input)
        {
            return new fsData(JToken.Parse(input));
        }
    }

    public static class fsJsonPrinter
    {
        public static string CompressedJson(fsData data)
        {
            return data.Token.ToString(Formatting.None);
        }
    }
}

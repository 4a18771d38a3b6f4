using System.IO;
using Common.Json;
using Dalton;
using UnityEngine;
using Zenject;

namespace Common.User
{
    /// <summary>
    /// Keeps the signed-in account's local data: one JSON file per id (e.g. "cooldowns.json") in
    /// that account's folder under persistentDataPath/profiles. With nobody signed in there is no
    /// profile: reads find nothing and writes are dropped.
    /// </summary>
    public class ProfileManager
    {
        private readonly DaltonService _daltonService;
        private readonly IJsonSerializer _serializer;
        private readonly IJsonDeserializer _deserializer;

        [Inject]
        public ProfileManager(DaltonService daltonService, IJsonSerializer serializer, IJsonDeserializer deserializer)
        {
            _daltonService = daltonService;
            _serializer = serializer;
            _deserializer = deserializer;
        }

        /// <summary>
        /// Null when the profile holds no file with this id.
        /// </summary>
        public T ReadFromProfile<T>(string id) where T : class
        {
            var path = GetPath(id);
            return path != null && File.Exists(path) ? _deserializer.Deserialize<T>(File.ReadAllText(path)) : null;
        }

        public void WriteToProfile<T>(T vo, string id)
        {
            var path = GetPath(id);
            if (path == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, _serializer.Serialize(vo));
        }

        private string GetPath(string id)
        {
            var user = _daltonService.Username;
            return string.IsNullOrEmpty(user) ? null : Path.Combine(Application.persistentDataPath, "profiles", user, id);
        }
    }
}

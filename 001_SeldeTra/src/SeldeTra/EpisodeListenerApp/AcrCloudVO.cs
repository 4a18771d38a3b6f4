/*
 * Data shape for the JSON reply of an ACRCloud recognition, read by AcrCloudListener.OnResult
 * through IJsonDeserializer. Of these fields, that method reads only status.msg and the acrid and
 * count of metadata.custom_files. The property names use the reply's snake_case keys so they bind
 * directly.
 */
using System.Collections.Generic;

namespace SeldeTra.EpisodeListenerApp
{
    public class AcrCloudVO
    {
        public class Status
        {
            public string msg { get; set; }
            public int code { get; set; }
            public string version { get; set; }
        }

        public class CustomFile
        {
            public string bucket_id { get; set; }
            public int play_offset_ms { get; set; }
            public string duration_ms { get; set; }
            public string acrid { get; set; }
            public string audio_id { get; set; }
            public string title { get; set; }
        }

        public class Metadata
        {
            public string timestamp_utc { get; set; }
            public List<CustomFile> custom_files { get; set; }
        }

        public Status status { get; set; }
        public Metadata metadata { get; set; }
        public int result_type { get; set; }
    }
}

/*
 * Data shape that the audio recognition listener deserializes JSON results into. It holds a status
 * whose msg is checked for "Success", and metadata listing matched custom files; the acrid of the
 * single match becomes the result.
 */
using System.Collections.Generic;

public class AcrCloudVO
{
	public Status status { get; set; }

	public Metadata metadata { get; set; }

	public int result_type { get; set; }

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
}

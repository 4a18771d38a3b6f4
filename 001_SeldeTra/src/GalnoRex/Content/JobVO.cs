/*
 * Serializable content record for a job: its image, quest giver, reward list and ordered tasks,
 * each task naming a type, the content item or map location it targets, and display text. A task's
 * dialogues are played when that task completes, its hint becomes the step description in the
 * progress panel, and its icon decides whether the action objective is shown.
 */
using System.Collections.Generic;

namespace GalnoRex.Content
{
	[System.Serializable]
	public class JobVO : ContentItem
	{
		public enum JobTaskType
		{
			/// <summary>
			/// The value names are lowercase with underscores, unlike usual C# enum names.
			/// </summary>
			view_sword,
			read_character_bio,
			visit_map_location,
			explore_map_location,
			find_map_location_item,
			watch_vlog,
			watch_cyoa
		}

		[System.Serializable]
		public class Location
		{
			/// <summary>
			/// Each coordinate is stored as a list of strings rather than a number.
			/// </summary>
			public uint id;
			public List<string> lat;
			public List<string> lon;
			public uint radius;

			public override string ToString()
			{
				return string.Format("[Location: id={0}, lat={1}, lon={2}, radius={3}]", id, lat, lon, radius);
			}
		}

		[System.Serializable]
		public class Task
		{
			/// <summary>
			/// When this is null or empty, StepActionView leaves its image and label unchanged.
			/// </summary>
			public string job_task_icon;
			public JobTaskType type;
			/// <summary>
			/// The sword, character, map item, vlog or episode the task asks for.
			/// </summary>
			public uint content_item_id;
			public uint map_location_id;
			/// <summary>
			/// Where a map item sits in the street view, and whether it stays put there.
			/// </summary>
			public bool static_item;
			public float position_x;
			public float position_y;
			public string name;
			public string hint;
			public string location;
			public string collect_item;
			public string job_task_item;
			/// <summary>
			/// These are shown in order when the task completes. An empty list skips straight to
			/// the notification.
			/// </summary>
			public List<DialogueVO> dialogues;

			public override string ToString()
			{
				return string.Format("[Task: job_task_icon={0}, type={1}, name={2}, location={3}, collect_item={4}, job_task_item={5}, dialogues={6}]", job_task_icon, type, name, location, collect_item, job_task_item, dialogues);
			}
		}

		public string image;
		public uint questGiver;
		public bool available_in_tutorial;
		public List<RewardVO> rewards;
		public List<Task> tasks;

		public override string ToString()
		{
			return string.Format("[Job: id={0}, name={1}, description={2}, questGiver={3}, rewards={4}, tasks={5}]", id, name, description, questGiver, rewards, tasks);
		}
	}

}

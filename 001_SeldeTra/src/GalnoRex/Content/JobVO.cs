using System.Collections.Generic;

namespace GalnoRex.Content
{
	/// <summary>
	/// Serializable content data for one job; field names match the serialized keys, which is why
	/// they use snake case.
	/// </summary>
	[System.Serializable]
	public class JobVO
	{
		[System.Serializable]
		public class Location
		{
			public uint id;
			/// <summary>
			/// Coordinates are kept as lists of strings, not numbers.
			/// </summary>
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
			public string job_task_icon;
			public string job_task_type;
			public string name;
			public string hint;
			public string location;
			public string collect_item;
			public string job_task_item;
			/// <summary>
			/// Shown by PlayerJobMessageShower after this task is completed; empty means no
			/// dialogue.
			/// </summary>
			public List<DialogueVO> dialogues;

			public override string ToString()
			{
				return string.Format("[Task: job_task_icon={0}, job_task_type={1}, name={2}, location={3}, collect_item={4}, job_task_item={5}, dialogues={6}]", job_task_icon, job_task_type, name, location, collect_item, job_task_item, dialogues);
			}
		}

		public uint id;
		public string name;
		public string description;
		public string quest_giver;
		public List<RewardVO> reward;
		public List<Task> tasks;

		public override string ToString()
		{
			return string.Format("[Job: id={0}, name={1}, description={2}, quest_giver={3}, reward={4}, tasks={5}]", id, name, description, quest_giver, reward, tasks);
		}
	}

}

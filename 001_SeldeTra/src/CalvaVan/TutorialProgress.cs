/*
 * Keeps how far the player has got in each tutorial sequence, as a step number keyed by the
 * sequence's id. The record is read once from the profile entry "tutorialprogress.json" at
 * construction and written back whole after every change. A sequence with no entry reads as step
 * 0.
 */
using System;
using System.Collections.Generic;
using Common.User;
using SeldeTra.Tutorial;
using Zenject;

namespace SeldeTra.Tutorial
{
	public sealed class TutorialProgress : IDisposable
	{
		private const string _profileId = "tutorialprogress.json";
		private readonly ProfileManager _profileManager;
		private TutorialProgressVO _vo;
		
		[Inject]
		public TutorialProgress(ProfileManager profileManager)
		{
			_profileManager = profileManager;
			// A null read falls back to an empty record, so _vo is never null afterwards.
			_vo = _profileManager.ReadFromProfile<TutorialProgressVO>(_profileId) ?? new TutorialProgressVO();
		}
		
		public void Dispose()
		{
		}
		
		public void ResetStats()
		{
			_vo = new TutorialProgressVO();
			SaveStats();
		}

		public int GetProgress(ITutorialSequence sequence)
		{
			var id = sequence.GetId();
			return _vo.steps.ContainsKey(id) ? _vo.steps[id] : 0;
		}

		public void SetProgress(ITutorialSequence sequence, int step)
		{
			var id = sequence.GetId();
			_vo.steps[id] = step;
			SaveStats();
		}

		private void SaveStats()
		{
			_profileManager.WriteToProfile(_vo, _profileId);
		}
	}

	public class TutorialProgressVO
	{
		public TutorialProgressVO()
		{
			steps = new Dictionary<string, int>();
		}
		
		public Dictionary<string, int> steps { get; set; }
	}
}

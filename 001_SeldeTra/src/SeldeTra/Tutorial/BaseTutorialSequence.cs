/*
 * Base for tutorial sequences built from an ordered list of step functions, each returning a
 * promise. A subclass fills _sequenceSteps in its constructor. Start resumes at the step index
 * stored in TutorialProgress for this sequence, and each resolved step increments that index and
 * starts the next, until the overall promise resolves. Steps use GetStepPromise so that Stop can
 * reject whatever is still pending; rejected steps do not advance the stored index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Repositories;
using CalvaVan.Utils;
using RSG;
using UnityEngine;
using Zenject;

namespace SeldeTra.Tutorial
{
	public abstract class BaseTutorialSequence : ITutorialSequence
	{
		protected QuavaVioDidLaunchSignal _quavaVioDidLaunchSignal;
		/// <summary>
		/// Set by each subclass constructor; Start and IsComplete read its Count, so it must not be
		/// empty-null by then.
		/// </summary>
		protected List<Func<IPromise>> _sequenceSteps;

		private CharacterMessageController _characterMessageController;
		private TutorialDialogueRepository _tutorialDialogueRepository;
		private TutorialProgress _tutorialProgress;
		private Promise _progressPromise;
		public bool IsStopped { get; private set; }
		/// <summary>
		/// Pending promises of the running step; each one removes itself when settled.
		/// </summary>
		private HashSet<IRejectable> _currentStepPromises;

		[Inject]
		private void Construct(QuavaVioDidLaunchSignal quavaVioDidLaunchSignal, CharacterMessageController characterMessageController, TutorialDialogueRepository tutorialDialogueRepository, TutorialProgress tutorialProgress)
		{
			_quavaVioDidLaunchSignal = quavaVioDidLaunchSignal;
			_characterMessageController = characterMessageController;
			_tutorialDialogueRepository = tutorialDialogueRepository;
			_tutorialProgress = tutorialProgress;
			_currentStepPromises = new HashSet<IRejectable>();
		}

		public virtual IPromise Start()
		{
			IsStopped = false;
			var stepCount = _sequenceSteps.Count;
			// Clamps a stored index that is beyond the list. With 2 steps and a stored 5,
			// currentStep is 2, so Start returns an already resolved promise.
			var currentStep = Mathf.Min(_tutorialProgress.GetProgress(this), stepCount);

			if (currentStep >= stepCount)
			{
				return Promise.Resolved();
			}

			_progressPromise = new Promise();
			// Logs a rejection of the overall promise instead of leaving it unhandled.
			_progressPromise.Catch(ex => { Debug.Log("Tutorial cancelled"); });
			_progressPromise.Done();

			StartStep(currentStep);

			return _progressPromise;
		}

		public void Stop()
		{
			CancelCurrentStep();
			IsStopped = true;
		}

		public bool IsComplete()
		{
			return _tutorialProgress.GetProgress(this) >= _sequenceSteps.Count;
		}

		public string GetId()
		{
			return GetType().Name;
		}

		protected Promise GetStepPromise()
		{
			var p = new Promise();
			p.Finally(() => _currentStepPromises.Remove(p));
			_currentStepPromises.Add(p);
			return p;
		}

		protected Promise<T> GetStepPromise<T>()
		{
			var p = new Promise<T>();
			p.Finally(() => _currentStepPromises.Remove(p));
			_currentStepPromises.Add(p);
			return p;
		}

		protected IPromise WaitForAppLaunched(SeldeTraSettings app)
		{
			var p = GetStepPromise();
			Action<SeldeTraSettings> act = launchedApp =>
			{
				if (app == launchedApp) p.Resolve();
			};
			_quavaVioDidLaunchSignal.Event += act;
			// Unsubscribes when the promise settles, whether by resolution or by cancellation from
			// Stop.
			p.Finally(() => { if (_quavaVioDidLaunchSignal != null) _quavaVioDidLaunchSignal.Event -= act; });
			return p;
		}

		protected IPromise ShowDialogue(string tag)
		{
			var dialogues = _tutorialDialogueRepository.GetDialogueForTag(tag);
			// A missing or empty dialogue list resolves at once, so the step completes without
			// showing anything.
			return dialogues == null || !dialogues.Any() ? Promise.Resolved() : _characterMessageController.ShowDialogues(dialogues);
		}

		private void CompleteStep()
		{
			// Advances from the stored value, not a local counter, so progress survives restarts
			// and Start can resume there.
			var step = _tutorialProgress.GetProgress(this) + 1;
			_tutorialProgress.SetProgress(this, step);

			if (IsComplete())
			{
				_progressPromise.Resolve();
			}
			else
			{
				StartStep(step);
			}
		}

		private void StartStep(int step)
		{
			var stepPromise = _sequenceSteps[step]();
			stepPromise.Catch(ex => { Debug.Log("Cancelled tutorial step " + GetType().Name); });

			// CompleteStep runs only on resolution; a cancelled step leaves the stored index
			// unchanged, so the next Start repeats it.
			stepPromise.Done(CompleteStep);
		}

		private void CancelCurrentStep()
		{
			var e = new Exception("Cancelled tutorial " + GetType().Name);
			// Iterates over a copy because each Reject runs that promise's Finally, which removes
			// it from the set during the loop.
			foreach (var promise in _currentStepPromises.ToArray())
			{
				promise.Reject(e);
			}
				
			_currentStepPromises.Clear();
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVan.Utils;
using Common.Content;
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace SeldeTra
{
	/// <summary>
	/// Shows character dialogues in the character message scene, loaded on top of the open scenes.
	/// The scene's view shows one dialogue at a time and asks for the next as the player moves on.
	/// </summary>
	public sealed class CharacterMessageController
	{
		private readonly SceneLoader _sceneLoader;
		private readonly AppSettings _appSettings;

		/// <summary>
		/// Dialogues still to show, in call order; the last one of each call carries that call's
		/// promise.
		/// </summary>
		private readonly Queue<KeyValuePair<Dialogue, Promise>> _dialogues = new Queue<KeyValuePair<Dialogue, Promise>>();

		public event Action<Dialogue> OnDialogue = (d) => { };

		[Inject]
		public CharacterMessageController(SceneLoader sceneLoader, AppSettings appSettings)
		{
			_sceneLoader = sceneLoader;
			_appSettings = appSettings;
		}

		/// <summary>
		/// Resolves when the last of these dialogues has been dismissed. Dialogues asked for while
		/// others show are shown after them.
		/// </summary>
		public IPromise ShowDialogues(IEnumerable<Dialogue> dialogues)
		{
			var list = dialogues.ToList();
			if (!list.Any())
			{
				return Promise.Resolved();
			}

			var promise = new Promise();
			for (var i = 0; i < list.Count; i++)
			{
				_dialogues.Enqueue(new KeyValuePair<Dialogue, Promise>(list[i], i == list.Count - 1 ? promise : null));
			}

			// Loaded again if an app launch has unloaded it; the loader joins a load still running.
			if (!SceneManager.GetSceneByName(_appSettings.CharacterMessageScene).isLoaded)
			{
				_sceneLoader.LoadScene(_appSettings.CharacterMessageScene, LoadSceneMode.Additive).Done();
			}
			return promise;
		}

		/// <summary>
		/// Called by the scene's view once it listens: shows the first dialogue.
		/// </summary>
		public void StartShowingDialogues()
		{
			if (_dialogues.Any())
			{
				ShowDialogue(_dialogues.Peek().Key);
			}
		}

		/// <summary>
		/// The shown dialogue is dismissed: the promise of its call resolves if it was the call's
		/// last, then the next one shows. Returns false and unloads the scene when none is left.
		/// </summary>
		public bool TriggerNextDialogue()
		{
			var dismissed = _dialogues.Dequeue();
			// Runs the caller's next steps first, so dialogues they ask for at once keep the scene.
			if (dismissed.Value != null)
			{
				dismissed.Value.Resolve();
			}

			if (_dialogues.Any())
			{
				ShowDialogue(_dialogues.Peek().Key);
				return true;
			}

			SceneManager.UnloadScene(_appSettings.CharacterMessageScene);
			return false;
		}

		private void ShowDialogue(Dialogue dialogue)
		{
			Debug.LogFormat("Character {0}: {1}", dialogue.CharacterId, dialogue.Text);
			OnDialogue(dialogue);
		}
	}
}

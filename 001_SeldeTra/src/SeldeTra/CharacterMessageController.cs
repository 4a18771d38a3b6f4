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
	/// </summary>
	public sealed class CharacterMessageController
	{
		private readonly SceneLoader _sceneLoader;
		private readonly AppSettings _appSettings;

		[Inject]
		public CharacterMessageController(SceneLoader sceneLoader, AppSettings appSettings)
		{
			_sceneLoader = sceneLoader;
			_appSettings = appSettings;
		}

		/// <summary>
		/// Resolves when every dialogue has been shown and the scene is unloaded again.
		/// </summary>
		public IPromise ShowDialogues(IEnumerable<Dialogue> dialogues)
		{
			var list = dialogues.ToList();
			return _sceneLoader.LoadScene(_appSettings.CharacterMessageScene, LoadSceneMode.Additive)
				.Then(() =>
				{
					foreach (var dialogue in list)
						Debug.LogFormat("Character {0}: {1}", dialogue.CharacterId, dialogue.Text);
					SceneManager.UnloadScene(_appSettings.CharacterMessageScene);
				});
		}
	}
}

/*
 * Unity asset installer that applies six optional settings overrides to the Zenject container.
 * Each serialized entry rebinds its settings type to its stored instance only when that entry's
 * Override flag is set. Entries left unflagged make no change to the container, so they keep
 * whatever binding other installers provide.
 */
using Zenject;
using UnityEngine;

namespace Common
{
	[CreateAssetMenu(fileName = "SettingsOverrideInstaller", menuName = "Installers/SettingsOverrideInstaller")]
	public class SettingsOverrideInstaller : ScriptableObjectInstaller
	{
		[SerializeField] private TermsSettingsOverride _termsAndConditionsSettings;
		[SerializeField] private BrowserSettingsOverride _browserSettings;
		[SerializeField] private RewardSettingsOverride _rewardSettings;
		[SerializeField] private LoginSettingsOverride _loginSettings;
		[SerializeField] private ImageSpinnerSettingsOverride _imageDownloadSpinnerSettings;
		[SerializeField] private TextureDownloaderSettingsOverride _textureDownloaderSettings;

		public override void InstallBindings()
		{
			// Rebind removes any binding for the type that was installed earlier before it binds
			// Settings, so an enabled override replaces that earlier binding.
			_termsAndConditionsSettings.OptionalRebind(Container);
			_browserSettings.OptionalRebind(Container);
			_rewardSettings.OptionalRebind(Container);
			_loginSettings.OptionalRebind(Container);
			_imageDownloadSpinnerSettings.OptionalRebind(Container);
			_textureDownloaderSettings.OptionalRebind(Container);
		}
	}
}

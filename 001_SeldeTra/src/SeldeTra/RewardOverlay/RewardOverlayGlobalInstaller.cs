using CalvaVan.Utils;
using Common.RewardOverlay;
using UnityEngine;
using Zenject;

namespace SeldeTra.RewardOverlay {
	/// <summary>
	/// These can be reused in other scenes without creating multiple instances of the EventFactories
	/// </summary>
	[CreateAssetMenu(fileName = "RewardOverlayGlobalInstaller", menuName = "Installers/RewardOverlayGlobalInstaller")]
	public class RewardOverlayGlobalInstaller : ScriptableObjectInstaller {
		public override void InstallBindings() {
			// NonLazy builds the controller at install time so its constructor subscribes to the
			// app-start and logout signals before either can fire.
			Container.BindAllAsSingle<RewardController>().NonLazy();
		}
	}
}

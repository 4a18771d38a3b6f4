/*
 * Registers SyncDownloader through the BindAllAsSingle helper, created eagerly by NonLazy.
 * PreCacheDownloader is supplied only where SyncDownloader asks for an
 * IAssetDownloader<Texture2D>.
 */
using UnityEngine;
using Zenject;
using Common.Download;
using CalvaVan.Utils;

namespace SeldeTra {
    [CreateAssetMenu(fileName = "QuavaVioGlobalInstaller", menuName = "Installers/QuavaVioGlobalInstaller")]
    public class QuavaVioGlobalInstaller : ScriptableObjectInstaller {
        public override void InstallBindings() {
            Container.BindAllAsSingle<Shared.SyncDownloader>().NonLazy();
            Container.Bind<IAssetDownloader<Texture2D>>().To<PreCacheDownloader>()
                .WhenInjectedInto<Shared.SyncDownloader>();
        }
    }
}

/*
 * Asset installer that binds IHelpshiftSdk to HelpshiftAdapter as a single, so every injection
 * shares one adapter.
 */
using Helpshift;
using HelpshiftUtils;
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "HelpshiftInstaller", menuName = "Installers/HelpshiftInstaller")]
public class HelpshiftInstaller : ScriptableObjectInstaller {
    public override void InstallBindings() {
        Container.Bind<IHelpshiftSdk>()
            .To<HelpshiftAdapter>()
            .AsSingle();
    }
}

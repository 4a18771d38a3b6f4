/*
 * Installs AdController and Kochava as single instances created from prefabs under fixed object
 * names, plus AnalyticsController. NonLazy on each binding makes the container create them at
 * install time rather than on first injection.
 */
using UnityEngine;
using Zenject;
using Miteza;
using Miteza.Analytics;
using CalvaVan.Utils;

namespace Miteza
{
[CreateAssetMenu(fileName = "MitezaInstaller", menuName = "Installers/MitezaInstaller")]
public class MitezaInstaller : ScriptableObjectInstaller
{
    [SerializeField]
    AdController _adController;
    [SerializeField]
    Kochava _kochava;
    public override void InstallBindings()
    {
        Container.Bind<AdController>().FromPrefab(_adController).WithGameObjectName("[AdController]").AsSingle().NonLazy();
        Container.Bind<Kochava>().FromPrefab(_kochava).WithGameObjectName("_Kochava Analytics").AsSingle().NonLazy();
        Container.BindAllAsSingle<AnalyticsController>().NonLazy();
  }
}
}

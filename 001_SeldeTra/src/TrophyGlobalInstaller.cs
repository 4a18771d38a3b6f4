/*
 * Asset-based Zenject installer for the trophy and achievement systems. It binds the completion
 * signals with their triggers and makes the repositories, TrophyCondition and both controllers
 * singletons. These are created as soon as the container is built, not on first request.
 */
using Common.Repositories;
using Common.Signals;
using SeldeTra;
using SeldeTra.Achievements;
using SeldeTra.TrophiesApp;
using UnityEngine;
using Zenject;
using CalvaVan.Utils;

[CreateAssetMenu(fileName = "TrophyGlobalInstaller", menuName = "Installers/TrophyGlobalInstaller")]
public class TrophyGlobalInstaller : ScriptableObjectInstaller
{
    public override void InstallBindings()
    {
        Container.BindSignal<TrophyCompleteSignal>();
        Container.BindTrigger<TrophyCompleteSignal.Trigger>();
        Container.Bind<TrophyRepository>().AsSingle().NonLazy();
        Container.BindAllAsSingle<TrophyCondition>().NonLazy();
        Container.BindAllAsSingle<TrophyController>().NonLazy();

        Container.BindSignal<AchievementCompleteSignal>();
        Container.BindTrigger<AchievementCompleteSignal.Trigger>();
        Container.Bind<AchievementRepository>().AsSingle().NonLazy();
        Container.BindAllAsSingle<AchievementController>().NonLazy();
    }
}

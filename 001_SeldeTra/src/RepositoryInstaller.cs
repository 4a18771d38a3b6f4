/*
 * Registers the game's data repositories as single shared instances in a ScriptableObject-based
 * Zenject installer. NonLazy creates these instances when the container starts, not on first
 * request. MapLocationRepository and MapLocationItemRepository are the ones the map views receive
 * through injection.
 */
using SeldeTra.Tutorial;
using Common.Repositories;
using CalvaVan.Utils;
using Zenject;

public class RepositoryInstaller : ScriptableObjectInstaller
{
    public override void InstallBindings()
    {
        Container.Bind<SwordRepository>().AsSingle().NonLazy();
        Container.BindAllAsSingle<MapLocationRepository>().NonLazy();
        Container.Bind<CharacterRepository>().AsSingle().NonLazy();
        Container.BindAllAsSingle<RewardCollectionRepository>().NonLazy();
        Container.BindAllAsSingle<RewardCollectionUpgradeRepository>().NonLazy();
        Container.BindAllAsSingle<RewardCollectionSkinRepository>().NonLazy();
        Container.BindAllAsSingle<DailyRewardRepository>().NonLazy();
        Container.Bind<PlayerJobRepository>().AsSingle().NonLazy();
        Container.Bind<AdventureJobRepository>().AsSingle().NonLazy();
        Container.Bind<CommunityGameRepository>().AsSingle().NonLazy();
        Container.Bind<VideoRepository>().AsSingle().NonLazy();
        Container.BindAllAsSingle<VlogRepository>().NonLazy();
        Container.BindAllAsSingle<AcrEpisodeRepository>().NonLazy();
        Container.Bind<TutorialVideoRepository>().AsSingle().NonLazy();
        // This is the only binding here without NonLazy, so its repository is built the first time
        // something requests it.
        Container.Bind<TutorialDialogueRepository>().AsSingle();
        Container.Bind<GamesRepository>().AsSingle().NonLazy();
        Container.BindAllAsSingle<MapLocationItemRepository>().NonLazy();
    }
}

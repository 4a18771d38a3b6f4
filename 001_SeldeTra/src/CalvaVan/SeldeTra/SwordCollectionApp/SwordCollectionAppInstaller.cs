/*
 * Sets up the sword collection scene's injection: the main view instance that rows and pages can
 * receive, and two factories that instantiate list-row prefabs for a given sword or achievement.
 */
using Common.Content;
using SeldeTra.Achievements;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.SwordCollectionApp
{
    /// <summary>
    /// Binds the sword collection scene's main view and the prefab factories of its lists.
    /// </summary>
    public class SwordCollectionAppInstaller : MonoInstaller
    {
        [SerializeField] private SwordCollectionMainView _mainView;
        [SerializeField] private SwordListItemView _swordListItemView;
        [SerializeField] private AchievementItemView _achievementItemView;

        public override void InstallBindings()
        {
            Container.BindInstance(_mainView);
            // FromPrefab clones the row prefab on each Create call and passes the Sword to the
            // clone's Construct.
            Container.BindFactory<Sword, SwordListItemView, SwordListItemView.Factory>().FromPrefab(_swordListItemView);
            Container.BindFactory<Achievement, AchievementItemView, AchievementItemView.Factory>().FromPrefab(_achievementItemView);
        }
    }
}

/*
 * Registers Zenject factories that build the episode item, vlog item and episode reward views from
 * prefabs, each receiving its data as factory arguments.
 */
using UnityEngine;
using Zenject;

namespace SeldeTra.VideosApp
{
    public class VideosInstaller : MonoInstaller
    {
        [SerializeField]
        private EpisodeListItemView _episodeListItem;

        [SerializeField]
        private VlogListItemView _vlogListItem;

        [SerializeField]
        private EpisodeReward _episodeReward;

        public override void InstallBindings()
        {
            Container.BindFactory<Common.Content.EpisodeVideo, EpisodeListItemView, EpisodeListItemView.Factory>().FromPrefab(_episodeListItem);
            Container.BindFactory<Common.Content.VlogVideo, VlogListItemView, VlogListItemView.Factory>().FromPrefab(_vlogListItem);   
            // The reward factory takes a uint and then a RewardCombination, in that order, to
            // produce an EpisodeReward.
            Container.BindFactory<uint, GalnoRex.Content.VideoVO.RewardCombination, EpisodeReward, EpisodeReward.Factory>().FromPrefab(_episodeReward);
        }
    }
}

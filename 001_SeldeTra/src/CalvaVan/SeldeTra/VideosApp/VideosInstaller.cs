/*
 * Registers Zenject factories for episode rows, vlog rows and reward icons, each of which
 * instantiates its serialized prefab. The arguments given to a factory's Create become the
 * injected parameters of that prefab's Construct.
 */
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.VideosApp
{
	public class VideosInstaller : MonoInstaller
	{
		[SerializeField] private EpisodeListItemView _episodeListItem;
		[SerializeField] private VlogListItemView _vlogListItem;
		[SerializeField] private EpisodeReward _episodeReward;
		
		public override void InstallBindings()
		{
			Container.BindFactory<EpisodeVideo, EpisodeListItemView, EpisodeListItemView.Factory>().FromPrefab(_episodeListItem);
			Container.BindFactory<VlogVideo, VlogListItemView, VlogListItemView.Factory>().FromPrefab(_vlogListItem);
			// The uint is the video id, which EpisodeReward uses to look up whether a combination
			// was rewarded.
			Container.BindFactory<uint, GalnoRex.Content.VideoVO.RewardCombination, EpisodeReward, EpisodeReward.Factory>().FromPrefab(_episodeReward);
		}
	}
}

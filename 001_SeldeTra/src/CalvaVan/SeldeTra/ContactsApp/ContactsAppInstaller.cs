/*
 * Binds the contacts app scene for Zenject. The main and chat detail views are bound as the
 * scene's instances, and one ConversationRepository is shared. Each list item, chat bubble,
 * episode row, reward, related-contact and polaroid view gets a prefab-backed factory. In each
 * factory binding, the generic parameters before the view type are the runtime arguments that
 * Create takes, and they are injected into the new prefab instance.
 */
using SeldeTra.VideosApp;
using GalnoRex.Content;
using Zenject;
using UnityEngine;

namespace SeldeTra.ContactsApp
{
    public class ContactsAppInstaller : MonoInstaller
    {
        [SerializeField] ContactsMainView _mainView;
        [SerializeField] ChatDetailView _chatDetailView;

        [SerializeField] private ContactListItemView _contactListItemView;
        [SerializeField] private ChatListItemView _chatListItemView;
        [SerializeField] private ChatMessageBubbleView _userChatMessageView;
        [SerializeField] private ChatMessageBubbleView _botChatMessageView;
        [SerializeField] private EpisodeListItemView _episodeListItemView;
        [SerializeField] private EpisodeReward _episodeReward;

        [SerializeField] private ContactRelatedView _contactRelatedView;
        [SerializeField] private ContactPolaroidView _contactPolaroidView;

        #region MonoInstaller Implementation
        public override void InstallBindings()
        {
            // Screen instances
            Container.BindInstance(_mainView);
            Container.BindInstance(_chatDetailView);

            // AsSingle with BindAllInterfacesAndSelf makes one repository instance answer requests
            // for the class itself and for every interface it implements.
            Container.BindAllInterfacesAndSelf<Common.ConversationRepository>().To<Common.ConversationRepository>().AsSingle();

            // ContactListItemView.Factory.Create(character) instantiates this prefab and injects
            // the character into the view's Construct.
            Container.BindFactory<Common.Content.Character, ContactListItemView, ContactListItemView.Factory>().FromPrefab(_contactListItemView);
            Container.BindFactory<Conversation, ChatListItemView, ChatListItemView.Factory>().FromPrefab(_chatListItemView);
            // The user and bot message factories both take a message, but each uses its own bubble
            // prefab.
            Container.BindFactory<Conversation.Message, UserChatMessageView, UserChatMessageView.Factory>().FromPrefab(_userChatMessageView);
            Container.BindFactory<Conversation.Message, BotChatMessageView, BotChatMessageView.Factory>().FromPrefab(_botChatMessageView);
            Container.BindFactory<Common.Content.EpisodeVideo, EpisodeListItemView, EpisodeListItemView.Factory>().FromPrefab(_episodeListItemView);
            // This factory takes two runtime arguments, a uint and a reward combination, in that
            // order.
            Container.BindFactory<uint, VideoVO.RewardCombination, EpisodeReward, EpisodeReward.Factory>().FromPrefab(_episodeReward);

            Container.BindFactory<Common.Content.Character, ContactRelatedView, ContactRelatedView.Factory>().FromPrefab(_contactRelatedView);
            // The polaroid factory takes no runtime arguments; its image URL is set after
            // creation.
            Container.BindFactory<ContactPolaroidView, ContactPolaroidView.Factory>().FromPrefab(_contactPolaroidView);
        }
        #endregion
    }
}

/*
 * Builds sample conversations for every character the player has unlocked, filled from a fixed
 * list of lines rather than from content. The list is built once, in the constructor, from
 * whatever characters CharacterRepository holds at that moment. If that content has not arrived
 * yet, no conversations are made, since nothing else rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;
using Common.Content;
using Common.Repositories;
using Common.User;
using SeldeTra.ContactsApp;

namespace Common
{
    public sealed class ConversationRepository
    {
        private CharacterRepository _characterRepository;
        private Common.User.PlayerController _playerController;

        private System.Collections.Generic.HashSet<Conversation> _conversations = new System.Collections.Generic.HashSet<Conversation>();

        [Zenject.Inject]
        public ConversationRepository(CharacterRepository characterRepository, Common.User.PlayerController playerController)
        {
            _characterRepository = characterRepository;
            _playerController   = playerController;
            UpdateList();
        }

        private void UpdateList()
        {
            _conversations.Clear();
            string[] messages = new string[]
            {
                "hi!", "what?", "no!", "really?", "how is it going?", "everything is going to be just fine, don't worry about it. I am just going to need more lines to say and then I can check if this speech bubble is actually scaling correctly."
            };
            var charList = _characterRepository.GetAllCharacters().Where(c => _playerController.IsItemUnlocked(c));
            foreach (var character in charList)
            {
                // Each conversation gets ten messages. Each text is picked by PickElement from the
                // array above, the times run from twelve minutes before now up to now in local
                // time, and the flag is set as listed.
                Conversation conversation = new Conversation(character)
                {
                    new Conversation.Message(messages.PickElement(), DateTimeOffset.Now.AddMinutes(-12), false),
                    new Conversation.Message(messages.PickElement(), DateTimeOffset.Now.AddMinutes(-11), true),
                    new Conversation.Message(messages.PickElement(), DateTimeOffset.Now.AddMinutes(-11), false),
                    new Conversation.Message(messages.PickElement(), DateTimeOffset.Now.AddMinutes(-10), true),
                    new Conversation.Message(messages.PickElement(), DateTimeOffset.Now.AddMinutes(-5), true),
                    new Conversation.Message(messages.PickElement(), DateTimeOffset.Now.AddMinutes(-4), false),
                    new Conversation.Message(messages.PickElement(), DateTimeOffset.Now.AddMinutes(-3), false),
                    new Conversation.Message(messages.PickElement(), DateTimeOffset.Now.AddMinutes(-2), true),
                    new Conversation.Message(messages.PickElement(), DateTimeOffset.Now.AddMinutes(-2), false),
                    new Conversation.Message(messages.PickElement(), DateTimeOffset.Now, true),
                };
                _conversations.Add(conversation);
            }
        }


        /// <summary>
        /// Returns the stored set itself, not a copy.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Conversation> GetAllConversations() => _conversations;

        /// <summary>
        /// Matches on the Recipient set when the list was built. Returns null for a character that
        /// was locked at that time or has no conversation.
        /// </summary>
        public Conversation GetConversationForCharacter(Character character) => _conversations.FirstOrDefault(c => c.Recipient == character);
    }
}

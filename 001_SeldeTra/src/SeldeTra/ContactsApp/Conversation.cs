/*
 * Holds one recipient's message thread in insertion order and exposes it as an enumerable of
 * messages. Implementing IEnumerable together with a public Add lets C# collection-initializer
 * syntax fill a conversation directly. GetLastMessage gives a preview string for list cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Content;
using Zenject;

namespace SeldeTra.ContactsApp
{
    public class Conversation : IEnumerable<Conversation.Message>
    {
        public Character Recipient { get; private set; }

        public List<Message> Messages { get; private set; }

        [Inject]
        public Conversation(Character recipient)
        {
            Recipient = recipient;
            Messages = new List<Message>();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(Message message)
        {
            Messages.Add(message);
        }

        public string GetLastMessage()
        {
            // An empty thread returns the placeholder "..." instead of indexing at -1.
            if (Messages == null || Messages.Count == 0)
                return "...";
            return Messages[Messages.Count - 1].Text;
        }

        public class Message
        {
            public enum MessageState
            {
                None,
                Delivered,
                Read
            }

            public string Text;
            public DateTimeOffset Time;
            public bool IsRecievedMessage;
            public MessageState State;
            /// <summary>
            /// The constructor does not set this, so it stays 0 until a caller assigns it.
            /// </summary>
            public float CellSize;

            public Message(string text, DateTimeOffset time, bool isRecievedMessage, MessageState state = MessageState.None)
            {
                IsRecievedMessage = isRecievedMessage;
                State = state;
                Time = time;
                Text = text;
            }
        }

        public IEnumerator<Message> GetEnumerator()
        {
            return Messages.GetEnumerator();
        }
    }
}

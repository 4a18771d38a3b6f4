/*
 * Holds the ordered messages exchanged with one character. Zenject can build it through the
 * injected constructor, which takes the recipient and starts with an empty list. Because it
 * implements IEnumerable and has Add, it works with foreach and with collection-initializer
 * syntax.
 */
using CalvaVan.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenject;

namespace CalvaVan.SeldeTra.ContactsApp
{
    public class Conversation : IEnumerable<Conversation.Message>
    {
        /// <summary>
        /// One message in the conversation; IsRecievedMessage tells whether it was received.
        /// </summary>
        public class Message
        {
            public enum MessageState
            {
                None, Delivered, Read
            }

            public string Text;
            public DateTimeOffset Time;
            public bool IsRecievedMessage;
            public MessageState State;
            /// <summary>
            /// The constructor does not set CellSize, so it stays 0 until assigned.
            /// </summary>
            public float CellSize;

            /// <summary>
            /// The state defaults to None when the caller does not pass one.
            /// </summary>
            public Message(string text, DateTimeOffset time, bool isRecievedMessage, MessageState state = MessageState.None)
            {
                IsRecievedMessage = isRecievedMessage;
                State = state;
                Time = time;
                Text = text;
            }

        }

        #region IEnumerable Implementation
        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator forwards to the generic one, so both walk the same list.
            return GetEnumerator();
        }
        #endregion

        [Inject]
        public Conversation(Character recipient)
        {
            Recipient = recipient;
            Messages = new List<Message>();
        }

        public Character Recipient { get; private set; }
        public List<Message> Messages { get; private set; }

        public void Add(Message message)
        {
            Messages.Add(message);
        }

        public string GetLastMessage()
        {
            // An empty conversation previews as "..."; otherwise the text of the most recently
            // added message is returned, since the list keeps insertion order.
            if (Messages == null || Messages.Count == 0)
                return "...";

            return Messages[Messages.Count - 1].Text;
        }

        #region IEnumerable<Message> Implementation
        public IEnumerator<Message> GetEnumerator()
        {
            return Messages.GetEnumerator();
        }
        #endregion
    }
}

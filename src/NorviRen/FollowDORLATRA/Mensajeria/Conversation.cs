/*
 * Holds one conversation's received and sent messages in two lists, each created on its first add.
 * Callers look up or change a message's state by id, and these searches run from the newest entry
 * back. updateSent instead picks a sent message by how far back it is from the latest one. The
 * unread count is the number of received messages still in the Received state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorviRen.FollowDORLATRA.Mensajeria
{
    public class Conversation
    {
        public List<Message> receivedMessages;
        private List<Message> sentMessages;

        /// <summary>
        /// Scans from newest to oldest, so when two received messages share an id the later one is
        /// returned; if none matches, a NullReferenceException naming the id is thrown.
        /// </summary>
        public Message GetReceivedMessage(string messageID)
        {
            for (int i = receivedMessages.Count - 1; i >= 0; i--)
            {
                if (receivedMessages[i].id == messageID)
                    return receivedMessages[i];
            }

            throw new NullReferenceException("Mensaje con id " + messageID + " no existe.");
        }
        public void AddReceivedMessages(Message[] newContents)
        {
            for (int i = 0; i < newContents.Length; i++)
            {
                ReceiveMessage(newContents[i]);
            }
        }
        public void ReceiveMessage(Message newContent)
        {
            if (receivedMessages == null) receivedMessages = new List<Message>();
            receivedMessages.Add(newContent);
        }
        public void SendMessage(Message newContent)
        {
            if (sentMessages == null) sentMessages = new List<Message>();
            sentMessages.Add(newContent);
        }
        /// <summary>
        /// num counts back from the latest sent message: with two sent messages, num 0 updates
        /// index 1 and num 1 updates index 0, and a num past the start throws.
        /// </summary>
        public void updateSent(int num, Message.MessageState newState, string givenID = "")
        {
            // The id is kept when givenID is omitted.
            if (givenID != "") sentMessages[sentMessages.Count - 1 - num].id = givenID;
            sentMessages[sentMessages.Count - 1 - num].currentState = newState;
        }
        /// <summary>
        /// Only the newest sent message with this id changes; when no id matches, nothing changes.
        /// </summary>
        public void UpdateSentMessages(string messageID, Message.MessageState newState)
        {
            for (int i = sentMessages.Count - 1; i >= 0; i--)
            {
                if (sentMessages[i].id == messageID)
                {
                    sentMessages[i].currentState = newState;
                    break;
                }
            }
        }
        /// <summary>
        /// Same newest-first rule as for sent messages: one match at most is updated, and an
        /// unknown id is ignored.
        /// </summary>
        public void UpdateReceived(string messageID, Message.MessageState newState)
        {
            for (int i = receivedMessages.Count - 1; i >= 0; i--)
            {
                if (receivedMessages[i].id == messageID)
                {
                    receivedMessages[i].currentState = newState;
                    break;
                }
            }
        }
        /// <summary>
        /// The received list exists only after a first ReceiveMessage call, so this needs at least
        /// one message received before it runs.
        /// </summary>
        public int GetUnreadCount()
        {
            int unread = 0;
            foreach (var message in receivedMessages)
            {
                if (message.currentState == Message.MessageState.Received)
                    unread++;
            }

            return unread;
        }

    }
}

// Stand-in for the push-messaging SDK (the host's push command delivers to subscribed topics).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public class FirebaseException : Exception
    {
        public int ErrorCode;
    }

    public static class FirebaseApp
    {
        /// <summary>
        /// Always reports Available at once, unlike Firebase, which checks Google Play services on
        /// Android and can report a missing or outdated dependency.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Messaging
{
    public enum Error { Unknown }

    public class FirebaseNotification
    {
        public string Title, Body;
    }

    public class FirebaseMessage
    {
        public FirebaseNotification Notification;
        public string From;
        public Uri Link;
        public IDictionary<string, string> Data;
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message;
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token;
    }

    public static class FirebaseMessaging
    {
        static readonly ConcurrentDictionary<string, bool> _topics = new ConcurrentDictionary<string, bool>();
        public static bool TokenRegistrationOnInitEnabled;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
        /// <summary>
        /// Never raised in this stub, whereas Firebase raises it when the device's registration
        /// token arrives.
        /// </summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

        public static Task SubscribeAsync(string topic)
        {
            _topics[topic] = true;
            return Task.CompletedTask;
        }

        public static Task RequestPermissionAsync() => Task.CompletedTask;

        public static void Deliver(string topic, string title, string body)
        {
            if (!_topics.ContainsKey(topic))
            {
                Debug.Log("Push message not delivered: topic '" + topic + "' not subscribed");
                return;
            }
            var m = new FirebaseMessage
            {
                From = "/topics/" + topic,
                Notification = new FirebaseNotification { Title = title, Body = body },
                Data = new Dictionary<string, string> { { "topic", topic } }
            };
            MessageReceived?.Invoke(null, new MessageReceivedEventArgs { Message = m });
        }
    }
}

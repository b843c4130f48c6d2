/*
 * Starts Firebase Cloud Messaging once the platform dependency check succeeds, then attaches
 * message and token handlers, subscribes to two topics and requests notification permission. Start
 * runs the check, and its continuation calls InitializeFirebase only when the status is Available.
 * Every async result passes through LogTaskCompletion, and all output goes through DebugLog.
 * OnDestroy detaches the two handlers that InitializeFirebase attached.
 */
using Firebase.Messaging;

namespace Firebase.Sample.Messaging {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  using UnityEngine;

  public class FirebaseController : MonoBehaviour {
    /// <summary>
    /// Stays UnavailableOther until the dependency check returns; only Available leads to
    /// initialization.
    /// </summary>
    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

    /// <summary>
    /// Set from the application version in Start before the dependency check begins, so the
    /// subscribe continuation always sees it.
    /// </summary>
    string topic;

    protected virtual void Start() {
      topic = Application.version;
      
      FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
        dependencyStatus = task.Result;

        if (dependencyStatus == DependencyStatus.Available) {
          InitializeFirebase();
        } else {
          Debug.LogError(
              "Could not resolve all Firebase dependencies: " + dependencyStatus);
        }
      });
    }

    /// <summary>
    /// Returns true only for a task that finished without cancellation or fault. Canceled and
    /// faulted tasks also report IsCompleted, so those two checks must come first.
    /// </summary>
    protected bool LogTaskCompletion(Task task, string operation) {
      bool complete = false;
      if (task.IsCanceled) {
        DebugLog(operation + " canceled.");
      } else if (task.IsFaulted) {
        DebugLog(operation + " encounted an error.");
        // Flatten unwraps nested AggregateExceptions so each underlying exception is logged on its
        // own.
        foreach (Exception exception in task.Exception.Flatten().InnerExceptions) {
          string errorCode = "";
          Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
          if (firebaseEx != null) {
            // The numeric ErrorCode is cast to the Messaging Error enum so the log shows a name
            // rather than a number.
            errorCode = String.Format("Error.{0}: ",
              ((Firebase.Messaging.Error)firebaseEx.ErrorCode).ToString());
          }
          DebugLog(errorCode + exception.ToString());
        }
      } else if (task.IsCompleted) {
        DebugLog(operation + " completed");
        complete = true;
      }
      return complete;
    }


    private void InitializeFirebase() {
      FirebaseMessaging.TokenRegistrationOnInitEnabled = false;

      // Handlers are attached before the subscriptions start; OnDestroy removes these same two.
      FirebaseMessaging.MessageReceived += OnMessageReceived;
      FirebaseMessaging.TokenReceived += OnTokenReceived;

      FirebaseMessaging.SubscribeAsync(topic).ContinueWith(task => {
        LogTaskCompletion(task, "SubscribeAsync to topic '" + topic + "'");
      });

      FirebaseMessaging.SubscribeAsync("all").ContinueWith(task => {
        LogTaskCompletion(task, "SubscribeAsync to topic 'all'");
      });

      DebugLog("Firebase Messaging Initialized");
      FirebaseMessaging.RequestPermissionAsync().ContinueWith(task => {
        LogTaskCompletion(task, "RequestPermissionAsync");
      });
    }

    public virtual void OnMessageReceived(object sender, MessageReceivedEventArgs e) {
      DebugLog("Received a new message");
      var notification = e.Message.Notification;
      if (notification != null) {
        DebugLog("title: " + notification.Title);
        DebugLog("body: " + notification.Body);
      }
      // The sender is logged only when it is non-empty.
      if (e.Message.From.Length > 0)
        DebugLog("from: " + e.Message.From);
      if (e.Message.Link != null) {
        DebugLog("link: " + e.Message.Link.ToString());
      }
      if (e.Message.Data.Count > 0) {
        DebugLog("data:");
        foreach (System.Collections.Generic.KeyValuePair<string, string> iter in
                 e.Message.Data) {
          DebugLog("  " + iter.Key + ": " + iter.Value);
        }
      }
    }

    public virtual void OnTokenReceived(object sender, TokenReceivedEventArgs token) {
      DebugLog("Received Registration Token: " + token.Token);
    }

    /// <summary>
    /// The events are static, so without this a destroyed component would still be called.
    /// </summary>
    public void OnDestroy() {
      FirebaseMessaging.MessageReceived -= OnMessageReceived;
      FirebaseMessaging.TokenReceived -= OnTokenReceived;
    }

    public void DebugLog(string s) {
      const string firebaseColor = "#5f6011";
      // Wraps the text in a Unity rich-text color tag so these lines stand out in the console.
      string result = "<color=" + firebaseColor + ">" + s + "</color>";
      print(result);
    }
  }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

namespace GameUI
{
    /// <summary>
    /// Shows notifications one after the other; here each is written to the log as it is queued.
    /// </summary>
    public class NotificationManager : MonoBehaviour
    {
        private readonly Queue<(NotificationType type, LocalizedString title, LocalizedString text)> notifications = new Queue<(NotificationType, LocalizedString, LocalizedString)>();

        public int Count => notifications.Count;

        private void Awake()
        {
            GameManagers.RegisterManager(this);
        }

        private void OnDestroy()
        {
            GameManagers.UnregisterManager(this);
        }

        public void EnqueueNotification(NotificationType type, LocalizedString title, LocalizedString text)
        {
            notifications.Enqueue((type, title, text));
            Debug.Log($"[{type}] {title.GetLocalizedString()}: {text.GetLocalizedString()}");
        }
    }
}

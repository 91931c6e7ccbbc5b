using GLib;
using System.Collections.Generic;
using UnityEngine;

namespace Lopital
{
    /// <summary>
    /// One message for the player: its text, already localized, and the character it is about
    /// (unset for hospital-wide messages).
    /// </summary>
    public class Notification
    {
        public EntityIDPointer<Entity> m_entity;
        public string m_localizationID;
        public string m_text;
        public int m_iconIndex;
    }

    /// <summary>
    /// Keeps the player's messages, oldest first.
    /// </summary>
    public class NotificationManager
    {
        private static NotificationManager sm_instance;

        public List<Notification> m_notifications = new List<Notification>();

        public static NotificationManager GetInstance()
        {
            if (sm_instance == null)
            {
                sm_instance = new NotificationManager();
            }
            return sm_instance;
        }

        /// <summary>
        /// The text is the localized string with "{1}" and "{2}" filled by the two parameters.
        /// </summary>
        public void AddMessage(Entity entity, string localizationID, string parameter1 = "", string parameter2 = "", int iconIndex = 0, int param3 = 0, int param4 = 0, int param5 = 0, object userData = null)
        {
            Notification notification = new Notification();
            notification.m_entity = entity;
            notification.m_localizationID = localizationID;
            notification.m_text = StringTable.GetInstance().GetLocalizedText(localizationID, parameter1, parameter2);
            notification.m_iconIndex = iconIndex;
            m_notifications.Add(notification);
        }

        /// <summary>
        /// A short text floating above the character on the map; nothing is kept.
        /// </summary>
        public void AddFloatingIngameNotification(Entity entity, string text, Color color)
        {
        }

        /// <summary>
        /// A short text floating above the tile on the map; nothing is kept.
        /// </summary>
        public void AddFloatingIngameNotification(Vector2i tile, string text, Color color)
        {
        }
    }
}

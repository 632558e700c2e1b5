using System.Collections.Generic;

namespace NotificationCenter
{
    public delegate void OnNotificationDelegate(Notification notification);

    /// <summary>
    /// Event hub: observers subscribe by event name and get exactly the Notification that was
    /// posted (null when none). Dispatch runs over a copy, so handlers may post, add or remove.
    /// </summary>
    public class NotificationManager
    {
        private static NotificationManager _instance;
        private Dictionary<string, List<OnNotificationDelegate>> _observers = new Dictionary<string, List<OnNotificationDelegate>>();

        public static NotificationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NotificationManager();
                }
                return _instance;
            }
        }

        public void AddObserver(OnNotificationDelegate observer, string name)
        {
            List<OnNotificationDelegate> list;
            if (!_observers.TryGetValue(name, out list))
            {
                list = new List<OnNotificationDelegate>();
                _observers[name] = list;
            }
            list.Add(observer);
        }

        public void AddObserver(string name, OnNotificationDelegate observer)
        {
            AddObserver(observer, name);
        }

        public void RemoveObserver(OnNotificationDelegate observer, string name)
        {
            List<OnNotificationDelegate> list;
            if (_observers.TryGetValue(name, out list))
            {
                list.Remove(observer);
            }
        }

        /// <summary>
        /// A null sender leaves the notification's Sender as it is.
        /// </summary>
        public void PostNotification(string name, Notification notification = null, object sender = null)
        {
            if (notification != null && sender != null)
            {
                notification.Sender = sender;
            }
            List<OnNotificationDelegate> list;
            if (!_observers.TryGetValue(name, out list))
            {
                return;
            }
            foreach (OnNotificationDelegate observer in list.ToArray())
            {
                observer(notification);
            }
        }
    }
}

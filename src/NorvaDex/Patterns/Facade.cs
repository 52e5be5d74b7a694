using System.Collections.Generic;
using NorvaDex.Interfaces;

namespace NorvaDex.Patterns {
    /// <summary>
    /// Process-wide hub: each notification goes at once to every registered mediator that listed
    /// its id, in the order they were registered.
    /// </summary>
    public class Facade : INotifier {
        private static Facade _instance;

        private readonly List<Mediator> mediators = new List<Mediator>();
        private readonly Dictionary<Mediator, IList<int>> interests = new Dictionary<Mediator, IList<int>>();

        protected Facade() {

        }

        public static Facade Instance {
            get {
                if (_instance == null) {
                    _instance = new Facade();
                }
                return _instance;
            }
        }

        public void RegisterMediator(Mediator mediator) {
            RemoveMediator(mediator.MediatorName);
            mediators.Add(mediator);
            interests[mediator] = mediator.ListNotificationInterests();
            mediator.OnRegister();
        }

        public void RemoveMediator(string mediatorName) {
            Mediator old = mediators.Find(m => m.MediatorName == mediatorName);
            if (old != null) {
                mediators.Remove(old);
                interests.Remove(old);
            }
        }

        public void SendNotification(int name) {
            SendNotification(name, null);
        }

        public void SendNotification(int name, object body) {
            INotification note = new Notification(name, body);
            // A mediator removed by an earlier handler of the same notification is skipped.
            foreach (Mediator m in mediators.ToArray()) {
                if (mediators.Contains(m) && interests[m].Contains(name)) {
                    m.HandleNotification(note);
                }
            }
        }
    }
}

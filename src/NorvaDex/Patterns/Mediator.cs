using System.Collections.Generic;
using NorvaDex.Interfaces;

namespace NorvaDex.Patterns {
    /// <summary>
    /// Binds one screen to the notifications it lists. The name is the class name, so registering
    /// a second mediator of the same class replaces the first.
    /// </summary>
    public class Mediator {
        public virtual string MediatorName {
            get { return GetType().Name; }
        }

        /// <summary>
        /// Called once the Facade holds the mediator, so notifications sent here already reach it.
        /// </summary>
        public virtual void OnRegister() {

        }

        public virtual IList<int> ListNotificationInterests() {
            return new List<int>();
        }

        public virtual void HandleNotification(INotification notification) {

        }

        public void SendNotification(int name) {
            Facade.Instance.SendNotification(name);
        }

        public void SendNotification(int name, object body) {
            Facade.Instance.SendNotification(name, body);
        }
    }
}

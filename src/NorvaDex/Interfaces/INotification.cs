using System;

namespace NorvaDex.Interfaces {
    /// <summary>
    /// A message sent through the Facade: its id, an optional body and an optional callback.
    /// </summary>
    public interface INotification {
        int Name { get; }

        object Body { get; }

        Action Action { get; }
    }
}

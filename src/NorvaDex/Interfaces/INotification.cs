namespace NorvaDex.Interfaces {
    /// <summary>
    /// A message sent through the Facade: its id and an optional body.
    /// </summary>
    public interface INotification {
        int Name { get; }

        object Body { get; }
    }
}

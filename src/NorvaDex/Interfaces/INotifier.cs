/*
 * Contract for sending a notification named by an int, with or without a body.
 */
namespace NorvaDex.Interfaces {
    public interface INotifier {
        void SendNotification(int name);

        void SendNotification(int name, object body);
    }
}

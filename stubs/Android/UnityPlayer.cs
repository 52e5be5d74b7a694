// Stand-in for the native class com.unity3d.player.UnityPlayer: the activity handle and the
// message channel from the native side back to the game's objects.
using UnityEngine;

namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        public static object currentActivity = "activity";

        /// <summary>Delivers the message to the named object on the next frame, as the player does.</summary>
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            Engine.Post(() =>
            {
                GameObject go = GameObject.Find(gameObjectName);
                if (go != null) go.SendMessage(methodName, message);
            });
        }
    }
}

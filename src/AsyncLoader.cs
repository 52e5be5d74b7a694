using UnityEngine;

/// <summary>
/// Starts a scene load in the background; async tells when it is done.
/// </summary>
public class AsyncLoader : MonoBehaviour
{
    public AsyncOperation async;

    public void AsyncLoadLevel(string level)
    {
        async = Application.LoadLevelAsync(level);
    }

    public void AsyncLoadLevelAdditive(string level)
    {
        async = Application.LoadLevelAdditiveAsync(level);
    }
}

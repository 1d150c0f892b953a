using UnityEngine;

namespace StreamingAsset.Unity.Main.Src.Managers.ServerManager
{
/// <summary>
/// Callback pair for a server request; the result or error arrives as a raw string.
/// </summary>
public interface ServerResponse
{
    /// <summary>
    /// This Event is Called when Result responded from Server
    /// </summary>
    void onResult(string result);

    /// <summary>
    /// This Event is Called when Error, (e.g. procedure is not valid) occured from Server
    /// </summary>
    void onError(string error);
}
}

using UnityEngine;

/// <summary>
/// Script of the "ConnectingToServer" pop-up, shown while the game waits for the server.
/// </summary>
public class ConnectingToServer : MonoBehaviour
{
    public static bool isActive;

    private void Awake()
    {
        isActive = true;
    }

    private void OnDestroy()
    {
        isActive = false;
    }

    /// <summary>
    /// Takes every ConnectingToServer pop-up off GameController's stack, wherever it stands.
    /// </summary>
    public static void Close()
    {
        isActive = false;
        if (GameController.PopUps == null)
        {
            return;
        }
        for (int i = GameController.PopUps.Count - 1; i >= 0; i--)
        {
            GameObject popUp = GameController.PopUps[i];
            if (popUp == null || (popUp.GetComponent<ConnectingToServer>() == null && !popUp.name.StartsWith("ConnectingToServer")))
            {
                continue;
            }
            Destroy(popUp);
            GameController.PopUps.RemoveAt(i);
            GameController.ZIndexes.RemoveAt(i);
        }
        GameController.lastPopUpZIndex = GameController.ZIndexes.Count == 0 ? 0 : GameController.ZIndexes[GameController.ZIndexes.Count - 1];
    }
}

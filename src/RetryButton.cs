/*
 * Logs a Retry choice through PlayerData, then asks GameController to retry.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RetryButton : MonoBehaviour
{
    public void Retry() {
        PlayerData.Instance.LogOption("Retry");

        GameController.Instance.RetryButton();
    }
}

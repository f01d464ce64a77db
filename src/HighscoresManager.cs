using Assets.WebServices;
using Assets.WebServices.Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script of the "Highscores" pop-up: lists the current course's highscores in the server's order,
/// one clone of the inactive row template (texts Name and Points) each.
/// </summary>
public class HighscoresManager : MonoBehaviour
{
    public GameObject highscoreRow;

    void Start()
    {
        GameController.Instance.InstantiatePopUp(PopUpType.ConnectingToServer.ToString());
        StartCoroutine(PlayerData.Instance.MobileServices.GetHighscores(PlayerData.Instance.GetCurrentCourse().CourseId, OnRequestCompleted));
    }

    private void OnRequestCompleted(Response response)
    {
        ConnectingToServer.Close();
        Highscores highscores = response.TryParseJson<Highscores>();
        if (response.IsError)
        {
            Debug.LogWarning("Get Error Status:" + response.StatusCode + " Url: " + response.Url);
            return;
        }
        foreach (Highscore highscore in highscores.HighscoreElements)
        {
            GameObject row = Instantiate(highscoreRow, highscoreRow.transform.parent);
            Text[] texts = row.GetComponentsInChildren<Text>(true);
            texts[0].text = highscore.Name;
            texts[1].text = highscore.Points;
            row.SetActive(true);
        }
    }
}

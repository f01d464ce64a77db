/*
 * Scene-transition singleton. LevelLoader marks the current screen as Fade, starts the fade-out
 * animation, clears pop-ups and cancels any pending load. It then starts LoadLevel, which waits
 * 0.23 seconds, records the target screen and loads the scene. Each finished scene load resets the
 * animator's FadeState to 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FadeScript : MonoBehaviour
{
    private Animator fadeAnimator;
    public static FadeScript Instance;

    private void Awake()
    {
        Instance = this;
        fadeAnimator = GetComponent<Animator>();

    }

    void Start()
    {
        // The subscription is removed in OnDestroy.
        SceneManager.sceneLoaded += OnSceneLoaded;
        fadeAnimator.SetInteger("FadeState", 0);
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        fadeAnimator.SetInteger("FadeState", 0);
    }

    // A destroyed fade no longer answers scene loads.
    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public void LevelLoader(Screens screen, string dynamicScreen = "", LoadSceneMode mode = LoadSceneMode.Single)
    {
        GameController.currentScreen = Screens.Fade;
        fadeAnimator.SetInteger("FadeState", 1);
        GameController.Instance.RemoveAllPopUps();
        // Cancels a load that is already waiting, so that when LevelLoader is called twice only
        // the last target loads.
        StopAllCoroutines();

        // Leaving for MainMenu or Courses also disconnects the web socket and hides the chat.
        if (screen == Screens.MainMenu || screen == Screens.Courses)
        {
            Assets.WebServices.LearningActivityWebSocketServiceHandler.Instance.WsService.Disconnect();
            UIChatController.Instance.HideChat();
        }
        StartCoroutine(LoadLevel(screen, dynamicScreen, mode));
    }

    IEnumerator LoadLevel(Screens screen, string dynamicScreen, LoadSceneMode mode = LoadSceneMode.Single)
    {
        // The fade-out plays for this long before the scene changes.
        yield return new WaitForSeconds(0.23f);
        GameController.currentScreen = screen;

        // With no dynamic name, the scene is named after the enum value, e.g. Screens.Skill loads
        // "Skill".
        if (dynamicScreen == "")
            SceneManager.LoadScene(screen.ToString(), mode);
        else
            SceneManager.LoadScene(dynamicScreen, mode);
    }
}

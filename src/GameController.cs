/*
 * Keeps the game's global UI state in static fields: the current screen, a stack of open pop-ups
 * with their canvas sorting orders, and the saved Storage data. Awake sets the instance and loads
 * saved data. Start creates the pop-up lists, so pop-up calls need Start to have run first. Escape
 * or the UI back button runs BackButton, which closes the top pop-up, leaves a map for the Skill
 * screen, fades to a parent screen, or saves and quits from the main menu. Data is written to
 * PlayerPrefs as JSON on quit, on pause and when focus is lost.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using IronPython.Compiler;
using Assets.WebServices.Models;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Signature for listeners that are told whenever the pop-up stack changes.
    /// </summary>
    public delegate void PopUpDelegate();
    /// <summary>
    /// Set in Awake to the instance that woke last; BackButton opens pop-ups through it.
    /// </summary>
    public static GameController Instance;

    /// <summary>
    /// Saved player data, read or created by LoadData and serialized to JSON by SaveData.
    /// </summary>
    public static Assets.WebServices.Models.Storage storage;

    /// <summary>
    /// Raised after every push, pop or clear of the pop-up stack.
    /// </summary>
    public static event PopUpDelegate PopUpEvent;

    /// <summary>
    /// Parallel stacks that hold the sorting order of each open pop-up and the pop-up object
    /// itself, kept at matching positions by InstantiatePopUp and DestroyPopUp.
    /// </summary>
    public static List<float> ZIndexes;
    public static List<GameObject> PopUps;

    public List<GameObject> Prefabs;

    /// <summary>
    /// The screen that the back logic branches on; it starts at MainMenu.
    /// </summary>
    public static Screens currentScreen = Screens.MainMenu;

    public static bool soundsEnabled = true;

    /// <summary>
    /// Sorting order of the topmost pop-up, or 0 when none is open.
    /// </summary>
    public static float lastPopUpZIndex = 0;

    /// <summary>
    /// When true, BackButton does nothing beyond the click sound.
    /// </summary>
    public static bool backDisabled = false;

    private void Awake()
    {
        Instance = this;
        // Loading in Awake means storage is filled before any Start method in the scene runs.
        LoadData();
    }

    void OnLevelWasLoaded()
    {

    }

    void Start()
    {
        // InstantiatePopUp, DestroyPopUp and BackButton read these lists, so they need this Start
        // to have run first.
        ZIndexes = new List<float>();
        PopUps = new List<GameObject>();
    }

    void Update()
    {
        // Escape is ignored while the consent message is active.
        if (Input.GetKeyDown(KeyCode.Escape) && ConsentMessage.isActive == false)
        {
            BackButton();
        }
    }

    public void BackButton()
    {
        SoundEffects.Instance.PlayClick();

        // During a fade, or while back is disabled, only the click plays.
        if (currentScreen != Screens.Fade && backDisabled == false)
        {
            if (PopUps.Count > 0)
            {
                // While the connecting or register pop-up is shown, back never closes it. It
                // leaves a map for Skill only once that map's task is no longer active; otherwise
                // nothing happens.
                if (ConnectingToServer.isActive || Register.isActive)
                {
                    if (currentScreen == Screens.PracticeMap && !PracticeManager.isActive)
                    {
                        FadeScript.Instance.LevelLoader(Screens.Skill, "");
                    }
                    else if (currentScreen == Screens.TheoryMap && !TheoryQuestion.isActive)
                    {
                        FadeScript.Instance.LevelLoader(Screens.Skill, "");
                    }
                }
                else
                {
                    // On a map with results shown, an active task opens ConnectingToServer instead
                    // of leaving; with no active task the map is left for Skill.
                    if (currentScreen == Screens.TheoryMap && Result.isShown)
                    {
                        if (TheoryQuestion.isActive)
                        {
                            Instance.InstantiatePopUp("ConnectingToServer");
                        }
                        else
                        {
                            FadeScript.Instance.LevelLoader(Screens.Skill, "");
                        }
                    }
                    else if (currentScreen == Screens.PracticeMap && Result.isShown)
                    {
                        if (PracticeManager.isActive)
                        {
                            Instance.InstantiatePopUp("ConnectingToServer");
                        }
                        else
                        {
                            FadeScript.Instance.LevelLoader(Screens.Skill, "");
                        }
                    }
                    else if (currentScreen == Screens.TheoryMap && PopUps.Count == 1 && TheoryQuestion.isActive)
                    {
                        FadeScript.Instance.LevelLoader(Screens.Skill, "");
                    }
                    else
                    {
                        // Every other case closes just the topmost pop-up.
                        DestroyPopUp();
                    }
                }
            }
            else
            {
                // With no pop-ups open, back walks up the screens. MainMenu saves and quits; the
                // listed menu screens return to MainMenu; Skills goes to Courses, Skill to Skills,
                // the maps to Skill and Level to Levels. Any other screen does nothing.
                if (currentScreen == Screens.MainMenu)
                {
                    SaveData();
                    Application.Quit();
                }
                else if (currentScreen == Screens.Options || currentScreen == Screens.TestTheoryMap || currentScreen == Screens.TestPracticeMap || currentScreen == Screens.PlayerCustomization || currentScreen == Screens.PythonTest || currentScreen == Screens.MapGeneration || currentScreen == Screens.Levels || currentScreen == Screens.Courses)
                {
                    FadeScript.Instance.LevelLoader(Screens.MainMenu, "");
                }
                else if (currentScreen == Screens.Skills)
                {
                    // Leaving Skills also disconnects the learning-activity socket and hides the
                    // chat.
                    Assets.WebServices.LearningActivityWebSocketServiceHandler.Instance.WsService.Disconnect();
                    UIChatController.Instance.HideChat();
                    FadeScript.Instance.LevelLoader(Screens.Courses, "");
                }
                else if (currentScreen == Screens.Skill)
                {
                    FadeScript.Instance.LevelLoader(Screens.Skills, "");
                }
                else if (currentScreen == Screens.TheoryMap || currentScreen == Screens.PracticeMap)
                {
                    FadeScript.Instance.LevelLoader(Screens.Skill, "");
                }
                else if (currentScreen == Screens.Level)
                {
                    FadeScript.Instance.LevelLoader(Screens.Levels, "");
                }
            }
        }
    }

    public void RetryButton()
    {
        SoundEffects.Instance.PlayClick();

        // Retry reloads the active scene by build index for the three listed scenes; any other
        // scene is only logged.
        Scene currScene = SceneManager.GetActiveScene();
        switch (currScene.name)
        {
            case "Platformer":
                SceneManager.LoadScene(currScene.buildIndex);
                break;
            case "TheoryMap":
                SceneManager.LoadScene(currScene.buildIndex);
                break;
            case "PracticeMap":
                SceneManager.LoadScene(currScene.buildIndex);
                break;
            default:
                Debug.LogError("GameController.RetryButton: Unknown Scene -> " + currScene.name);
                break;
        }
    }

    /// <summary>
    /// On Platformer or TheoryMap, selects theory task nextTaskIndex of the current course and
    /// skill, then reloads the scene through RetryButton. On PracticeMap it acts as back, and any
    /// other scene is ignored.
    /// </summary>
    public void NextLevelButton(int nextTaskIndex)
    {
        Scene currScene = SceneManager.GetActiveScene();

        SoundEffects.Instance.PlayClick();

        switch (currScene.name)
        {
            case "Platformer":
                SkillsManager.theoreticalTaskIndex = nextTaskIndex;
                // nextTaskIndex must lie within the skill's TheoryTasks, or the lookup throws.
                TheoryQuestion.theoryTask = PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].TheoryTasks[nextTaskIndex];
                RetryButton();
                break;
            case "TheoryMap":
                SkillsManager.theoreticalTaskIndex = nextTaskIndex;
                TheoryQuestion.theoryTask = PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].TheoryTasks[nextTaskIndex];
                RetryButton();
                break;
            case "PracticeMap":
                BackButton();
                break;
        }
    }

    public void LoadData()
    {
        if (PlayerPrefs.HasKey("data"))
        {
            // Saved JSON replaces the whole storage object.
            storage = JsonUtility.FromJson<Assets.WebServices.Models.Storage>(PlayerPrefs.GetString("data"));
        }
        else
        {
            // On first run an empty storage is created and saved at once, so the key exists on the
            // next load.
            storage = new Assets.WebServices.Models.Storage();
            SaveData();
        }
    }

    public void SaveData()
    {
        string jsonString = JsonUtility.ToJson(storage).ToString();
        PlayerPrefs.SetString("data", jsonString);

        // Writes to disk now instead of waiting for Unity to save on exit.
        PlayerPrefs.Save();
    }

    public void ResetData()
    {
        storage = new Assets.WebServices.Models.Storage();
        // DeleteAll clears every PlayerPrefs key, not only data; SaveData then writes the fresh
        // storage back.
        PlayerPrefs.DeleteAll();
        SaveData();
    }

    /// <summary>
    /// Pushes the pop-up with the given name onto the stack and returns it. The first pop-up gets
    /// sorting order 1 and each later one gets the top order plus one, so with [1, 2] open the next
    /// gets 3. The root of the pop-up needs a Canvas.
    /// </summary>
    public GameObject InstantiatePopUp(string name)
    {
        float zindex = 1;

        if (ZIndexes.Count == 0)
        {
            ZIndexes.Add(zindex);
        }
        else
        {
            // Counting from the last entry rather than the list length means that after [1, 2]
            // closes to [1], the next pop-up reuses 2.
            zindex = ZIndexes[ZIndexes.Count - 1] + 1;
            ZIndexes.Add(zindex);
        }

        int index = -1;
        int i = 0;
        // Prefabs are searched by name, and the first match wins.
        foreach (GameObject obj in Prefabs)
        {
            if (obj.name == name)
            {
                index = i;
                break;
            }
            i++;
        }
        GameObject popup;
        if (index == -1)
        {
            Debug.Log("Nicht gefunden!");
            Debug.Log(name);
            // With no matching prefab, the name is loaded from Resources, which must hold a
            // GameObject under that name.
            popup = (GameObject)Instantiate(Resources.Load(name));
        }
        else
        {
            popup = Instantiate(Prefabs[index]);
        }

        // The sorting order draws the new pop-up above the earlier ones.
        popup.GetComponent<Canvas>().sortingOrder = (int)zindex;
        PopUps.Add(popup);
        lastPopUpZIndex = zindex;

        SoundEffects.Instance.PopUpSound();

        PopUpEvent?.Invoke();

        return popup;
    }

    /// <summary>
    /// Pops the top pop-up; both stacks must be non-empty. lastPopUpZIndex drops to the new top, so
    /// [1, 2, 3] becomes [1, 2] and it is 2.
    /// </summary>
    public void DestroyPopUp()
    {
        ZIndexes.RemoveAt(ZIndexes.Count - 1);

        Destroy(PopUps[PopUps.Count - 1]);

        PopUps.RemoveAt(PopUps.Count - 1);

        if (ZIndexes.Count == 0)
        {
            lastPopUpZIndex = 0;
        }
        else
        {
            lastPopUpZIndex = ZIndexes[ZIndexes.Count - 1];
        }

        PopUpEvent?.Invoke();
    }

    /// <summary>
    /// Empties both stacks, resets the time scale to 1 and notifies listeners.
    /// </summary>
    public void RemoveAllPopUps()
    {
        ZIndexes.Clear();

        PopUps.Clear();

        lastPopUpZIndex = 0;

        Time.timeScale = 1;

        PopUpEvent?.Invoke();
    }

    /// <summary>
    /// Saving on quit, on pause and when focus is lost writes data at each point where the app may
    /// stop.
    /// </summary>
    public void OnApplicationQuit()
    {
        SaveData();
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveData();
        }
    }

    public void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            SaveData();
        }
    }
}

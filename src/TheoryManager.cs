/*
 * Chooses the question for a theory map scene and then generates the map. In adaptive mode the
 * task comes from the server for the current skill, and on the theory map from the cached skill
 * tree by the stored indices. Anywhere else a built-in sample question is used. isActive is set on
 * enable, before Start runs, and both static flags are cleared on disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TheoryManager: MonoBehaviour
{
    public static bool isActive;
    public static bool isAdaptive;

    private void Start()
    {
        if (isAdaptive)
        {
            GameController.Instance.InstantiatePopUp(PopUpType.ConnectingToServer.ToString());
            StartCoroutine(GetTheoryTask());
        }
        else
        {
            if (GameController.currentScreen != Screens.TheoryMap)
            {
                // The sample is no server task, so LevelManager sends no result for it.
                isActive = false;
                TheoryQuestion.theoryTask = new Assets.WebServices.Models.TheoryTask()
                {
                    Title = "What is Python?",
                    Description = "Python is a high-level programming language, with applications in numerous areas, including web programming, scripting, scientific computing, and artificial intelligence. It is very popular and used by organizations such as Google, NASA, the CIA, and Disney.",
                    Solution = "Programming language",
                    Answer1 = "Type of snake",
                    Answer2 = "Editing tool",
                    Difficulty = "50"
                };
                // Uses MapGeneration when the scene has one, otherwise LevelGenerator.
                if (MapGeneration.Instance != null)
                {
                    MapGeneration.Instance.NewMap();
                }
                else
                {
                    LevelGenerator.Instance.NewMap();
                }
            }
            else
            {
                // The three SkillsManager indices select the task the player clicked.
                TheoryQuestion.theoryTask = PlayerData.SkillTree.Courses[SkillsManager.courseIndex].
                Skills[SkillsManager.skillIndex].TheoryTasks[SkillsManager.theoreticalTaskIndex];
                if (MapGeneration.Instance != null)
                {
                    MapGeneration.Instance.NewMap();
                }
                else
                {
                    LevelGenerator.Instance.NewMap();
                }
            }
        }
    }

    IEnumerator GetTheoryTask()
    {
        StartCoroutine(PlayerData.Instance.MobileServices.GetTheoryTask(PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].SkillId, OnRequestCompleted));

        yield return new WaitForSeconds(2f);
    }

    private void OnRequestCompleted(Assets.WebServices.Response response)
    {
        Assets.WebServices.Models.TheoryTask theoryTask = response.TryParseJson<Assets.WebServices.Models.TheoryTask>();
        
        // Difficulty is read before the error check, so this log runs on failed replies too.
        Debug.Log("D:" + theoryTask.Difficulty + " B:" + PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].TheoryMeasure);
        
        // On error a new request starts at once and the pop-up stays open until one succeeds.
        if (!response.IsError)
        {
            ConnectingToServer.Close();

            TheoryQuestion.theoryTask = theoryTask;
            // The adaptive path uses MapGeneration alone, without the LevelGenerator fallback.
            MapGeneration.Instance.NewMap();
        }
        else
            StartCoroutine(GetTheoryTask());
    }

    private void OnEnable()
    {
        isActive = true;
    }

    private void OnDisable()
    {
        isActive = isAdaptive = false;
    }
}

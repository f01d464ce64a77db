/*
 * Builds the screen for one skill: its title, theory and practice progress bars, and one button
 * per theoretical and practical task. All of it is read from the cached skill tree at the course
 * and skill indices in SkillsManager. When the cache is flagged for update, the tree is first
 * fetched again, retrying every two seconds, and the lists are built from the reply. Two tabs
 * switch between the task lists, and the static isMissionRobot makes the screen reopen on the tab
 * last used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.WebServices.Models;

public class SkillManager : MonoBehaviour
{
    public Text title;
    public Image theoryBar;
    public Text theoryPercentage;
    public Image practiceBar;
    public Text practicePercentage;
    public GameObject theoreticalTasks;
    public GameObject theoreticalTaskBtn;
    public GameObject practicalTasks;
    public GameObject practicalTaskBtn;
    public GameObject theoreticalBtn;
    public GameObject practicalBtn;

    /// <summary>
    /// Static, so it survives the scene change into a mission and back.
    /// </summary>
    public static bool isMissionRobot = false;

    public Text done;

    void Start()
    {
        // Read from the cached tree even when a refetch follows, so the title comes from the old
        // data.
        title.text = PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].Title + " (" + PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Title + ")";

        if (PlayerData.SkillTree.IsUpdateRequired())
        {
            GameController.Instance.InstantiatePopUp(PopUpType.ConnectingToServer.ToString());
            StartCoroutine(GetSkillTree());
        }
        else
        {
            PopulateSkills();
            PopulateTheoreticalTasks();
            PopulatePracticalTasks();
        }

        // The tab is set without logging, unlike the click handlers, which log the choice first.
        if (isMissionRobot)
        {
            PracticeClickAction();
        } else
        {
            TheoryClickAction();
        }
        
    }

    public void PopulateSkills()
    {
        double theoryMeasure = PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].TheoryMeasure;
        double practiceMeasure = PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].PracticeMeasure;

        theoryBar.fillAmount = (float)theoryMeasure;
        practiceBar.fillAmount = (float)practiceMeasure;

        // Measures are fractions from 0 to 1; the percentage is truncated, so 0.456 shows 45%.
        theoryPercentage.text = ((int)(theoryMeasure * 100)).ToString() + "%";
        practicePercentage.text = ((int)(practiceMeasure * 100)).ToString() + "%";

        // Marked done only when both measures are exactly 1.
        if (theoryMeasure == 1 && practiceMeasure == 1)
            done.text = "Done !";
        else
            done.text = "";
    }

    public void TheoryClick()
    {
        PlayerData.Instance.LogOption("Planet Exploration");

        TheoryClickAction();
    }

    public void TheoryClickAction()
    {
        theoreticalTasks.SetActive(true);
        practicalTasks.SetActive(false);

        // The outline marks the active tab's button.
        theoreticalBtn.GetComponent<Outline>().enabled = true;
        practicalBtn.GetComponent<Outline>().enabled = false;

        isMissionRobot = false;
    }

    public void PracticeClick()
    {
        PlayerData.Instance.LogOption("Robot Missions");

        PracticeClickAction();
    }

    public void PracticeClickAction()
    {
        theoreticalTasks.SetActive(false);
        practicalTasks.SetActive(true);

        theoreticalBtn.GetComponent<Outline>().enabled = false;
        practicalBtn.GetComponent<Outline>().enabled = true;

        isMissionRobot = true;
    }

    IEnumerator GetSkillTree(float delay = 0)
    {
        // A retry waits first, so a failing server is not asked again at once.
        yield return new WaitForSeconds(delay);
        // The request runs in its own coroutine and hands the reply to OnRequestCompleted.
        StartCoroutine(PlayerData.Instance.MobileServices.GetSkillTree(GameController.storage.student.StudentId, OnRequestCompleted));

        yield return new WaitForSeconds(2f);
    }

    private void OnRequestCompleted(Assets.WebServices.Response response)
    {
        SkillTree skillTree = response.TryParseJson<SkillTree>();

        if (!response.IsError)
        {
            // The cached tree is replaced only by a successful reply; on error it stays and the
            // request is repeated after two seconds.
            PlayerData.SkillTree = skillTree;

            ConnectingToServer.Close();

            PopulateSkills();
            PopulateTheoreticalTasks();
            PopulatePracticalTasks();
        }
        else
            StartCoroutine(GetSkillTree(2f));
    }

    public void PopulateTheoreticalTasks()
    {
        // Buttons are added without removing earlier ones; Start takes either the direct path or
        // the reply path, so this runs once per load.
        for (int i = 0; i < PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].TheoryTasks.Length; i++)
        {
            GameObject theoryTaskBtn = Instantiate(theoreticalTaskBtn, theoreticalTasks.transform);
            // Each button gets its index before its own Start runs, which reads the task by that
            // index.
            theoryTaskBtn.GetComponent<TheoreticalTaskBtn>().theoryTaskIndex = i;

            // The copy is switched on explicitly, so the template itself may stay inactive.
            theoryTaskBtn.SetActive(true);
        }
    }

    public void PopulatePracticalTasks()
    {
        for (int i = 0; i < PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].PracticalTasks.Length; i++)
        {
            GameObject practicalTask = Instantiate(practicalTaskBtn, practicalTasks.transform);
            practicalTask.GetComponent<PracticalTaskBtn>().practicalTaskIndex = i;

            practicalTask.SetActive(true);
        }
    }
}

/*
 * Lists the skills of the selected course. Its static fields hold the course, skill and task
 * indices that later screens use to find their data in PlayerData.SkillTree. Start either builds
 * the list from the cached tree or fetches the tree first, retrying every two seconds on error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.WebServices.Models;


public class SkillsManager : MonoBehaviour
{
    public static int courseIndex;
    public static int skillIndex;
    public static int theoreticalTaskIndex;
    public static int practicalTaskIndex;

    public GameObject skillBtn;
    public Text Title;

    /// <summary>
    /// Cached course; it has to be read again whenever PlayerData.SkillTree is replaced.
    /// </summary>
    private Course course;

    public void Start()
    {
        course = PlayerData.SkillTree.Courses[courseIndex];
        Title.text = course.Title;

        if (PlayerData.SkillTree.IsUpdateRequired())
        {
            GameController.Instance.InstantiatePopUp(PopUpType.ConnectingToServer.ToString());

            StartCoroutine(GetSkillTree());
        }
        else
            PopulateSkills();

        // Runs on every load, whether or not a refetch is pending.
        QuestionnaireManager.Instance.CheckQuestionnaireDisplayTime(0);

    }

    public void PopulateSkills()
    {

        int buttons = course.Skills.Length;
        GameObject skillButton;


        for (int i = 0; i < buttons; i++)
        {
            skillButton = Instantiate(skillBtn, transform);
            skillButton.GetComponent<SkillsBtn>().skillIndex = i;
            // Locked skills are listed but cannot be clicked.
            skillButton.GetComponent<Button>().interactable = course.Skills[i].SkillUnlocked;
            skillButton.SetActive(true);


        }

    }

    IEnumerator GetSkillTree(float delay = 0)
    {
        // A retry waits first, so a failing server is not asked again at once.
        yield return new WaitForSeconds(delay);
        StartCoroutine(PlayerData.Instance.MobileServices.GetSkillTree(GameController.storage.student.StudentId, OnRequestCompleted));

        yield return new WaitForSeconds(2f);
    }

    private void OnRequestCompleted(Assets.WebServices.Response response)
    {
        SkillTree skillTree = response.TryParseJson<SkillTree>();

        if (!response.IsError)
        {
            PlayerData.SkillTree = skillTree;
            // The cached course still points into the old tree, so it is read again before the
            // buttons are built.
            course = skillTree.Courses[courseIndex];

            ConnectingToServer.Close();

            PopulateSkills();
        }
        else
            StartCoroutine(GetSkillTree(2f));
    }

    public void Highscores()
    {
        PlayerData.Instance.LogOption("Highscores");
        GameController.Instance.InstantiatePopUp(PopUpType.Highscores.ToString());
    }
    public void ShowQuestionnaireMenu()
    {

        GameController.Instance.InstantiatePopUp(PopUpType.MenuQuestionnaire.ToString());
    }
}

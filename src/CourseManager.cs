/*
 * Fills the course list with one button per course in the skill tree. If the stored tree needs
 * updating, it first shows a connecting popup and requests the tree. The callback then stores the
 * tree, closes the popup and builds the buttons, or asks again two seconds later on failure, so
 * the list appears only after a successful response.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.WebServices;
using Assets.WebServices.Models;
using Newtonsoft.Json;
using UnityEngine;

public class CourseManager : MonoBehaviour
{
    public GameObject courseBtn;

    void Start()
    {
        if (PlayerData.SkillTree.IsUpdateRequired())
        {
            GameController.Instance.InstantiatePopUp("ConnectingToServer");

            StartCoroutine(this.GetSkillTree());
        }
        else
        {
            this.PopulateCourses();
        }
    }

    public void PopulateCourses()
    {
        for (int i = 0; i < PlayerData.SkillTree.Courses.Length; i++)
        {
            var course = Instantiate(this.courseBtn, this.transform);
            var btn = course.GetComponent<CourseBtn>();
            // courseIndex is set before the clone is activated, so the CourseBtn Start that reads
            // the title by that index sees the right course.
            btn.courseIndex = i;
            course.SetActive(true);
        }
    }

    /// <summary>
    /// Gets the courses from the database.
    /// </summary>
    /// <returns>The courses. </returns>
    /// IEnumerator
    IEnumerator GetCourses()
    {
        StartCoroutine(PlayerData.Instance.MobileServices.GetCourses(OnCoursesRequestCompleted));

        yield return new WaitForSeconds(2);
    }

    /// <summary>
    /// delay is zero for the first request from Start and two seconds for each retry.
    /// </summary>
    IEnumerator GetSkillTree(float delay = 0)
    {
        // A retry waits first, so a failing server is not asked again at once.
        yield return new WaitForSeconds(delay);
        StartCoroutine(PlayerData.Instance.MobileServices.GetSkillTree(GameController.storage.student.StudentId, OnRequestCompleted));

        yield return new WaitForSeconds(2);
    }

    private void OnCoursesRequestCompleted(Response response)
    {
        // The body is parsed before the status is checked, but it replaces PlayerData.SkillTree
        // only when IsError is false and the status is exactly 200; any other code, even another
        // 2xx, counts as a failure.
        var skillTree = response.TryParseJson<SkillTree>();

        if (!response.IsError && (int)response.StatusCode == 200)
        {
            PlayerData.SkillTree = skillTree;
            ConnectingToServer.Close();
            PopulateCourses();

            Debug.Log("OnRequestCompleted: " + response.Content + " status code:" + response.StatusCode);
        }
        else
        {
            Debug.LogWarning("Get Error Status:" + response.StatusCode + " Url: " + response.Url);

            // On failure this falls back to the skill-tree request rather than calling GetCourses
            // again.
            StartCoroutine(this.GetSkillTree(2));
        }
    }

    private void OnRequestCompleted(Response response)
    {
        var skillTree = response.TryParseJson<SkillTree>();

        if (!response.IsError && (int)response.StatusCode == 200)
        {
            PlayerData.SkillTree = skillTree;
            ConnectingToServer.Close();
            PopulateCourses();

            Debug.Log("OnRequestCompleted: " + response.Content + " status code:" + response.StatusCode);
        }
        else
        {
            // Retries every two seconds while the server keeps failing.
            StartCoroutine(this.GetSkillTree(2));
        }
    }

    /// <summary>
    /// Logs the choice and opens the JoinCourse popup; it changes no course data itself.
    /// </summary>
    public void JoinNewCourse()
    {
        Debug.Log("Joining new course");
        PlayerData.Instance.LogOption("Join New Course");
        GameController.Instance.InstantiatePopUp("JoinCourse");
    }
}

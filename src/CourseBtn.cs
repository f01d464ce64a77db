/*
 * Shows one course's title and, on click, selects that course, starts loading its questionnaires
 * and opens its learning-activity connection, then shows the chat once connected.
 */
using Assets.WebServices;
using Assets.WebServices.Models;
using Assets.WebServices.Models.WebSocket;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.UI;
using static Assets.WebServices.LearningActivityWebSocketServiceHandler;

public class CourseBtn : MonoBehaviour
{
    [HideInInspector]
    public int courseIndex;
    public Text text;

    // Start is called before the first frame update
    void Start()
    {
        this.text.text = PlayerData.SkillTree.Courses[this.courseIndex].Title;
    }

    public async void Click()
    {
        PlayerData.Instance.LogOption("Course - " + PlayerData.SkillTree.Courses[this.courseIndex].Title);
        // This is set before the questionnaire coroutine starts because GetQuestionnaires reads
        // SkillsManager.courseIndex after its one-second wait to pick the course ID.
        SkillsManager.courseIndex = this.courseIndex;
        GameController.Instance.InstantiatePopUp("ConnectingToServer");
        StartCoroutine(QuestionnaireManager.Instance.GetQuestionnaires());

        var courseId = int.Parse(PlayerData.Instance.GetCurrentCourse().CourseId);
        // The coroutine keeps running while this awaits; if the connection fails, the chat stays
        // hidden.
        var connSuccessful = await Instance.WsService.ConnectToLearningActivity(courseId);
        if (connSuccessful)
        {
            UIChatController.Instance.ShowChat();
            UIChatController.Instance.RaiseChatWindow();
        }
    }
}

// Stand-in for the Unity project's questionnaire prefabs: the question pop-ups, their descriptions,
// NoQuestionnaire and MenuQuestionnaire, with the objects, tags and references their scripts use.
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class QuestionnaireScenes
{
    public static GameObject OpenQuestion() => Question("OpenQuestion", true);
    public static GameObject LikertScale() => Question("LikertScale", false);
    public static GameObject ChoiceQuestion() => Question("ChoiceQuestion", false);

    // QuestionManager fills QuestionName, Reward and the answers (tag AnswersWrapper); ConfirmSkip
    // starts as first sibling (behind the rest) and is raised by the Skip button.
    static GameObject Question(string name, bool open)
    {
        GameObject root = Obj(name, null, typeof(RectTransform), typeof(Canvas));
        root.tag = "Question";
        QuestionManager manager = root.AddComponent<QuestionManager>();
        Transform confirm = Obj("ConfirmSkip", root.transform, typeof(RectTransform)).transform;
        Btn(confirm, "SkipQuestion", manager.SkipQuestion);
        Btn(confirm, "Cancel", manager.CancelSkipQuestion);
        Label(root.transform, "QuestionName");
        Label(root.transform, "Reward");
        GameObject answers = Obj("Answers", root.transform, typeof(RectTransform));
        answers.tag = "AnswersWrapper";
        if (open)
            Field(answers.transform, "Answer");
        else
        {
            Button answer = Btn(answers.transform, "Answer", null);
            AnswerOption option = answer.gameObject.AddComponent<AnswerOption>();
            option.questionManager = manager;
            answer.onClick.AddListener(option.Toggle);
        }
        Btn(root.transform, "Info", manager.ShowInformation);
        Btn(root.transform, "Skip", manager.ConfirmSkipQuestion);
        Btn(root.transform, "Submit", manager.SubmitAnswer);
        Obj("LoadingBackground", root.transform, typeof(Image));
        return root;
    }

    public static GameObject OpenQuestionDescription() => Message("OpenQuestionDescription", "Write your answer in your own words.");
    public static GameObject LikertScaleDescription() => Message("LikertScaleDescription", "Choose the answer on the scale that fits you best.");
    public static GameObject ChoiceQuestionDescription() => Message("ChoiceQuestionDescription", "Choose the answers that fit.");
    public static GameObject NoQuestionnaire() => Message("NoQuestionnaire", "There is no questionnaire to answer.");

    public static GameObject MenuQuestionnaire()
    {
        GameObject root = Message("MenuQuestionnaire", "Questionnaires");
        QuestionnaireMenu menu = root.AddComponent<QuestionnaireMenu>();
        Btn(root.transform, "SkippedQuestions", menu.PreShowSkippedQuestions, "Skipped questions");
        Btn(root.transform, "EndQuestionnaire", menu.ShowEndQuestionnaire, "End-of-course questionnaire");
        return root;
    }

    // A pop-up with a text and a Close button that closes the top pop-up as the back key does.
    static GameObject Message(string name, string text)
    {
        GameObject root = Obj(name, null, typeof(RectTransform), typeof(Canvas));
        BackButton back = root.AddComponent<BackButton>();
        Label(root.transform, "Message", text);
        Btn(root.transform, "Close", back.GoBack);
        return root;
    }
}

/*
 * Wraps each server API call as a coroutine. A method builds its URL from appUrl plus a route and
 * query, then creates a Request, which adds the stored student's bearer token when one is present.
 * It may attach a JSON body and a content type, then yields until SendWebRequest completes.
 * ParseResult then turns the status and body into a Response for the callback and disposes the
 * request. The methods share no instance state, so one MobileServices can run several calls at
 * once, and nothing is sent until the returned IEnumerator is driven, for example by
 * StartCoroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using Assets.WebServices.Models;

namespace Assets.WebServices
{
    public class MobileServices
    {
        /// <summary>
        /// Static and shared by every call. Routes are appended as "/api/...", so this value
        /// carries no trailing slash, and changing it at run time redirects only calls that start
        /// afterwards.
        /// </summary>
        public static string appUrl = "https://learning.example/admin";

        /// <summary>
        /// The body is sent exactly as the caller serialized it; the Content-Type header tells the
        /// server it is JSON.
        /// </summary>
        public IEnumerator RegisterStudent(string jsonBody, Action<Response> callback)
        {
            var url = appUrl + "/api/Students";
            Request request = new Request(url, Method.POST);
            request.AddBody(jsonBody);
            request.AddHeader("Content-Type", "application/json");
            // Suspends until the transfer ends, network failure included. Only after this may
            // ParseResult read responseCode and the body, and it then disposes the request, so the
            // Request must not be reused.
            yield return request.request.SendWebRequest();
            request.ParseResult(callback);
        }

        public IEnumerator GetCourses(Action<Response> callback)
        {
            var url = appUrl + "/api/Courses";
            Request request = new Request(url, Method.GET);
            request.AddHeader("Content-Type", "application/json");
            yield return request.request.SendWebRequest();
            request.ParseResult(callback);
        }

        /// <summary>
        /// Fetches the student resource by id, inserted into the path as given, and asks for JSON
        /// through the Accept header.
        /// </summary>
        public IEnumerator GetSkillTree(string studentId, Action<Response> callback)
        {
            var url = appUrl + "/api/Students/" + studentId;
            Request request = new Request(url, Method.GET);
            request.AddHeader("Accept", "application/json");
            yield return request.request.SendWebRequest();
            request.ParseResult(callback);
        }

        public IEnumerator GetTheoryTask(string skillId, Action<Response> callback)
        {
            // The student id is read from GameController.storage when the coroutine starts
            // running, not when it is created, so the stored student must be set by then. skillId
            // goes into the query as given.
            var url = appUrl + "/api/Data/GetTheoryTask?skillId=" + skillId + "&studentId=" + GameController.storage.student.StudentId;
            Request request = new Request(url, Method.GET);
            yield return request.request.SendWebRequest();
            request.ParseResult(callback);
        }

        public IEnumerator AnswerTheoryTask(string jsonBody, Action<Response> callback)
        {
            var url = appUrl + "/api/Data/AnswerTheoryTask";
            Request request = new Request(url, Method.POST);
            request.AddBody(jsonBody);
            request.AddHeader("Content-Type", "application/json");
            yield return request.request.SendWebRequest();
            request.ParseResult(callback);
        }

        public IEnumerator GetPracticeTask(string skillId, Action<Response> callback)
        {
            // Same pattern as GetTheoryTask, against the practice route, and with the same
            // dependence on the stored student.
            var url = appUrl + "/api/Data/GetPracticeTask?skillId=" + skillId + "&studentId=" + GameController.storage.student.StudentId;

            Request request = new Request(url, Method.GET);
            yield return request.request.SendWebRequest();
            request.ParseResult(callback);
        }

        public IEnumerator AnswerPracticeTask(string jsonBody, Action<Response> callback)
        {
            var url = appUrl + "/api/Data/AnswerPracticeTask";
            Request request = new Request(url, Method.POST);
            request.AddBody(jsonBody);
            request.AddHeader("Content-Type", "application/json");
            yield return request.request.SendWebRequest();
            request.ParseResult(callback);
        }

        public IEnumerator GetHighscores(string courseId, Action<Response> callback)
        {
            // courseId is placed in the query string as given.
            var url = appUrl + "/api/Data/Highscores?courseId=" + courseId;
            Request request = new Request(url, Method.GET);
            yield return request.request.SendWebRequest();
            request.ParseResult(callback);
        }
        public IEnumerator JoinCourse(string token, string email, Action<Response> callback)
        {
            // Token and email are escaped, so characters such as '&' or '+' reach the server as typed.
            var url = appUrl + "/api/Data/JoinCourse?token=" + Uri.EscapeDataString(token) + "&email=" + Uri.EscapeDataString(email);
            Request request = new Request(url, Method.GET);
            yield return request.request.SendWebRequest();
            request.ParseResult(callback);
        }
        public IEnumerator SaveDetails(string name, string email, string studentID, Action<Response> callback)
        {
            // name and email are escaped while studentID is appended as given; all three travel in
            // the query string of a GET.
            var url = appUrl + "/api/Data/SaveDetails?name=" + Uri.EscapeDataString(name) + "&email=" + Uri.EscapeDataString(email) + "&studentID=" + studentID;
            Request request = new Request(url, Method.GET);
            yield return request.request.SendWebRequest();
            request.ParseResult(callback);
        }

        /// <summary>
        /// Sends the student with isConsentGiven as its consent; the Student object keeps its own
        /// value until the caller takes the server's answer.
        /// </summary>
        public IEnumerator UpdateStudent(Student student, bool isConsentGiven, Action<Response> callback)
        {
            // The path uses the student's id; only the consent flag is altered below.
            var url = appUrl + "/api/Students/" + student.StudentId;
            Request request = new Request(url, Method.PATCH);
            // The requested consent is swapped in only around ToJson and restored before the
            // yield, so other code running during the request sees the original value. Example:
            // with student.IsConsentGiven true and isConsentGiven false, the JSON says false while
            // the object still says true. ToJson serializes the whole Student, inventory and
            // question lists included.
            bool storedConsent = student.IsConsentGiven;
            student.IsConsentGiven = isConsentGiven;
            var studentJson = JsonUtility.ToJson(student);
            student.IsConsentGiven = storedConsent;
            request.AddBody(studentJson);
            request.AddHeader("Content-Type", "application/json");
            yield return request.request.SendWebRequest();
            request.ParseResult(callback);
        }

        public IEnumerator GetQuestionnaires(string courseID, Action<Response> callback)
        {
            // Questionnaire routes nest under /api/Course/{courseID}; both ids go into the path as
            // given.
            var url = appUrl + "/api/Course/" + courseID + "/Questionnaire";
            Request request = new Request(url, Method.GET);
            yield return request.request.SendWebRequest();
            request.ParseResult(callback);
        }

        public IEnumerator GetQuestionnaire(string courseID, string questionnaireID, Action<Response> callback)
        {
            var url = appUrl + "/api/Course/" + courseID + "/Questionnaire/" + questionnaireID;
            Request request = new Request(url, Method.GET);
            yield return request.request.SendWebRequest();
            request.ParseResult(callback);
        }

        public IEnumerator AnswerQuestion(string courseID, string questionnaireID, string jsonBody, Action<Response> callback)
        {
            // Posts the caller's JSON to the answer route of one questionnaire, identified by
            // course and questionnaire id.
            var url = appUrl + "/api/Course/" + courseID + "/Questionnaire/" + questionnaireID + "/Answer";
            Request request = new Request(url, Method.POST);
            request.AddBody(jsonBody);
            request.AddHeader("Content-Type", "application/json");
            yield return request.request.SendWebRequest();
            request.ParseResult(callback);
        }
    }
}

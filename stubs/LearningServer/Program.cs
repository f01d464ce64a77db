// Stand-in for the game's learning server: the REST routes under /admin that MobileServices calls, state in memory, seeded from data.json.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LearningServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        /// <summary>
        /// Builds the server without starting it. Arguments as for `dotnet run`: `--urls URL`, and
        /// `--data FILE` for another seed file (default: data.json next to the program).
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var dataPath = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            var store = new Store(dataPath);
            var app = builder.Build();
            app.UseWebSockets();
            MapRest(app, store);
            var socket = new LearningActivitySocket(store);
            app.Map("/ws/chat/la/{learningActivityId}", (HttpContext context, string learningActivityId) => socket.Handle(context, learningActivityId));
            return app;
        }

        private static void MapRest(WebApplication app, Store store)
        {
            var api = app.MapGroup("/admin/api");

            api.MapPost("/Students", async (HttpRequest request) =>
            {
                var name = Store.Str(await ReadBody(request), "Name");
                lock (store)
                {
                    if (string.IsNullOrWhiteSpace(name)) return Error(400, "Name is required");
                    if (store.Students.Any(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)))
                        return Error(409, "Name already taken: " + name);
                    var student = store.AddStudent(name);
                    return Json(new JsonObject { ["StudentId"] = student.StudentId, ["Name"] = student.Name, ["api_token"] = student.Token }, 201);
                }
            });

            api.MapGet("/Students/{id}", (string id) =>
            {
                lock (store)
                {
                    var student = store.StudentById(id);
                    if (student == null) return Error(404, "No student " + id);
                    return Json(store.SkillTree(store.Courses.Where(c => student.Courses.Contains(Store.Str(c, "CourseId"))), student));
                }
            });

            api.MapPatch("/Students/{id}", async (string id, HttpRequest request) =>
            {
                var body = await ReadBody(request) as JsonObject;
                lock (store)
                {
                    var student = store.StudentById(id);
                    if (student == null) return Error(404, "No student " + id);
                    if (body == null) return Error(400, "A student object is required");
                    student.Document = body;
                    return Json(body.DeepClone());
                }
            });

            api.MapGet("/Courses", (HttpRequest request) =>
            {
                lock (store)
                {
                    return Json(store.SkillTree(store.Courses, store.StudentByToken(request) ?? new StudentState()));
                }
            });

            api.MapGet("/Data/JoinCourse", (HttpRequest request, string token, string email) =>
            {
                lock (store)
                {
                    var student = store.StudentByToken(request);
                    if (student == null) return Error(401, "A bearer token naming a student is required");
                    var course = store.Courses.FirstOrDefault(c => Store.Str(c, "Token") == token);
                    if (course == null) return Error(404, "No course has the token " + token);
                    student.Courses.Add(Store.Str(course, "CourseId"));
                    if (!string.IsNullOrEmpty(email)) student.Email = email;
                    return Json(new JsonObject { ["CourseId"] = Store.Str(course, "CourseId"), ["Title"] = Store.Str(course, "Title") });
                }
            });

            api.MapGet("/Data/GetTheoryTask", (string skillId, string studentId) => GetTask(store, skillId, studentId, "TheoryTasks"));
            api.MapGet("/Data/GetPracticeTask", (string skillId, string studentId) => GetTask(store, skillId, studentId, "PracticalTasks"));
            api.MapPost("/Data/AnswerTheoryTask", async (HttpRequest request) => AnswerTask(store, await ReadBody(request), "TheoryTaskId"));
            api.MapPost("/Data/AnswerPracticeTask", async (HttpRequest request) => AnswerTask(store, await ReadBody(request), "PracticeTaskId"));

            api.MapGet("/Data/Highscores", (string courseId) =>
            {
                lock (store)
                {
                    if (store.CourseById(courseId) == null) return Error(404, "No course " + courseId);
                    var elements = new JsonArray();
                    foreach (var s in store.Students.Where(s => s.Courses.Contains(courseId))
                        .OrderByDescending(s => s.PointsIn(courseId)).ThenBy(s => s.Name))
                        elements.Add(new JsonObject { ["Name"] = s.Name, ["Points"] = s.PointsIn(courseId).ToString() });
                    return Json(new JsonObject { ["HighscoreElements"] = elements });
                }
            });

            api.MapGet("/Course/{courseId}/Questionnaire", (string courseId) =>
            {
                lock (store)
                {
                    if (store.CourseById(courseId) == null) return Error(404, "No course " + courseId);
                    var list = new JsonArray();
                    foreach (var q in store.QuestionnairesOf(courseId)) list.Add(q.DeepClone());
                    return Json(new JsonObject { ["Questionnaires"] = list });
                }
            });

            api.MapPost("/Course/{courseId}/Questionnaire/{questionnaireId}/Answer", async (string courseId, string questionnaireId, HttpRequest request) =>
            {
                var answers = (await ReadBody(request))?["answers"] as JsonArray;
                lock (store)
                {
                    var questionnaire = store.QuestionnairesOf(courseId).FirstOrDefault(q => Store.Str(q, "QuestionnaireID") == questionnaireId);
                    if (questionnaire == null) return Error(404, "No questionnaire " + questionnaireId + " in course " + courseId);
                    if (answers == null) return Error(400, "An answers list is required");
                    var recorded = new JsonArray();
                    foreach (var answer in answers)
                    {
                        var stored = answer.DeepClone().AsObject();
                        stored["QuestionnaireID"] = questionnaireId;
                        store.QuestionnaireAnswers.Add(stored);
                        recorded.Add(stored.DeepClone());
                    }
                    return Json(new JsonObject { ["answers"] = recorded });
                }
            });
        }

        /// <summary>The first task of the skill this student has not solved yet (the first task when all are).</summary>
        private static IResult GetTask(Store store, string skillId, string studentId, string listName)
        {
            lock (store)
            {
                var student = store.StudentById(studentId);
                if (student == null) return Error(404, "No student " + studentId);
                var skill = store.Skills.FirstOrDefault(s => Store.Str(s.Skill, "SkillId") == skillId).Skill;
                if (skill == null) return Error(404, "No skill " + skillId);
                var tasks = skill[listName].AsArray().Select(t => t.AsObject()).ToList();
                if (tasks.Count == 0) return Error(404, "Skill " + skillId + " has no such tasks");
                var task = tasks.FirstOrDefault(t => !student.Solved.Contains(Store.TaskId(t))) ?? tasks[0];
                return Json(store.TaskFor(task, student));
            }
        }

        /// <summary>Records an answer; a result other than "0" solves the task and its points count.</summary>
        private static IResult AnswerTask(Store store, JsonNode body, string idField)
        {
            lock (store)
            {
                var student = store.StudentById(Store.Str(body, "StudentId"));
                if (student == null) return Error(404, "No student " + Store.Str(body, "StudentId"));
                var taskId = Store.Str(body, idField);
                var found = store.Skills.FirstOrDefault(s => s.Skill[idField == "TheoryTaskId" ? "TheoryTasks" : "PracticalTasks"]
                    .AsArray().Any(t => Store.Str(t, idField) == taskId));
                if (found.Skill == null) return Error(404, "No task " + taskId);
                student.Answers.Add(body.DeepClone());
                var result = Store.Str(body, "Result");
                var solved = !string.IsNullOrEmpty(result) && result != "0";
                if (solved)
                {
                    student.Solved.Add(idField + ":" + taskId);
                    var courseId = Store.Str(found.Course, "CourseId");
                    student.Points[courseId] = student.PointsIn(courseId) + Store.Int(body, "Points") + Store.Int(body, "Coins");
                }
                var skill = store.SkillFor(found.Skill, student, true);
                return Json(new JsonObject
                {
                    ["StudentId"] = student.StudentId,
                    [idField] = taskId,
                    ["Solved"] = solved,
                    ["SkillId"] = Store.Str(skill, "SkillId"),
                    ["TheoryMeasure"] = skill["TheoryMeasure"].DeepClone(),
                    ["PracticeMeasure"] = skill["PracticeMeasure"].DeepClone(),
                    ["Points"] = student.PointsIn(Store.Str(found.Course, "CourseId")).ToString()
                });
            }
        }

        private static async Task<JsonNode> ReadBody(HttpRequest request)
        {
            var text = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
            try { return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text); }
            catch (JsonException) { return null; }
        }

        private static IResult Json(JsonNode node, int status = 200)
        {
            return Results.Text(node.ToJsonString(Store.JsonOptions), "application/json", Encoding.UTF8, status);
        }

        private static IResult Error(int status, string message)
        {
            return Json(new JsonObject { ["error"] = message }, status);
        }
    }

    /// <summary>A registered student: the seeded data is shared, progress is kept per student.</summary>
    public class StudentState
    {
        public string StudentId;
        public string Name;
        public string Email;
        public string Token;
        public JsonObject Document;
        public HashSet<string> Courses = new HashSet<string>();
        public HashSet<string> Solved = new HashSet<string>();
        public Dictionary<string, int> Points = new Dictionary<string, int>();
        public List<JsonNode> Answers = new List<JsonNode>();

        public int PointsIn(string courseId)
        {
            return Points.TryGetValue(courseId, out var points) ? points : 0;
        }
    }

    /// <summary>The seeded courses and questionnaires, and the students registered since start.</summary>
    public class Store
    {
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public readonly List<JsonObject> Courses;
        public readonly List<JsonObject> Questionnaires;
        public readonly List<(JsonObject Course, JsonObject Skill)> Skills = new List<(JsonObject, JsonObject)>();
        public readonly List<StudentState> Students = new List<StudentState>();
        public readonly List<JsonNode> QuestionnaireAnswers = new List<JsonNode>();

        public Store(string dataPath)
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            var data = JsonNode.Parse(File.ReadAllText(dataPath), null, options);
            Courses = data["Courses"].AsArray().Select(c => c.AsObject()).ToList();
            Questionnaires = (data["Questionnaires"]?.AsArray() ?? new JsonArray()).Select(q => q.AsObject()).ToList();
            foreach (var course in Courses)
                foreach (var skill in course["Skills"].AsArray())
                    Skills.Add((course, skill.AsObject()));
        }

        public StudentState AddStudent(string name)
        {
            var student = new StudentState { StudentId = (Students.Count + 1).ToString(), Name = name, Token = Guid.NewGuid().ToString("N") };
            Students.Add(student);
            return student;
        }

        public StudentState StudentById(string id)
        {
            return Students.FirstOrDefault(s => s.StudentId == id);
        }

        public StudentState StudentByToken(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ")) return null;
            var token = header.Substring("Bearer ".Length).Trim();
            return Students.FirstOrDefault(s => s.Token == token);
        }

        public JsonObject CourseById(string id)
        {
            return Courses.FirstOrDefault(c => Str(c, "CourseId") == id);
        }

        public IEnumerable<JsonObject> QuestionnairesOf(string courseId)
        {
            return Questionnaires.Where(q => Str(q, "CourseID") == courseId);
        }

        public JsonObject PracticeTask(string practiceTaskId)
        {
            return Skills.SelectMany(s => s.Skill["PracticalTasks"].AsArray()).FirstOrDefault(t => Str(t, "PracticeTaskId") == practiceTaskId)?.AsObject();
        }

        /// <summary>The courses as the game's SkillTree, with this student's flags and measures.</summary>
        public JsonObject SkillTree(IEnumerable<JsonObject> courses, StudentState student)
        {
            var list = new JsonArray();
            foreach (var seeded in courses)
            {
                var course = new JsonObject();
                foreach (var field in new[] { "CourseId", "Title", "Description", "Knowledge" }) course[field] = seeded[field]?.DeepClone();
                var skills = new JsonArray();
                var unlocked = true;
                foreach (var seededSkill in seeded["Skills"].AsArray())
                {
                    var skill = SkillFor(seededSkill.AsObject(), student, unlocked);
                    unlocked = unlocked && (double)skill["TheoryMeasure"] == 1 && (double)skill["PracticeMeasure"] == 1;
                    skills.Add(skill);
                }
                course["Skills"] = skills;
                list.Add(course);
            }
            return new JsonObject { ["Courses"] = list };
        }

        /// <summary>A skill with its tasks' Unlocked flags; each measure is the solved share of its tasks.</summary>
        public JsonObject SkillFor(JsonObject seeded, StudentState student, bool unlocked)
        {
            var skill = seeded.DeepClone().AsObject();
            foreach (var listName in new[] { "TheoryTasks", "PracticalTasks" })
            {
                var tasks = new JsonArray();
                var solved = 0;
                foreach (var task in seeded[listName].AsArray())
                {
                    var copy = TaskFor(task.AsObject(), student);
                    if ((bool)copy["Unlocked"]) solved++;
                    tasks.Add(copy);
                }
                skill[listName] = tasks;
                double measure = tasks.Count == 0 ? 1 : (double)solved / tasks.Count;
                var prefix = listName == "TheoryTasks" ? "Theory" : "Practice";
                skill[prefix + "Measure"] = measure;
                skill[prefix + "MeasureAdaptive"] = measure;
            }
            skill["SkillUnlocked"] = unlocked;
            return skill;
        }

        public JsonObject TaskFor(JsonObject seeded, StudentState student)
        {
            var task = seeded.DeepClone().AsObject();
            task["Unlocked"] = student.Solved.Contains(TaskId(seeded));
            return task;
        }

        public static string TaskId(JsonNode task)
        {
            return Str(task, "TheoryTaskId") != null ? "TheoryTaskId:" + Str(task, "TheoryTaskId") : "PracticeTaskId:" + Str(task, "PracticeTaskId");
        }

        public static string Str(JsonNode node, string key)
        {
            return node is JsonObject obj && obj[key] is JsonValue value ? value.ToString() : null;
        }

        public static int Int(JsonNode node, string key)
        {
            return int.TryParse(Str(node, key), out var number) ? number : 0;
        }
    }
}

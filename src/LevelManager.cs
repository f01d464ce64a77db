/*
 * Runs the end of a level and reports its outcome to the server. GameOver and LevelPassed share
 * the levelEnd flag, so only the first of the two called in a level takes effect, and each shows
 * its popup after a 1.5 second delay. SendResult fills the shared theoryResponse object, which
 * Awake creates and other scripts add events to. It then serialises that object to JSON and passes
 * it to the mobile services coroutine, whose callback OnSubmitCompleted clears the theory question
 * state.
 */
using System.Collections;
using Assets.WebServices;
using Assets.WebServices.Models;
using Assets.WebServices.Models.Request;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Set once by GameOver or LevelPassed; Player reads it through IsLevelEnded to stop movement,
	/// shooting and damage.
	/// </summary>
	[HideInInspector]
	public bool levelEnd;

	public static LevelManager Instance;

	[HideInInspector]
	public AnswerTheoryTask theoryResponse;

	private void Awake()
	{
		Instance = this;
		// A new response is created each time this component wakes, so events such as player shots
		// collected during play belong to this level only.
		theoryResponse = new AnswerTheoryTask();
	}

	private void Start()
	{
		// The tutorial popup appears once per stored profile, and only in scenes that have a
		// Player.
		if (!GameController.storage.isTheoreticalTutorialShown && Player.Instance != null)
		{
			GameController.storage.isTheoreticalTutorialShown = true;
			GameController.Instance.InstantiatePopUp("TheoreticalTutorial");
		}
	}

	public void GameOver()
	{
		if (!levelEnd)
		{
			levelEnd = true;
			if (Player.Instance != null)
			{
				// Deactivating the player stops its Update, so no further input or shots reach the
				// level during the delay.
				Player.Instance.gameObject.SetActive(false);
			}
			StartCoroutine(GameOverAction());
		}
	}

	private IEnumerator GameOverAction()
	{
		yield return new WaitForSeconds(1.5f);
		GameController.Instance.InstantiatePopUp("Failed");
	}

	public void LevelPassed()
	{
		if (!levelEnd)
		{
			levelEnd = true;
			SoundEffects.Instance.PlayClick();
			StartCoroutine(LevelPassedAction());
		}
	}

	private IEnumerator LevelPassedAction()
	{
		yield return new WaitForSeconds(1.5f);
		GameController.Instance.InstantiatePopUp("TheoryQuestion");
	}

	public bool IsLevelEnded()
	{
		return levelEnd;
	}

	public void SendResult(int result, int totalCoins, string answer = "-", int attempts = 0)
	{
		// Nothing is sent unless a theory task is active, and the coin award below is skipped as
		// well.
		if (!TheoryManager.isActive)
		{
			return;
		}
		// Coins are credited only for a positive result; a loss with result 0 still sends the
		// report.
		if (result > 0)
		{
			GameController.storage.student.Coins += totalCoins;
		}
		Instance.theoryResponse.TheoryTaskId = PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].TheoryTasks[SkillsManager.theoreticalTaskIndex].TheoryTaskId;
		Instance.theoryResponse.LearningId = PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].LearningId;
		Instance.theoryResponse.StudentId = GameController.storage.student.StudentId;
		Instance.theoryResponse.SessionDuration = ((int)Time.timeSinceLevelLoad).ToString();
		Instance.theoryResponse.Result = result.ToString();
		Instance.theoryResponse.Answer = answer;
		Instance.theoryResponse.Points = totalCoins.ToString();
		Instance.theoryResponse.Attempts = attempts.ToString();
		Instance.theoryResponse.SessionDuration = ((int)Time.timeSinceLevelLoad).ToString();
		if (Player.Instance != null)
		{
			// Shooter levels send health as a fraction, so 50 of 100 gives 0.5, while platformer
			// levels send the raw health value.
			Instance.theoryResponse.Health = (Player.Instance.health / Player.Instance.maxHealth).ToString();
		}
		else if (PlayerPlatformer.Instance != null)
		{
			Instance.theoryResponse.Health = PlayerPlatformer.Instance.health.ToString();
		}
		if (MapGeneration.Instance != null)
		{
			Map map = new Map();
			map.Seed = MapGeneration.Instance.seed;
			map.Width = MapGeneration.Instance.width.ToString();
			map.Height = MapGeneration.Instance.height.ToString();
			Instance.theoryResponse.Map = map;
		}
		// The stored log is attached by reference and is serialised before its Logs are cleared
		// further down.
		Instance.theoryResponse.Log = GameController.storage.Log;
		Instance.theoryResponse.Log.Student = GameController.storage.student;
		// Unlocked becomes true on any nonzero result and is never reset to false here.
		PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].TheoryTasks[SkillsManager.theoreticalTaskIndex].Unlocked |= result != 0;
		Instance.theoryResponse.TasksSolved = Instance.theoryResponse.GetTheoreticalTasksSolved();
		string jsonData = JsonUtility.ToJson(Instance.theoryResponse);
		// After serialising, the log restarts with a single entry for the current screen.
		GameController.storage.Log.Logs.Clear();
		GameController.storage.Log.Logs.Add(new LogItem(GameController.currentScreen.ToString()));
		StartCoroutine(PlayerData.Instance.MobileServices.AnswerTheoryTask(jsonData, OnSubmitCompleted));
		PlayerData.SkillTree.UpdateRequired = true;
	}

	private void OnSubmitCompleted(Response response)
	{
		if (!response.IsError)
		{
			Debug.Log("OnSubmitCompleted:true");
		}
		else
		{
			Debug.Log("OnSubmitCompleted:false");
		}
		// Runs whether or not the request reported an error.
		TheoryQuestion.isActive = false;
		if (ConnectingToServer.isActive)
		{
			GameController.Instance.BackButton();
		}
	}
}

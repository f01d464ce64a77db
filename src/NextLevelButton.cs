/*
 * Handles the level end buttons, either moving on to the next theory task or loading the practice
 * map.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NextLevelButton : MonoBehaviour
{
	private void Start()
	{
		int theoreticalTaskIndex = SkillsManager.theoreticalTaskIndex;
		int taskCount = PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].TheoryTasks.Length;
		// With 3 tasks the button hides at index 2, because no index 3 exists.
		if (theoreticalTaskIndex + 1 >= taskCount)
		{
			gameObject.SetActive(false);
		}
	}

	public void LoadNextLevel()
	{
		PlayerData.Instance.LogOption("Next Level");
		GameController.Instance.NextLevelButton(SkillsManager.theoreticalTaskIndex + 1);
	}

	public void LoadFirstLevel()
	{
		FadeScript.Instance.LevelLoader(Screens.PracticeMap, "", LoadSceneMode.Single);
	}
}

/*
 * Shows one skill of the current course as a button, with its title and, for unlocked skills, a
 * check icon and combined progress. A click stores the skill index in SkillsManager.skillIndex and
 * loads the skill screen, which reads that index.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillsBtn : MonoBehaviour
{
    [HideInInspector]
    public int skillIndex;

    public Text title;
    public Text percentageText;
    public Image progressBar;
    public Image icon;
    public Sprite checkSprite;
    public GameObject separator1;
    public GameObject separator2;

    void Start()
    {
        title.text = PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[skillIndex].Title;

        if (PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[skillIndex].SkillUnlocked)
        {
            icon.sprite = checkSprite;
            // Progress is the mean of theory and practice: 0.5 and 0.8 give 0.65, shown as 65%.
            float fillAmount = (float)((PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[skillIndex].TheoryMeasure + PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[skillIndex].PracticeMeasure) / 2);
            progressBar.fillAmount = fillAmount;
            percentageText.text = ((int)(fillAmount * 100)).ToString() + "%";
            percentageText.gameObject.SetActive(true);

        }
    }

    public void Click()
    {
        PlayerData.Instance.LogOption("Skill - " + PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[skillIndex].Title);

        SkillsManager.skillIndex = skillIndex;
        FadeScript.Instance.LevelLoader(Screens.Skill);
    }
}

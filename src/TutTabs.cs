/*
 * Switches between three panels, description, code and output, and highlights the chosen tab
 * button. Start hides the second and third panels and colours the first button as selected. SetTab
 * shows only the chosen panel, recolours every button, shows the cover except on the code tab, and
 * records the switch as a timestamped Tab in TutPracticeManager's response. On the code tab it
 * also advances tutorial step 2 or sets up step 10.
 */
using Assets.WebServices.Models.Request;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutTabs : MonoBehaviour {

    public List<GameObject> Panels;
    public GameObject cover;

    // Use this for initialization
    void Start()
    {
        // Panels needs at least three entries; panel 0 keeps its scene state.
        Panels[1].SetActive(false);
        Panels[2].SetActive(false);

        // The first Button found is treated as tab 0's button.
        var button = GetComponentInChildren<Button>();
        Color selectedTab;
        ColorUtility.TryParseHtmlString("#11A8AB", out selectedTab);
        ColorBlock colorBlock = button.colors;
        colorBlock.normalColor = selectedTab;
        button.colors = colorBlock;
    }

    public void SetTab(int index)
    {
        foreach (GameObject panel in Panels)
        {
            panel.SetActive(false);
        }
        Panels[index].SetActive(true);
        // buttons[index] is highlighted below, so button order in the hierarchy must match Panels.
        var buttons = GetComponentsInChildren<Button>();
        foreach (Button button in buttons)
        {
            Color notSelectedTab;
            ColorUtility.TryParseHtmlString("#1F253D", out notSelectedTab);
            ColorBlock colorBlock = button.colors;
            colorBlock.normalColor = notSelectedTab;
            button.colors = colorBlock;
        }
        if (index == 1) //code
        {
            cover.SetActive(false);
        }
        else
        {
            cover.SetActive(true);
        }
        Color selectedTab;
        ColorUtility.TryParseHtmlString("#11A8AB", out selectedTab);
        ColorBlock selectedColorBlock = buttons[index].colors;
        selectedColorBlock.normalColor = selectedTab;
        buttons[index].colors = selectedColorBlock;
        // Any index other than 0 or 1 is recorded as Output.
        var answerTab = new Tab();
        if (index == 0)
        {
            answerTab.Name = "Description";
        }
        else if (index == 1)
        {
            answerTab.Name = "Code";
        }
        else
        {
            answerTab.Name = "Output";
        }
        // The UTC time, formatted with the current culture.
        answerTab.Time = DateTime.UtcNow.ToString();
        TutPracticeManager.Instance.practiceResponse.Tabs.Add(answerTab);

        // Opening the code tab at step 2 advances the tutorial and returns, skipping the step-10
        // setup.
        if(index == 1 && TutTutorialManager.instance.tutoralIndex == 2)
        {
            TutTutorialManager.instance.TriggerNextEvent();
            return;
        }

        // At step 10 it points the arrow at the error line, tints its disabled colour red at alpha
        // 200, and shows the cover again, overriding the hide above.
        if (index == 1 && TutTutorialManager.instance.tutoralIndex == 10)
        {
            TutTutorialManager.instance.setArrow("errorCodeLine", "bottomLeft");
            var errorLineField = TutTutorialManager.instance.errorCodeLine.GetComponentInChildren<InputField>();
            ColorBlock errorColorBlock = errorLineField.colors;
            errorColorBlock.disabledColor = new Color32(255, 0, 0, 200);
            errorLineField.colors = errorColorBlock;
            TutTutorialManager.instance.tutorialArrow.SetActive(true);
            cover.SetActive(true);
        }
    }
}

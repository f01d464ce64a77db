using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.WebServices.Models.Request;
using System;

/// <summary>
/// Switches between the Description, Code and Output panels, highlights the chosen tab and logs
/// each switch.
/// </summary>
public class Tabs : MonoBehaviour {

    public GameObject cover;
    public List<GameObject> Panels;
    // Use this for initialization
    void Start () {
        // Panels must hold at least three entries; indexes 1 and 2 are used directly.
        Panels[1].SetActive(false);
        Panels[2].SetActive(false);
        Keyboard.Instance.gameObject.SetActive(false);
        Button btn = GetComponentInChildren<Button>();
        Color color = new Color();
        // Set the default color as selected color
        ColorUtility.TryParseHtmlString("#11A8AB", out color);
        ColorBlock colorBlockBtn = btn.colors;
        colorBlockBtn.normalColor = color;
        btn.colors = colorBlockBtn;
    }

    /// <summary>
    /// index must be 0, 1 or 2 and match both the Panels order and the order of the child buttons.
    /// </summary>
    public void SetTab(int index)
    {
         
        // Disable the keyboard on description and on the output panel
        if (index == 0 || index == 2)
        {
            Keyboard.Instance.gameObject.SetActive(false);
        }
        else
        {
            Keyboard.Instance.gameObject.SetActive(true);
        }

        // Set the panels to disabled
        foreach(var panel in Panels)
        {
            panel.SetActive(false);
        }
        // Set the selected panel
        Panels[index].SetActive(true);

        var tabs = GetComponentsInChildren<Button>();

        // Set all the button default and the selected to selected
        foreach(var tab in tabs)
        {
            // Every button is reset to the default colour first so only one tab stays highlighted.
            Color color = new Color();
            // Set the colors like the png files
            ColorUtility.TryParseHtmlString("#1F253D", out color);
            ColorBlock colorBlockBtn = tab.colors;
            colorBlockBtn.normalColor = color;
            tab.colors = colorBlockBtn;
        }
        // Hide the cover, that is under the code from the description
        if (index == 1)
        {
            cover.SetActive(false);
        }
        else
        {
            cover.SetActive(true);
        }
        Color selectedColor = new Color();
        ColorUtility.TryParseHtmlString("#11A8AB", out selectedColor);
        ColorBlock selectedColorBlock = tabs[index].colors;
        selectedColorBlock.normalColor = selectedColor;
        tabs[index].colors = selectedColorBlock;


        // Any index other than 0 or 1 is logged as Output.
        Tab newTab = new Tab();
        if (index == 0) 
            newTab.Name = "Description";
        else if (index == 1)
            newTab.Name = "Code";
        else
            newTab.Name = "Output";
        newTab.Time = DateTime.UtcNow.ToString();

        // Save the tab settings and when when the it occured
        PracticeManager.Instance.practiceResponse.Tabs.Add(newTab);
    }
}

/*
 * A level button: its sibling position gives a zero-based level, shown one-based on its first
 * child's Text, and a click loads the Level screen with "Level" plus that index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Level : MonoBehaviour
{
    private int level;

    private void Start()
    {
        level = transform.GetSiblingIndex();

        transform.GetChild(0).GetComponent<Text>().text = (level + 1).ToString();
    }

    public void Click()
    {
        FadeScript.Instance.LevelLoader(Screens.Level, "Level" + level);
    }
}

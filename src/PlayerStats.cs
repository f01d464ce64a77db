/*
 * Tracks collected disks against registered disks for a level, and a separate coin counter,
 * writing both to UI text. Collecting the last registered disk tells LevelManager the level is
 * passed.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.WebServices.Models;

public class PlayerStats : MonoBehaviour
{
    public static PlayerStats Instance;

    public Image healthBar;

    [HideInInspector]
    public int totalDisks;
    [HideInInspector]
    public int disks;       
    public Text disksText;    
    [HideInInspector]
    public int coins;
    public Text energyText;

    void Awake() {
        Instance = this;
    }

    void Start()
    {
        
    }

    /// <summary>
    /// Each disk registers once, raising the target count.
    /// </summary>
    public void RegisterDisk() {
        totalDisks++;

        UpdateDisk();
        
    }

    public void UpdateDisk() {
        disksText.text = disks + "/" + totalDisks;            
    }

    public void DiskCollected() {
        disks++;

        UpdateDisk();

        SoundEffects.Instance.PickUpSound();

        CheckResult();
    }

    /// <summary>
    /// Runs after every pickup: with 5 registered disks, the fifth pickup shows 5/5 and passes the
    /// level.
    /// </summary>
    public void CheckResult() {
        if (disks == totalDisks) {
            LevelManager.Instance.LevelPassed();            
        }
    }

    public void AddCoins() {
        coins+=30;

        UpdateEnergy();

    }

    public void UpdateEnergy() {
        energyText.text = coins.ToString();            
    }
}

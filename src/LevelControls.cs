using UnityEngine;
using UnityEngine.UI;


public class LevelControls : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void Pause(){
        GameController.Instance.InstantiatePopUp("DiskCategories");
        // Setting the time scale to 0 pauses physics and scaled time until something sets it back.
        Time.timeScale = 0f;
    }
}

using UnityEngine;
using UnityEngine.SceneManagement;

public class CallGameController : MonoBehaviour
{
    void Awake() {        
        // Caps the frame rate at 62 frames per second.
        Application.targetFrameRate = 62;

        // Instantiate names the copy "GameController(Clone)". This lookup keeps a single
        // persistent controller when the splash scene loads again.
        if (GameObject.Find("GameController(Clone)") == null){
             DontDestroyOnLoad(Instantiate(Resources.Load("GameController")) as GameObject);             
       
             // Loaded additively, so the current scene stays open; once, as its objects are kept.
             SceneManager.LoadSceneAsync("DontDestroy", LoadSceneMode.Additive);
        }   

    } 

    void Start()
    {
      
    }

    void Update()
    {
       
    }   
}

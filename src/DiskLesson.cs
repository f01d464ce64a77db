using UnityEngine;
using UnityEngine.UI;

public class DiskLesson : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void Disk(){
        // Opens the "Learning" popup.
        GameController.Instance.InstantiatePopUp("Learning");
    }
}

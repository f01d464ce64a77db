using UnityEngine;

public class DiskCategories : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Opens the "Disks" popup.
    /// </summary>
    public void BasicConcepts() {
        GameController.Instance.InstantiatePopUp("Disks");
    }
}

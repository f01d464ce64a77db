using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enables some of the objects on start, used in level generation
/// </summary>
public class RandomObjectEnabler : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> objects;

    [SerializeField]
    private int pickCount;

    private void Start()
    {
        // Cannot pick more objects than the list has; picked objects are removed so none is chosen
        // twice.
        pickCount = Mathf.Clamp(pickCount, 0, objects.Count);
        for (int i = 0; i < pickCount; i++)
        {
            int randomChoice = UnityEngine.Random.Range(0, objects.Count);
            GameObject randomObject = objects[randomChoice];
            randomObject.SetActive(true);
            objects.Remove(randomObject);
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

public class OutputMismatch : MonoBehaviour
{
    public Text expectingOutput,  yourOutput;

    // Start is called before the first frame update
    void Start()
    {
        // Shows the expected solution and the actual output side by side when the popup starts.
        expectingOutput.text = PracticeManager.Instance.practiceTask.Solution;
        yourOutput.text = PracticeManager.Instance.outputText.text;
    }

}

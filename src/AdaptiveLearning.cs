using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Picks question difficulty on a 1..100 scale from the bank and nudges it after each answer,
/// shrinking the step as more questions are asked.
/// </summary>
public class AdaptiveLearning : MonoBehaviour
{
    // ability of student
    public double ability;
    // difficulty value of item
    private double D;

    // sum of all item difficulties
    private double H;
    // number l of cases
    private double L;
    // number of correct answers (right cases)
    private double R;

    public GameObject questionText;
    // Item Bank
    // choose item that matches best to the ability of student
    private List<double> itemBank;

    // Start is called before the first frame update
    void Start()
    {
        itemBank = new List<double>();
        // The starting difficulty is the inspector ability value, snapped to the nearest bank item
        // in BeginProcess.
        D = ability; // first value for the difficulty e.g. 50
        itemBank.Add(10);
        itemBank.Add(30);
        itemBank.Add(50);
        itemBank.Add(70);
        itemBank.Add(90);
        BeginProcess();
       
    }

    private void BeginProcess() {
        // select / calculate item from item bank
        double item = FindItemInBank(D);
        D = item;
        // item response theory
        RaschModel(D, ability);
        ShowQuestion(item);
    }

    public void ProcessRespond(int score) {
        // score 1 = right; score 0 = wrong
        // increase L = number of all times (questions were asked)
        L++;
        // add sum of each previous item difficulty
        H = H + D;

        if(score == 0) {
            // The step shrinks with the number of answers: 20 after the first, 10 after the
            // second, 5 after the fourth.
            double decreaser = 20 / L;
            D = D - decreaser;
        }

        if(score == 1) {
            double increaser = 20 / L;
            D = D + increaser;
            R++;
        }

        // a counts wrong answers; the branches below add or subtract 0.5 so the log ratio and S
        // stay finite when all answers are right or all wrong.
        double a = L - R;
        double b = 0;
        double S = 0;

        // case negativ
        if (a == 0) {
            b = H / L + Math.Log((R - 0.5) / (a + 0.5));
            S = L / ((R - 0.5) * (a + 0.5));
        } 
        // case positiv
        else if (R == 0) {
            b = H / L + Math.Log((R + 0.5) / (a - 0.5));
            S = L / ((R + 0.5) * (a - 0.5));
        } 
        // case mixed
        else {
            b = H / L + Math.Log(R / a);
            S = L / (R * a);
        }
        Debug.Log("D: " + D + " B: " + b + " S: " + S);

        
        BeginProcess();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Returns the bank value closest to difficulty; on a tie the earlier item wins because the
    /// comparison is strict. An empty bank returns 0.
    /// </summary>
    private double FindItemInBank(double difficulty) {
        // https://stackoverflow.com/questions/10550708/find-closest-number-above-or-below-a-certain-number
        // https://stackoverflow.com/questions/2283494/finding-closest-value-in-an-array
        double diff = Int32.MaxValue;
        double result = 0;

        foreach(double item in itemBank) {
            double d = Math.Abs(difficulty - item);
            if(d < diff) {
                diff = d;
                result = item;
            }
            
        }
        return result;
    }

    private void ShowQuestion(double item) {
        questionText.GetComponent<Text>().text = "" + item;
    }

    // item difficulty / latent ability
    private double RaschModel(double itemDifficulty, double latentAbility) {
        double ability = ScaleDifficulty(latentAbility);
        double difficulty = ScaleDifficulty(itemDifficulty);

        // exp -> euler function e ^ x
        double power = Math.Exp(ability - difficulty);
        double probability = power / (1 + power);

        return probability;
    }

    /// <summary>
    /// Maps 1..100 linearly onto -3..3, e.g. 50 becomes (49 * 6 / 99) - 3, about -0.03.
    /// </summary>
    private double ScaleDifficulty(double value) {
        // https://stackoverflow.com/questions/4614177/how-to-scale-a-range-of-numbers-say-vary-between-10-40-to-0-100
        int[] itemParts = { 1, 100 };
        int[] converterParts = { -3, 3 };

        return (value - itemParts[0]) * (converterParts[1] - converterParts[0])
            / (itemParts[1] - itemParts[0])
            + converterParts[0];
    }
}

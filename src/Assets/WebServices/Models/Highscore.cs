/*
 * Shapes for highscore JSON: a wrapper holding an array of entries, each a name with points kept
 * as text.
 */
using System;

namespace Assets.WebServices.Models
{
    [Serializable]
    public class Highscores
    {
        public Highscore[] HighscoreElements;

    }

    [Serializable]
    public class Highscore
    {
        public string Name;
        public string Points;
    }
}

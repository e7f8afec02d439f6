using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace XboxMathGames
{
    //-----------------------------------------------------------------------------
    // Stats Class
    // Format of stats is as follows:
    // Gamertag
    // Questions Answered
    // Questions Correct
    // Highest Score
    // Total Score
    // Games Played
    // Games Won
    // Average Answer Time
    // Total Answer Time
    //-----------------------------------------------------------------------------
    public class Stats
    {
        // Variables saved to a file
        public String gamerTag;        // Gamer Tag
        public int QuestionsAnswered;  // Number of questions answered
        public int QuestionsCorrect;   // Number of questions answered correctly
        public int HighestScore;       // Highest Score
        public int TotalScore;         // Total score for all time
        public int GamesPlayed;        // Games played
        public int GamesWon;           // Games won
        /// <summary>
        /// Level and the fields below it are not saved; Refresh recomputes them.
        /// </summary>
        public int Level;
        public double AverageAnswerTime;    // Average answer time
        public double TotalAnswerTime;      // Total Answer Time

        // "false" variables that get updated every time
        public double Skill;	// User's Skill
        public double Progress;
        public double PercentageCorrect;
        public string MathleteLevel;
        #region Constructors

        // Standard constructor (sets all to 0)
        public Stats(Gamer gamer)
        {
            // All counters other than the tag start at 0.
            gamerTag = gamer.Gamertag;
        }

        // Constructor to pass in from file
        public Stats(BinaryReader reader)
        {
            // The read order must match Save field for field, or existing files are read wrongly.
            gamerTag = reader.ReadString();
            QuestionsAnswered = reader.ReadInt32();
            QuestionsCorrect = reader.ReadInt32();
            HighestScore = reader.ReadInt32();
            TotalScore = reader.ReadInt32();
            GamesPlayed = reader.ReadInt32();
            GamesWon = reader.ReadInt32();
            AverageAnswerTime = reader.ReadDouble();
            TotalAnswerTime = reader.ReadDouble();
        }

        #endregion

        #region Methods

        // Saves Stats
        public void Save(BinaryWriter writer)
        {
            writer.Write(gamerTag);
            writer.Write(QuestionsAnswered);
            writer.Write(QuestionsCorrect);
            writer.Write(HighestScore);
            writer.Write(TotalScore);
            writer.Write(GamesPlayed);
            writer.Write(GamesWon);
            writer.Write(AverageAnswerTime);
            writer.Write(TotalAnswerTime);
        }

        // Refreshes false stats
        public void Refresh()
        {
            // Rounded to two decimals through decimal, e.g. 7 of 9 gives 77.78.
            if (QuestionsCorrect == 0 || QuestionsAnswered == 0)
            {
                PercentageCorrect = 0;
            }
            else
            {
                PercentageCorrect = (double)Math.Round((
                    (decimal)QuestionsCorrect / QuestionsAnswered) * 100, 2);
            }
            // These three steps reduce to HighestScore / 16000.
            double temp16000high = 16000 - HighestScore;
            double tempnewhigh = temp16000high / 16000;
            double tempopposite = 1 - tempnewhigh;

            // Each game played adds 1% to the factor, e.g. 50 games give 1.5.
            double tempgamesplayed = GamesPlayed / 100d;
            double tempgamesplayedplus = 1 + tempgamesplayed;
            double tempgamesoverall = tempopposite * tempgamesplayedplus;

            double tempgetnumcorrect;

            // With no answers yet the accuracy factor is 1, not 0.
            if (QuestionsAnswered != 0)
                tempgetnumcorrect = QuestionsCorrect / (double)QuestionsAnswered;
            else
                tempgetnumcorrect = 1;
            
            double tempresult = tempgamesoverall * tempgetnumcorrect;

            // An average answer time over 7000 ms makes this factor, and so Skill, negative.
            double tempspeed = 7000 - AverageAnswerTime;
            double tempnewspeed = tempspeed / 7000;

            double tempfinaloverall = tempresult * tempnewspeed;



            // Example: highest 8000, 50 games, 80% correct and a 3500 ms average give 0.5 × 1.5 ×
            // 0.8 × 0.5 × 100 = 30.
            Skill = tempfinaloverall * 100;



            // mathLevelBoundaries needs NumberOfLevels + 1 entries. A total at or past the last
            // bound leaves Level as it was.
            for (int i = 0; i < MathleteLevels.NumberOfLevels; i++)
            {
                if (TotalScore < MathleteLevels.mathLevelBoundaries[i + 1])
                {
                    MathleteLevel = MathleteLevels.mathleteLevels[i];
                    Level = i;
                    break;
                }
            }
            double start = MathleteLevels.mathLevelBoundaries[Level + 1] - MathleteLevels.mathLevelBoundaries[Level];
            double current = TotalScore - MathleteLevels.mathLevelBoundaries[Level];
            // Fraction of the way through the current level, e.g. bounds 1000 and 3000 with a
            // total of 1500 give 0.25.
            Progress = current/start;

        }

        #endregion
    }
}

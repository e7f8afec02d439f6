/*
 * Keeps one gamer's set of 21 trophies, created fresh from a Gamer or read back from a binary
 * stream, and written out by Save. Save writes the gamer tag and then each trophy's ID and
 * Achieved flag, in the order the reading constructor expects. Refresh shifts every trophy down
 * into the player's own row on its first call. It then asks each trophy, in index order, to
 * re-evaluate itself against the player's score, chain, games played, skill, answer time and
 * accuracy. TrophyText gives the description for each trophy ID.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;

using System.IO;

namespace XboxMathGames
{
    public class Awardments
    {
        /// <summary>
        /// numberOfAwardments is declared before TrophyText, and static initializers run in text
        /// order, so InitialiseTrophyText sees 21 when it sizes its array.
        /// </summary>
        public static int numberOfAwardments = 21;
        public static string[] TrophyText = InitialiseTrophyText();

        public Awardment[] Trophies;
        public string GamerTag;

        /// <summary>
        /// Positioned is never saved, so both constructors start at false and the row offset is
        /// applied once per loaded or created set.
        /// </summary>
        public bool Positioned;

        public Awardments(Gamer gamer)
        {
            Positioned = false;

            GamerTag = gamer.Gamertag;

            Trophies = new Awardment[numberOfAwardments];

            for (int a = 0; a < numberOfAwardments; a++)
            {
                Trophies[a] = new Awardment(a);
            }

        }

        /// <summary>
        /// Reads the gamer tag and then 21 trophy records, the same layout Save writes; a stream
        /// with fewer records makes a read fail partway through.
        /// </summary>
        public Awardments(BinaryReader reader)
        {
            Positioned = false;

            GamerTag = reader.ReadString();

            Trophies = new Awardment[numberOfAwardments];

            for (int a = 0; a < numberOfAwardments; a++)
            {
                Trophies[a] = new Awardment(reader);
            }
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(GamerTag);

            for (int a = 0; a < numberOfAwardments; a++)
            {
                Trophies[a].Save(writer);
            }
        }
        public void Refresh(MathGame mathgame, Player player)
        {
            if (!Positioned)
            {
                for (int a = 0; a < numberOfAwardments; a++)
                {
                    // Each player gets a row 120 pixels lower than the last, so player ID 2 moves
                    // every trophy 240 pixels down.
                    Trophies[a].Location.Y += player.ID * 120;
                }
                Positioned = true;
            }

            // Trophies refresh in index order, so a trophy that checks a higher trophy's Achieved
            // sees that trophy's state before this pass updates it.
            for (int a = 0; a < numberOfAwardments; a++)
            {
                Trophies[a].Refresh(mathgame, player);
            }
        }
        /// <summary>
        /// Entry i describes the trophy with ID i.
        /// </summary>
        private static string[] InitialiseTrophyText()
        {
            string[] Text = new string[numberOfAwardments];

            Text[0] = "Einstein Brain Award - Achieved all other awardments! Incredible!";

            Text[1] = "Bronze Score Award - Achieved a score of over 10,000 on easy";
            Text[2] = "Silver Score Award - Achieved a score of over 10,000 on medium";
            Text[3] = "Gold Score Award - Achieved a score of over 10,000 on Einstein";

            Text[4] = "Bronze Chain Award - Achieved a chain of 10 on easy";
            Text[5] = "Silver Chain Award - Achieved a chain of 10 on medium";
            Text[6] = "Gold Chain Award - Achieved a chain of 10 on Einstein";

            Text[7] = "Keen Player Award - Completed 5 games";
            Text[8] = "Enthusiastic Player Award - Completed 15 games";
            Text[9] = "Captivated Player Award - Completed 30 games";
            Text[10] = "Obsessed Player Award - Completed 50 games";
            Text[11] = "Addicted Player Award - Completed 100 games! Super!"; 

            Text[12] = "Bronze Skill Award - Achieved a true skill of over 30";
            Text[13] = "Silver Skill Award - Achieved a true skill of over 50";
            Text[14] = "Gold Skill Award - Achieved a true skill of over 80";

            Text[15] = "Bronze Speed Demon Award - Average answer time of less than 4s";
            Text[16] = "Silver Speed Demon Award - Average answer time of less than 2.5s";
            Text[17] = "Gold Speed Demon Award - Average answer time of less than 1s";

            Text[18] = "Bronze Percentage Award - Answer over 70% of questions correct";
            Text[19] = "Silver Percentage Award - Answer over 80% of questions correct";
            Text[20] = "Gold Percentage Award - Answer over 90% of questions correct";

            return Text;
        }
    }

    /// <summary>
    /// A single trophy whose ID picks both its sprite column and its slot on screen, and whose
    /// Achieved flag is the only part that is saved.
    /// </summary>
    public class Awardment
    {
        public int ID;
        public int Position;

        public bool Achieved;
        public bool isSelected;

        public Rectangle Source;
        public Rectangle Location;

        public Awardment(int awardment)
        {
            ID = awardment;

            Achieved = false;
            isSelected = false;

            // IDs 0 to 6 each get their own slot, while the five games-played trophies share slot
            // 7 and each bronze-silver-gold set from 12 on shares one slot; ID 13 gives Position 8
            // and x = 360 + 560 = 920.
            if (ID < 7) Position = ID;
            else if (ID < 12) Position = 7;
            else if (ID < 15) Position = 8;
            else if (ID < 18) Position = 9;
            else Position = 10;

            Source = new Rectangle(60 * ID, 0, 60, 70);
            Location = new Rectangle(360 + 70 * Position, 160, 60, 70);
        }
        /// <summary>
        /// Reads the same two fields Save writes, ID then Achieved, and rebuilds the slot and
        /// rectangles from the ID, so layout is never stored.
        /// </summary>
        public Awardment(BinaryReader reader)
        {
            ID = reader.ReadInt32();

            Achieved = reader.ReadBoolean();

            isSelected = false;

            if (ID < 7) Position = ID;
            else if (ID < 12) Position = 7;
            else if (ID < 15) Position = 8;
            else if (ID < 18) Position = 9;
            else Position = 10;

            Source = new Rectangle(60 * ID, 0, 60, 70);
            Location = new Rectangle(360 + 70 * Position, 160, 60, 70);
        }

        public void Update()
        {
            // Selection switches to the sprite row 76 pixels down in the sheet; row 0 is the
            // unselected look.
            if (isSelected)
            {
                Source.Y = 76;
            }
            else
            {
                Source.Y = 0;
            }
        }
        /// <summary>
        /// Writes only ID and Achieved; selection and positions are rebuilt when the trophy is read
        /// back.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            writer.Write(ID);

            writer.Write(Achieved);
        }

        public void Refresh(MathGame mathGame, Player player)
        {
            switch(ID)
            {
                case 1:
                    // Score trophies are set only when the score is reached on the matching
                    // difficulty (1, 2 or 3), and nothing here clears them again.
                    if (player.Score >= 10000 && mathGame.playScreen.difficulty == 1) Achieved = true;
                    break;
                case 2:
                    if (player.Score >= 10000 && mathGame.playScreen.difficulty == 2) Achieved = true;
                    break;
                case 3:
                    if (player.Score >= 10000 && mathGame.playScreen.difficulty == 3) Achieved = true;
                    break;

                case 4:
                    // The chain must equal exactly 10 at the moment of the refresh; a chain that
                    // has gone past 10 does not count.
                    if (player.Chain == 10 && mathGame.playScreen.difficulty == 1) Achieved = true;
                    break;

                case 5:
                    if (player.Chain == 10 && mathGame.playScreen.difficulty == 2) Achieved = true;
                    break;

                case 6:
                    if (player.Chain == 10 && mathGame.playScreen.difficulty == 3) Achieved = true;
                    break;

                case 7:
                    // The games-played trophies use bands that do not overlap and are cleared
                    // outside their band, so at 20 games only trophy 8 is set and trophies 7 and 9
                    // are cleared.
                    if (player.Stats.GamesPlayed >= 5 && player.Stats.GamesPlayed < 15) Achieved = true;
                    else Achieved = false;

                    break;

                case 8:
                    if (player.Stats.GamesPlayed >= 15 && player.Stats.GamesPlayed < 30) Achieved = true;
                    else Achieved = false;

                    break;

                case 9:
                    if (player.Stats.GamesPlayed >= 30 && player.Stats.GamesPlayed < 50) Achieved = true;
                    else Achieved = false;

                    break;

                case 10:
                    if (player.Stats.GamesPlayed >= 50 && player.Stats.GamesPlayed < 100) Achieved = true;
                    else Achieved = false;

                    break;

                case 11:
                    // With no upper bound and no clearing branch, trophy 11 stays set once 100
                    // games are reached.
                    if (player.Stats.GamesPlayed >= 100) Achieved = true;

                    break;

                case 12:

                    // Outside 30 to 49, trophy 12 is cleared only when trophy 13 is set, so a
                    // skill that later drops below 30 leaves it set.
                    if (player.Stats.Skill >= 30 && player.Stats.Skill <= 49) Achieved = true;
                    else if (player.Awardments.Trophies[13].Achieved) Achieved = false;

                    break;
                case 13:

                    if (player.Stats.Skill >= 50 && player.Stats.Skill <= 79) Achieved = true;
                    else if (player.Awardments.Trophies[14].Achieved) Achieved = false;

                    break;
                case 14:
                    if (player.Stats.Skill >= 80) Achieved = true;

                    break;
                case 15:

                    // The time bounds 4000, 2501 and 1000 follow the 4s, 2.5s and 1s in
                    // TrophyText, and every speed trophy needs at least 160 answers.
                    if (player.Stats.AverageAnswerTime <= 4000 && player.Stats.AverageAnswerTime >= 2501 && player.Stats.QuestionsAnswered >= 160) Achieved = true;
                    else if (player.Awardments.Trophies[16].Achieved) Achieved = false;

                    break;
                case 16:

                    if (player.Stats.AverageAnswerTime <= 2500 && player.Stats.AverageAnswerTime >= 1001 && player.Stats.QuestionsAnswered >= 160) Achieved = true;
                    else if (player.Awardments.Trophies[17].Achieved) Achieved = false;

                    break;

                case 17:
                    if (player.Stats.AverageAnswerTime <= 1000 && player.Stats.QuestionsAnswered >= 160) Achieved = true;

                    break;

                case 18:

                    // The 160-answer check comes first and && short-circuits, so the ratio is only
                    // computed when QuestionsAnswered is at least 160 and never divides by zero.
                    if (player.Stats.QuestionsAnswered >= 160 && (player.Stats.QuestionsCorrect / player.Stats.QuestionsAnswered >= 0.7) && (player.Stats.QuestionsCorrect / player.Stats.QuestionsAnswered < 0.8)) Achieved = true;
                    else if (player.Awardments.Trophies[19].Achieved) Achieved = false;

                    break;
                case 19:

                    if (player.Stats.QuestionsAnswered >= 160 && (player.Stats.QuestionsCorrect / player.Stats.QuestionsAnswered >= 0.8) && (player.Stats.QuestionsCorrect / player.Stats.QuestionsAnswered < 0.9)) Achieved = true;
                    else if (player.Awardments.Trophies[20].Achieved) Achieved = false;

                    break;
                case 20:

                    // The top band has no upper limit and no clearing branch, like trophies 11, 14
                    // and 17.
                    if (player.Stats.QuestionsAnswered >= 160 && (player.Stats.QuestionsCorrect / player.Stats.QuestionsAnswered >= 0.9)) Achieved = true;

                    break;
            }
        }       
    }
}

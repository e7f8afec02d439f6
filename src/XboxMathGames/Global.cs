/*
 * Holds static file and container names for saved data, plus one shared save device field.
 */
using System;
using EasyStorage;

namespace XboxMathGames
{
    public class Global
    {
        public static String fileName_highscores = "EME_HighScores";
        public static String fileName_statistics = "EME_Statistics";
        public static String fileName_awardments = "EME_Awardments";
        public static String containerName = "EME_Save";
        /// <summary>
        /// Has no initializer, so it stays null until some code assigns it.
        /// </summary>
        public static IAsyncSaveDevice SaveDevice;
    }
}

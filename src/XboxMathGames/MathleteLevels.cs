/*
 * Builds two parallel static tables, in the static constructor, before first use: 31 rank titles
 * in ascending order and a list of rising numeric boundaries. Both lists are public and can be
 * changed, and NumberOfLevels is a separate constant that is not worked out from either list.
 */
using System;
using System.Collections.Generic;

namespace XboxMathGames
{
    public static class MathleteLevels
    {
        public static List<string> mathleteLevels = new List<string>();
        public static List<int> mathLevelBoundaries = new List<int>();

        /// <summary>
        /// Matches the number of titles added below, 31, not the 32 boundary values.
        /// </summary>
        public static int NumberOfLevels = 31;

        static MathleteLevels()
        {
            // Titles run from lowest to highest rank in three groups of occupations and famous
            // names; index 0 is the starting rank.
            mathleteLevels.Add("Unemployed");
            mathleteLevels.Add("Cashier");
            mathleteLevels.Add("Waiter");
            mathleteLevels.Add("Math Teacher");
            mathleteLevels.Add("Private Tutor");
            mathleteLevels.Add("Accountant");
            mathleteLevels.Add("Lecturer");
            mathleteLevels.Add("Engineer");
            mathleteLevels.Add("Statistician");
            mathleteLevels.Add("Actuary");
            mathleteLevels.Add("Professor");

            mathleteLevels.Add("Simon Singh");
            mathleteLevels.Add("Dr Alice Roberts");
            mathleteLevels.Add("Tim Berners Lee");
            mathleteLevels.Add("Marcus du Sautoy");
            mathleteLevels.Add("Robin Ince");
            mathleteLevels.Add("Prof Brian Cox");
            mathleteLevels.Add("Alan Turing");
            mathleteLevels.Add("Gary Kasparov");
            mathleteLevels.Add("Grigori Perelman");
            mathleteLevels.Add("Stephen Hawking");

            mathleteLevels.Add("Laplace");
            mathleteLevels.Add("Pythagoras");
            mathleteLevels.Add("Descartes");
            mathleteLevels.Add("Fibonacci");
            mathleteLevels.Add("Fermat");
            mathleteLevels.Add("Euler");
            mathleteLevels.Add("Gauss");
            mathleteLevels.Add("Archimedes");
            mathleteLevels.Add("Newton");
            mathleteLevels.Add("Einstein");


            // The boundary list holds one value more than the titles, so entry i+1 exists for
            // every title index i. The first value is -1, below any non-negative figure, and
            // values rise strictly after that.
            mathLevelBoundaries.Add(-1);
            mathLevelBoundaries.Add(5000);
            mathLevelBoundaries.Add(10000);
            mathLevelBoundaries.Add(16000);
            mathLevelBoundaries.Add(22000);
            mathLevelBoundaries.Add(29000);
            mathLevelBoundaries.Add(36000);
            mathLevelBoundaries.Add(44000);
            mathLevelBoundaries.Add(52000);
            mathLevelBoundaries.Add(60000);

            mathLevelBoundaries.Add(70000);
            mathLevelBoundaries.Add(80000);
            mathLevelBoundaries.Add(90000);
            mathLevelBoundaries.Add(102000);
            mathLevelBoundaries.Add(114000);
            mathLevelBoundaries.Add(128000);
            mathLevelBoundaries.Add(142000);
            mathLevelBoundaries.Add(158000);
            mathLevelBoundaries.Add(174000);
            mathLevelBoundaries.Add(192000);

            mathLevelBoundaries.Add(210000);
            mathLevelBoundaries.Add(225000);
            mathLevelBoundaries.Add(240000);
            mathLevelBoundaries.Add(265000);
            mathLevelBoundaries.Add(285000);
            mathLevelBoundaries.Add(305000);
            mathLevelBoundaries.Add(330000);
            mathLevelBoundaries.Add(355000);
            mathLevelBoundaries.Add(400000);
            mathLevelBoundaries.Add(450000);

            mathLevelBoundaries.Add(500000);
            // The last value sits far above 500000, past the last title index of 30.
            mathLevelBoundaries.Add(99999000);
        }
    }
}

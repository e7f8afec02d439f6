/*
 * Keeps statistics records for many gamertags and attaches the matching record to each signed-in
 * player on the play screen. One constructor reads the records from a binary stream as a count
 * followed by that many records. It then matches players by gamertag and adds a fresh record for
 * any player not found. The other constructor starts empty with one new record per player. Save
 * writes the same count-then-records layout that the reading constructor expects.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO.IsolatedStorage;
using EasyStorage;
using System.IO;
#endregion

namespace XboxMathGames
{
    public class StatsCollection
    {
        private List<Stats> data;
        public StatsCollection(BinaryReader reader, MathGame mathGame)
        {
            int itemCount = reader.ReadInt32();
            data = new List<Stats>();
            for (int i = 0; i < itemCount; i++)
            {
                data.Add(new Stats(reader));
            }
            //check if the statistics of logged-in player exist
            //if not, createe one
            for (int i = 0; i < mathGame.playScreen.playersCount; i++)
            {
                bool found = false;
                for (int j = 0; j < data.Count; j++)
                {
                    // The player gets the first record whose gamertag matches exactly, and the
                    // search stops there.
                    if (mathGame.playScreen.players[i].Gamer.Gamertag.Equals(data[j].gamerTag))
                    {
                        mathGame.playScreen.players[i].Stats = data[j];
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    data.Add(new Stats(mathGame.playScreen.players[i].Gamer));
                    // The record just added is the last in the list, so the player shares that
                    // same object with the collection.
                    mathGame.playScreen.players[i].Stats = data[data.Count - 1];
                }
            }
        }
        public StatsCollection(MathGame mathGame)
        {
            data = new List<Stats>();
            for (int i = 0; i < mathGame.playScreen.playersCount; i++)
            {
                data.Add(new Stats(mathGame.playScreen.players[i].Gamer));
                // The list starts empty and gains one record per player, so index i always holds
                // player i's record.
                mathGame.playScreen.players[i].Stats = data[i];
            }
        }
        public void Save(BinaryWriter writer)
        {
            // The count must come first because the reading constructor reads it before it reads
            // any records.
            writer.Write(data.Count);
            for (int i = 0; i < data.Count; i++)
            {
                data[i].Save(writer);
            }
        }
    }
}

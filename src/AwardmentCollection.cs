/*
 * Reads the saved awardments of every gamer from a stream, or starts with none, then gives each
 * signed-in player in playScreen the entry whose gamertag matches theirs. A gamer with no saved
 * entry gets a new one. Save writes the count and then each entry, which is the layout the reading
 * constructor reads back.
 */
#region Using
using System.Collections.Generic;
using System.IO;
#endregion

namespace XboxMathGames
{
    //Holds the awardments of every gamer who has played, and hands each signed-in player theirs
    public class AwardmentCollection
    {
        private List<Awardments> data;
        public AwardmentCollection(BinaryReader reader, MathGame mathGame)
        {
            int itemCount = reader.ReadInt32();
            data = new List<Awardments>();
            for (int i = 0; i < itemCount; i++)
            {
                data.Add(new Awardments(reader));
            }
            //give each signed-in player their awardments, or new ones
            for (int i = 0; i < mathGame.playScreen.playersCount; i++)
            {
                // The match is an exact, case-sensitive string comparison, so a gamer whose tag
                // has changed gets new awardments.
                Awardments found = data.Find(a => a.GamerTag.Equals(mathGame.playScreen.players[i].Gamer.Gamertag));
                if (found == null)
                {
                    found = new Awardments(mathGame.playScreen.players[i].Gamer);
                    data.Add(found);
                }
                mathGame.playScreen.players[i].Awardments = found;
            }
        }
        public AwardmentCollection(MathGame mathGame)
        {
            data = new List<Awardments>();
            for (int i = 0; i < mathGame.playScreen.playersCount; i++)
            {
                data.Add(new Awardments(mathGame.playScreen.players[i].Gamer));
                // data[i] belongs to player i only because the list starts empty here and grows by
                // one entry per player.
                mathGame.playScreen.players[i].Awardments = data[i];
            }
        }
        public void Save(BinaryWriter writer)
        {
            writer.Write(data.Count);
            for (int i = 0; i < data.Count; i++)
            {
                data[i].Save(writer);
            }
        }
    }
}

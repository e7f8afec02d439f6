// Stand-in for the online high-score component (TopScoreListContainer and its LIVE
// OnlineDataSyncManager), which no registry serves. The lists are real: sorted best first,
// one entry (the best) per gamertag, capped, saved and read back. The exchange of lists with
// other consoles over Xbox LIVE is a server and is not rebuilt: the sync manager only starts and stops.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace XboxMathGames
{
    public class TopScoreEntry
    {
        public TopScoreEntry(string gamertag, int score)
        {
            Gamertag = gamertag;
            Score = score;
        }

        public string Gamertag { get; private set; }
        public int Score { get; private set; }
        public int RankAtLastPageFill { get; internal set; }
    }

    public class TopScoreListContainer
    {
        readonly List<TopScoreEntry>[] lists;
        readonly int maxEntries;

        public TopScoreListContainer(int listCount, int maxEntries)
        {
            this.maxEntries = maxEntries;
            lists = new List<TopScoreEntry>[listCount];
            for (int i = 0; i < listCount; i++)
                lists[i] = new List<TopScoreEntry>();
        }

        public TopScoreListContainer(BinaryReader reader)
            : this(reader.ReadInt32(), reader.ReadInt32())
        {
            foreach (List<TopScoreEntry> list in lists)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                    list.Add(new TopScoreEntry(reader.ReadString(), reader.ReadInt32()));
            }
        }

        public void save(BinaryWriter writer)
        {
            writer.Write(lists.Length);
            writer.Write(maxEntries);
            foreach (List<TopScoreEntry> list in lists)
            {
                writer.Write(list.Count);
                foreach (TopScoreEntry entry in list)
                {
                    writer.Write(entry.Gamertag);
                    writer.Write(entry.Score);
                }
            }
        }

        /// <summary>Adds the entry unless its gamertag already has a score at least as high.</summary>
        public bool addEntry(int listIndex, TopScoreEntry entry, OnlineDataSyncManager syncManager)
        {
            List<TopScoreEntry> list = lists[listIndex];
            TopScoreEntry old = list.Find(e => e.Gamertag == entry.Gamertag);
            if (old != null)
            {
                if (old.Score >= entry.Score)
                    return false;
                list.Remove(old);
            }
            int at = list.FindIndex(e => e.Score < entry.Score);
            list.Insert(at < 0 ? list.Count : at, entry);
            if (list.Count > maxEntries)
                list.RemoveAt(maxEntries);
            return list.Contains(entry);
        }

        public int getFullListSize(int listIndex)
        {
            return lists[listIndex].Count;
        }

        /// <summary>Fills the page with the entries of the page index (ranks from 1), null past the end.</summary>
        public void fillPageFromFullList(int listIndex, int pageIndex, TopScoreEntry[] page)
        {
            List<TopScoreEntry> list = lists[listIndex];
            for (int i = 0; i < page.Length; i++)
            {
                int rank = pageIndex * page.Length + i;
                page[i] = rank < list.Count ? list[rank] : null;
                if (page[i] != null)
                    page[i].RankAtLastPageFill = rank + 1;
            }
        }
    }

    public delegate void AfterStopDelegate();

    public class OnlineDataSyncManager : GameComponent
    {
        AfterStopDelegate afterStop;

        public OnlineDataSyncManager(int playerIndex, Game game) : base(game)
        {
            Enabled = false;
        }

        public void start(SignedInGamer gamer, TopScoreListContainer scores)
        {
            Enabled = true;
        }

        public bool isStopping()
        {
            return afterStop != null;
        }

        /// <summary>Stops at the next Update when running, else at once; then calls afterStop.</summary>
        public void stop(AfterStopDelegate afterStop, bool abort)
        {
            this.afterStop = afterStop;
            if (!Enabled)
                Update(null);
        }

        public override void Update(GameTime gameTime)
        {
            if (afterStop != null)
            {
                AfterStopDelegate callback = afterStop;
                afterStop = null;
                Enabled = false;
                callback();
            }
        }
    }
}

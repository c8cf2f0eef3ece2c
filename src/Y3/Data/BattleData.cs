/*
 * Bundles what a battle is started with: the ChapterData, EpisodeData and StageData records, the
 * chosen deck and supporter ids, the transaction id and the supporter's friend data.
 */
using UnityEngine;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
    public class BattleData
    {
        public ChapterData stage;

        public EpisodeData chapter;

        public StageData quest;

        public long deckId;

        public long supporterId;

        public long transactionId;

        public FriendPropertyData supporter;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}

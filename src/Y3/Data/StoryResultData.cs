/*
 * Groups a chapter, episode and stage record together, with ToString dumping them through
 * ConvertUtil.
 */
using UnityEngine;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
    public class StoryResultData
    {
        public ChapterData chapter;
        public EpisodeData episode;
        public StageData stage;
        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}

/*
 * Models one club activity slot and reports its challenge state from termination_time. A slot
 * counts as free when owner_name is null or empty, and the two static helpers split a slot list on
 * that rule. MasterData looks up the activity sheet by master_id.
 */
using Y3.ClubActivity;
using Y3.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Y3.Data
{
    public class ClubActivityData : IMasterDataLinkable<ClubActivityData, MasterClubActivityData, long>
    {
        public long id { get; set; }
        public string activity_request_id { get; set; }
        public long master_id;
        public long primary_user_card_id { get; set; }
        public long secondary_user_card_id { get; set; }
        public long challenge_id { get; set; }
        public string owner_name { get; set; }
        public int termination_time;
        public string title { get; set; }

        public override string ToString()
        {
            return string.Format("[ClubActivityData: id={0}, activity_request_id={1}, primary_user_card_id={2}, secondary_user_card_id={3}, challenge_id={4}, owner_name={5}, title={6}]",
                                 id, activity_request_id, primary_user_card_id, secondary_user_card_id, challenge_id, owner_name, title);
        }

        /// <summary>
        /// A termination_time of zero means no challenge has started, which gives Wait. A time
        /// still later than DateTime.Now gives Run, and a time equal to or earlier than now gives
        /// End. For example, a termination 90 seconds ahead gives Run, and one that has passed
        /// gives End.
        /// </summary>
        public ClubActivityConstants.ChallengeState GetState()
        {
            if (termination_time == 0)
                return ClubActivityConstants.ChallengeState.Wait;
            if ((UnixTime.FromUnixTime(termination_time) - DateTime.Now).TotalMilliseconds > 0)
                return ClubActivityConstants.ChallengeState.Run;
            return ClubActivityConstants.ChallengeState.End;
        }

        /// <summary>
        /// Both helpers keep the list order and together split the list into two groups with no
        /// overlap. A null list makes Where throw ArgumentNullException.
        /// </summary>
        public static ClubActivityData[] GetUnusedSlots(List<ClubActivityData> slots)
        {
            return slots.Where(i => string.IsNullOrEmpty(i.owner_name)).ToArray();
        }

        public static ClubActivityData[] GetInusingSlots(List<ClubActivityData> slots)
        {
            return slots.Where(i => !string.IsNullOrEmpty(i.owner_name)).ToArray();
        }

        public long ID()
        {
            return id;
        }

        public ClubActivityData Clone()
        {
            return (ClubActivityData)MemberwiseClone();
        }

        public MasterClubActivityData MasterData()
        {
            return MasterDataStore.GetClubActivityData(master_id);
        }
    }
}

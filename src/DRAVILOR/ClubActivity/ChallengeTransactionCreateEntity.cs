/*
 * Creates a transaction for a challenge. The Request keeps the challenge id private and uses it
 * only in ApiFullURL, and the reply lands in transaction. Result is a struct, so transaction is
 * never null and reads as zeros until it is set.
 */
using Y3.Entities;

namespace DRAVILOR.ClubActivity
{
    public class ChallengeTransactionCreateEntity : BaseEntity<ChallengeTransactionCreateEntity>
    {
        public Result transaction;//リザルト用の型だからパブリック

        public class Request : EntityRequest
        {
            private long challenge_id;

            public Request(long id)
            {
                this.challenge_id = id;
            }

            public override string ApiFullURL()
            {
                return string.Format(configs[typeof(ChallengeTransactionCreateEntity)].apiPath, challenge_id);
            }
        }

        /// <summary>
        /// トランザクションリザルトの型(responceのまま)
        /// </summary>
        public struct Result
        {
            public long id;
            public long challenge_id;
        }
    }
}

/*
 * Updates an existing challenge transaction. The Request holds both the challenge id and the
 * transaction id and formats them into the configured API path, and the reply lands in transaction
 * as a Result struct that cannot be null.
 */
using Y3.Entities;

namespace DRAVILOR.ClubActivity
{
    public class ChallengeTransactionUpdateEntity : BaseEntity<ChallengeTransactionUpdateEntity>
    {
        public Result transaction;//リザルト用の型だからパブリック

        public class Request : EntityRequest
        {
            private long transaction_id;
            private long challenge_id;

            public Request(long id, long transaction_id)
            {
                this.challenge_id = id;
                this.transaction_id = transaction_id;
            }

            /// <summary>
            /// The argument order matters: challenge_id fills {0} and transaction_id fills {1} in
            /// the path template.
            /// </summary>
            public override string ApiFullURL()
            {
                return string.Format(configs[typeof(ChallengeTransactionUpdateEntity)].apiPath, challenge_id, transaction_id);
            }
        }

        /// <summary>
        /// トランザクションアップデート成功時のリザルトの型(responceのまま)
        /// </summary>
        public struct Result
        {
            public long id;
            public long challenge_id;
        }
    }
}

/*
 * Delivers telegrams between battle objects, either at once or after a delay measured in
 * GameTime.BattleTime. Delayed telegrams, and any that a receiver refuses, go into one shared
 * static queue, which is drained only when DispatchDelayedMessage is called.
 */
using System.Collections.Generic;

namespace Battle.BattleMain
{
    public static class MessageDispatcher
    {
        static MessageDispatcher()
        {
            Que = new List<BattleObjectTelegram>();
        }

        private static List<BattleObjectTelegram> Que { get; set; }

        public static void SendMessage(BattleObject sender, BattleObject receiver, TelegramType msgType, ExtraMessage extra = null, float delay = 0)
        {
            if (receiver == null)
            {
                return;
            }

            var telegram = new BattleObjectTelegram();
            telegram.sender = sender;
            telegram.receiver = receiver;
            telegram.msgType = msgType;
            telegram.extraMsg = extra;
            // A delay of 0 or less is delivered now; e.g. a delay of 2 at battle time 10 is queued
            // for time 12.
            telegram.dispatchTime = GameTime.BattleTime + delay;
            if (delay <= 0)
            {
                Discharge(receiver, telegram);
            }
            else
            {
                Que.Add(telegram);
            }
        }

        public static void DispatchDelayedMessage()
        {
            if(Que.Count == 0)
            {
                return;
            }
            var respond = new List<BattleObjectTelegram>();

            // The queue is swapped for a fresh list before iterating, so telegrams re-queued by
            // Discharge or sent during handling land in the new list and not the one being
            // enumerated.
            var preQue = Que;
            Que = respond;

            foreach (var e in preQue)
            {
                // Due only when battle time is strictly past dispatchTime: at 12.0 a telegram for
                // 12.0 waits, at 12.1 it goes out.
                if (GameTime.BattleTime > e.dispatchTime)
                {
                    Discharge(e.receiver, e);
                }
                else
                {
                    respond.Add(e);
                }
            }
        }

        private static void Discharge(BattleObject receiver, BattleObjectTelegram telegram)
        {
            // A refused telegram keeps its old dispatchTime, so it is retried at the next drain
            // once that time has passed.
            if (!receiver.HandleMessage(telegram))
            {
                Que.Add(telegram);
            }
        }
    }
}

/*
 * Response holding the newly created weekday stamina recovery transaction data.
 */
using System;
using UnityEngine;
using Y3.Data;

namespace Y3.Entities
{
    [Serializable]
    public class WeekdayStaminaRecoveryTransactionCreate : BaseEntity<WeekdayStaminaRecoveryTransactionCreate>
    {
        public WeekdayStaminaRecoveryTransactionData transaction;
    }
}

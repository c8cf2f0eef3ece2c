using System;
using Y3.Entities;

/// <summary>
/// The player's billing points split into paid and free (GET /my/billing_point).
/// </summary>
[Serializable]
public class IABItemStatsEntity : BaseEntity<IABItemStatsEntity>
{
	public int paid_point;
	public int free_point;
}

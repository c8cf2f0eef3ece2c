/*
 * Holds the accessory list response as a string-keyed map of AccessoryData.
 */
using Y3.Entities;
using Y3.Data;
using System.Collections.Generic;

[System.Serializable]
public class AccessoryListEntity : BaseEntity<AccessoryListEntity>
{
    public Dictionary<string,AccessoryData> accessories;
}

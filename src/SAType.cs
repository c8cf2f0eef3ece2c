using UnityEngine;

/// <summary>
/// Values are implicit 0 to 2, so inserting a member shifts every later value.
/// </summary>
public enum SAType
{
    Attack,  //攻撃
    Healing,  //回復
    Recovery,  //復活
}

/*
 * Extends IEventSystemHandler so that Unity's ExecuteEvents can deliver header or user info
 * updates.
 */
using UnityEngine;
using Y3.Data;
using Y3.Entities;
using UnityEngine.EventSystems;

public interface IUserManagerEvent : IEventSystemHandler
{
    void UpdateData(HeaderEntity.HeaderData header);
    void UpdateData(UserInfoEntity prop);
}

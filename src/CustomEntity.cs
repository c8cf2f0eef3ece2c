/*
 * Defines an entity whose request carries its JSON body and full API URL as plain strings set by
 * the caller, which the overrides return unchanged.
 */
using System;
using UnityEngine;
using Y3;
using Y3.Entities;
using Y3.LocalData;

[Serializable]
public class CustomEntity : Y3.Entities.BaseEntity<CustomEntity>
{
	public string result;

	[Serializable]
	public class Request : Y3.Entities.EntityRequest
	{
		public string RequestJsonString;
		public string ApiFullURLString;
        public override string RequestJson()
		{
			return RequestJsonString;
		}
		public override string ApiFullURL()
		{
			return ApiFullURLString;
		}
	}
}

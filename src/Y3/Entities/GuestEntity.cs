/*
 * Friend, guest and supporter entries, each keyed by string. The request carries only an id, which
 * ToString shows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Y3.Data;

namespace Y3.Entities
{
	[Serializable]
	public class GuestEntity : BaseEntity<GuestEntity>
	{
		[Serializable]
		public class Request : EntityRequest
		{
			public override string ToString()
			{
				return string.Format("id:{0}", id);
			}

			public int id;
		}

		public Dictionary<string, FriendPropertyData> friends;
		public Dictionary<string, FriendPropertyData> guest;
		public Dictionary<string, FriendPropertyData> supporters;

	}
}

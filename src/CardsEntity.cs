/*
 * Holds cards keyed by string IDs as received, and turns them into a dictionary keyed by long card
 * ID; the instance Convert applies the static one to its own cards field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Y3.Entities;
using Y3.Data;

[Serializable]
public class CardsEntity : BaseEntity<CardsEntity>
{
	public Dictionary<string,CardData> cards;

	public static Dictionary<long,CardData> Convert(Dictionary<string, CardData> origin)
	{
		Dictionary<long,CardData> resultCards = new Dictionary<long, CardData>( origin.Count );
		foreach( KeyValuePair<string,CardData> pair in origin)
		{
			// Each key is parsed with ToInt64, so a non-numeric key throws, and two keys that
			// parse to the same number, such as "7" and "07", make Add throw.
			resultCards.Add( System.Convert.ToInt64( pair.Key), pair.Value );
		}
		return resultCards;
	}
	public Dictionary<long,CardData> Convert()
	{
		return Convert (this.cards);
	}
}

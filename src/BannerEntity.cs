/*
 * Entity holding a list of banners, each with an image id plus a transition screen kind and URL.
 */
using System.Collections.Generic;
using Y3.Entities;

public class BannerEntity : BaseEntity<BannerEntity>
{
	public List<Banner> banners { get; set;}

	public class Banner {
		public long image_id { get; set; }
		public string transition_screen_kind { get; set; }
		public string transition_url { get; set; }
	}
}

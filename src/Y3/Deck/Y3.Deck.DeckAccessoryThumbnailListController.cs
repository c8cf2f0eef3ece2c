/*
 * Accessory list for the deck, whose tap override sends the tapped accessory and thumbnail to tap
 * subscribers without the button sound that the base OnTap plays.
 */
using Y3.Data;
using Y3.View.Thumb;
using DRAVILOR.View.Thumb;

namespace Y3.Deck {
    public class DeckAccessoryThumbnailListController : AccessoryThumbnailListController {
        protected override void OnTap(AccessoryData model, BaseThumb<AccessoryData> thumb) {
            onTapObserver.OnNext(new BaseThumbnailListController<AccessoryData>.TapObject(model, thumb));
        }
    }
}

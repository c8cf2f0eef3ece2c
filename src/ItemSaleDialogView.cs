/*
 * Fills a sale dialog from an enhancement item and keeps its price and coin readouts in step with
 * a quantity slider. SetData draws the thumbnail and the fixed texts, then subscribes to the
 * slider so that each value change recomputes the sale total and the coin balance after the sale.
 * The subscription is bound to this game object's lifetime through AddTo.
 */
using Y3.Data;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Y3.UI;

public class ItemSaleDialogView : MonoBehaviour {
    [SerializeField]
    private ExText _TitleTxt;

    [SerializeField]
    private Text _SallingPriceTxt;

    [SerializeField]
    private Text _AfterTxt;

    [SerializeField]
    private Text _BeforeTxt;

    [SerializeField]
    private Text _UsingNumTxt;

    [SerializeField]
    private Text _PriceTxt;

    [SerializeField]
    private Text _QuantityTxt;

    [SerializeField]
    private Text _ItemNameTxt;

    [SerializeField]
    private ExText _NoticeTxt;

    [SerializeField]
    private Image _IconImg;

    [SerializeField]
    private Button _SaleBtn;

    [SerializeField]
    private Button _CancelBtn;

    [SerializeField]
    private Slider slider;

    public float GetValue()
    {
        return slider.value;
    }

    public void SetData(EnhancementItemData d) {

        var mde = d.MasterData();
        var e = EnhancementItemThumbnail.Create(_IconImg.transform, false);
        e.SetData(mde);

        _ItemNameTxt.text = mde.name;
        _QuantityTxt.text = d.GetDisplayQuantity().ToString();
        _PriceTxt.text = mde.disposal_price.ToString("N0");
        _SallingPriceTxt.text = d.MasterData().disposal_price.ToString("N0");
        _BeforeTxt.text = UserManager.IData.GetDisplayGameCoinPoint().ToString("N0");

        slider.minValue = 1;
        // The slider's range runs from one unit to the whole displayed quantity, so a sale can
        // never be empty or exceed what is held.
        slider.maxValue = d.GetDisplayQuantity();
        slider.OnValueChangedAsObservable()
            .Subscribe(x => {

                // The total is quantity times the disposal price, truncated to an int; for
                // example, 3 units at 120 give 360.
                var total = (int)((float)x * mde.disposal_price);

                _UsingNumTxt.text = x.ToString();
                _SallingPriceTxt.text = total.ToString("N0");
                _AfterTxt.text = UserManager.IData.GetDisplayGameCoinPoint((total + UserManager.IData.GameCoinPoint.Value)).ToString("N0");

            })
            .AddTo(gameObject);

        // Starts the selection at one unit, the slider's minimum.
        slider.value = 1;
    }

    private void Start()
    {
       
    }
}

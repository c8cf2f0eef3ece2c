using UnityEngine;
using UnityEngine.UI;
using Y3.Utils;

public class TrashBoxTestScene : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Debug.Log(TextData.Get(TextData.IDs.Yes));
        Debug.Log(TextData.Get(TextData.IDs.No));
        Debug.Log(TextData.Get(TextData.IDs.Success));
        Debug.Log(TextData.Get(TextData.IDs.Fail));
        Debug.Log(TextData.Get(TextData.IDs.Shop_BuyComplete));

        // Format fills the Shop_BuyComplete text with the given arguments, here a name and a count
        // of 2.
        Debug.Log(TextData.Format(TextData.IDs.Shop_BuyComplete, "XXX", 2));
    }

    // Update is called once per frame
    void Update()
    {

    }
}

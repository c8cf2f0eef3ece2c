/*
 * Fades a full-screen white image in or out by changing its alpha by alphaAddValue once per frame.
 * Start caches the Image, so fades need Start to have run first. WhiteIn leaves the image active
 * and opaque, while WhiteOut ends transparent and deactivates it. WhiteZero and WhiteMax set the
 * alpha at once and leave the active state alone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenFlashSetter : MonoBehaviour {
     // フラッシュ用画像へのアクセサ
    [SerializeField]
    GameObject flashImageObj;
    Image flashImage;
    // フラッシュ画像の0~1への変化量
    [SerializeField]
    float alphaAddValue;
    // フラッシュ画像の透明度
    float alpha;

	// Use this for initialization
	void Start () {
        flashImage = flashImageObj.GetComponent<Image>();
	}

	//ホワイトインのコルーチン仕掛ける
    public void WhiteIn()
    {
        StartCoroutine("WhiteInCoroutine");
    }

    //画面を白にするコルーチン
    IEnumerator WhiteInCoroutine()
    {
        flashImageObj.SetActive(true);
        alpha = 0;
        flashImage.color = new Color(1, 1, 1, alpha);
        while (flashImage.color.a < 1)
        {
            // Example: at 0.25 per frame alpha goes 0.25, 0.5, 0.75, 1 and stops after four
            // frames; a step past 1 is clamped to exactly 1.
            alpha += alphaAddValue;
            if (alpha > 1)
            {
                flashImage.color = new Color(1, 1, 1, 1);
                break;
            }
            flashImage.color = new Color(1, 1, 1, alpha);
            yield return null;
        }
    }

     //ホワイトアウトのコルーチン仕掛ける
    public void WhiteOut()
    {
        StartCoroutine("WhiteOutCoroutine");
    }

    //画面白からアウトするコルーチン
    IEnumerator WhiteOutCoroutine()
    {
        flashImageObj.SetActive(true);
        alpha = 1;
        flashImage.color = new Color(1, 1, 1, alpha);
        while (flashImage.color.a > 0)
        {
            alpha -= alphaAddValue;
            if(alpha < 0)
            {
                flashImage.color = new Color(1, 1, 1, 0);
                // Only a finished fade-out deactivates the object.
                flashImageObj.SetActive(false);
                break;
            }
            flashImage.color = new Color(1, 1, 1, alpha);
            yield return null;
        }
    }

    //コルーチンを介さず透明に
    public void WhiteZero()
    {
        flashImage.color = new Color(1, 1, 1, 0);
    }

    //コルーチンを介さず真っ白に
        public void WhiteMax()
    {
        flashImage.color = new Color(1, 1, 1, 1);
    }
}

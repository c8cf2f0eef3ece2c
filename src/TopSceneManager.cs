/*
 * After one second, counts down once per second from 9 and activates the web view object when the
 * count reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopSceneManager : MonoBehaviour
{
	public GameObject webview;
	public Text countDownText;
	
	private int countDown = 10;
	
	void Start () {
		InvokeRepeating("Show", 1,1);
	}
	
	void Show() {
		countDown--;
		countDownText.text = "Show web view in " + countDown + "s";
		
		if(countDown == 0) {
			webview.SetActive(true);
			CancelInvoke();
		}
	}
}

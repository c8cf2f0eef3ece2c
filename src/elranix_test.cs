/*
 * Registers testclass with TypeFactory, then initializes the assigned interpreter, loads the text
 * asset and runs it; Init comes first because Run uses the tables it creates.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Elranix;

public class testclass
{
    public int hoge = 10;
    public string hage = "hagen";

    public testclass()
    {
        this.hoge = 0;
        this.hage = "hagemasen";
    }
}

public class elranix_test : MonoBehaviour {

    public Interpreter ip;
    public TextAsset text;

	// Use this for initialization
	void Start () {
        TypeFactory.AddTypes("testclass", typeof(testclass));

        ip.Init();
        ip.LoadText(text.text);
        ip.Run();

	}
}

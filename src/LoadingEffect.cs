/*
 * Drives a particle-like effect on a UI Image through its material. Start copies the material,
 * passes atlas and scale vectors to the shader, and seeds ten random positions and velocities in
 * coordinates normalized to the image rect. A UniRx per-frame subscription then moves every entry
 * toward y = 0, respawns it at y = 1.3 with a new x, and re-uploads the array, so the look stays
 * the same at any resolution.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniRx.Triggers;


[RequireComponent(typeof(Image))]
public class LoadingEffect : MonoBehaviour
{
    [SerializeField]
    private Material mat;

    [SerializeField]
    private int startAtlasId = 0;
    [SerializeField]
    private int endAtlasId = 3;

    [SerializeField]
    private Vector2 textureAtlasSize = new Vector2(4, 4);

    [SerializeField]
    private float relativeSize = 70;


    Image img;

    Vector4[] flowerPos = new Vector4[10];
    Vector4[] flowerDir = new Vector4[10];

    public Material Material { set { mat = value; } }
    // Start is called before the first frame update
    void Start()
    {
        img = GetComponent<Image>();

        // 自分だけエフェクトが変わるようにマテリアルも複製する
        img.material = Instantiate(mat);

        // 解像度が変わっても同じ見た目で再生させるため、ピクセルで調整していく
        RectTransform rTransform = transform as RectTransform;
        var imgSize = rTransform.rect.size;
        // 縮尺を調整する
        var size = 1 / (imgSize.x / relativeSize);
        var scaling = (imgSize.x / imgSize.y) * size;
        // With the default 4 x 4 atlas this sends (0, 0.75, 0.25, 0.25).
        img.material.SetVector("_FlowerUV", new Vector4(0, (textureAtlasSize.x - 1.0f) / textureAtlasSize.x, (1.0f /textureAtlasSize.y), 1.0f / textureAtlasSize.x));

        img.material.SetVector("_FlowerAtlasSize", new Vector4(textureAtlasSize.x, textureAtlasSize.y, (1.0f / textureAtlasSize.x),( 1.0f / textureAtlasSize.y)));
        img.material.SetVector("_Size", new Vector4(size, scaling));



        for (int i = 0; i < 10; i++)
        {
            var x = UnityEngine.Random.Range(0, imgSize.x) / imgSize.x;
            var y = UnityEngine.Random.Range(0, imgSize.y) / imgSize.y;
            flowerPos[i].x = x;
            flowerPos[i].y = y;
            // Integer Random.Range excludes its maximum, so w runs from startAtlasId to endAtlasId
            // - 1, and z is 0 or 1.
            flowerPos[i].w = UnityEngine.Random.Range(startAtlasId, endAtlasId);
            flowerPos[i].z = UnityEngine.Random.Range(0, 2);
            flowerDir[i] = new Vector4(UnityEngine.Random.Range(0, 0.6f)-0.3f, UnityEngine.Random.Range(0.5f, 1f));
        }
        using(new Y3.Utils.ExecutionTimer("array"))
            img.material.SetVectorArray("_FlowerPos", flowerPos);

        
        Observable.EveryUpdate()
            .Where(_=>isActiveAndEnabled)
            .Subscribe(_ => {
                for(int i=0; i < 10; i++)
                {
                    // flowerDir has zero z and w, so the atlas id and z survive the subtraction.
                    flowerPos[i] -= flowerDir[i] * Time.deltaTime*0.3f;

                    if(flowerPos[i].y <= 0)
                    {
                        flowerPos[i].x = UnityEngine.Random.Range(0, imgSize.x) / imgSize.x;
                        flowerPos[i].y = 1.3f;
                    }
                }

                img.material.SetVectorArray("_FlowerPos", flowerPos);
            })
            .AddTo(this);
    }
}

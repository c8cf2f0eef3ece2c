/*
 * Keeps at most one loading overlay alive under a caller-given parent, destroying any earlier copy
 * before making a new one, and closes it by itself once Update has counted more than 180 frames
 * while it exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingControl : MonoBehaviour
{
    [SerializeField]
    private GameObject loadingResource;

    private GameObject loadingInstance;
    private int time;

    public void ShowSimpleLoading(GameObject parent_object)
    {
        if (loadingInstance != null)
        {
            Destroy(loadingInstance);
        }
        GameObject instance = Instantiate(loadingResource);
        instance.transform.SetParent(parent_object.transform, false);
        instance.SetActive(true);

        loadingInstance = instance;
    }

    public void Update()
    {
        if (loadingInstance != null)
        {
            // Counts frames, not seconds, and is reset only after the automatic close, so at 60
            // fps the overlay lasts about three seconds.
            time = time + 1;
            if (time > 180)
            {
                CloseSimpleLoading();
                time = 0;
            }
        }
    }

    public void CloseSimpleLoading()
    {
        // Requires a live instance; detaching first removes it from the parent's children at once,
        // since Destroy only takes effect at the end of the frame.
        loadingInstance.SetActive(false);
        loadingInstance.transform.parent = null;
        Destroy(loadingInstance);
        loadingInstance = null;
    }
}

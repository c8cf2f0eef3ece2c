using UnityEngine;
using Y3.Data;

public class SqliteExample : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Loads master data before anything reads it; the argument is passed as false here.
        MasterDataStore.Init(false);
    }
}

/*
 * Three button handlers talk to a server through the APIClient singleton: two post a JSON body
 * made by JsonUtility from small request classes, one issues a get, and each success callback
 * parses the reply as SampleResponse and logs its result field.
 */
using UnityEngine;
using biscuit.Network;
using biscuit.Utils;

public class NetSample : MonoBehaviour
{
    /// <summary>
    /// JsonUtility reads and writes public fields, so these field names become the JSON keys sent
    /// to and expected from the server.
    /// </summary>
    public class SampleRequest
    {
        public int id;
        public string text1;
        public string text2;
    }

    public class SampleLoginRequest
    {
        public int id;
    }

    public class SampleResponse
    {
        public string result;
    }

    public void OnSendLogin()
    {
        var sendBody = new SampleLoginRequest();
        sendBody.id = 1;

        SingletonMonoBehaviour<APIClient>.Instance.Post("/login", JsonUtility.ToJson(sendBody),
            (string result) =>
            {
                // A reply without a "result" key parses with result left null, and the log line
                // then shows nothing after the slash.
                var response = JsonUtility.FromJson<SampleResponse>(result);
                Debug.Log("response / " + response.result);
            },
            null,
            null
        );
    }

    public void OnSendTest()
    {
        var sendBody = new SampleRequest();
        sendBody.id = 1;
        // Each text field holds 256 copies of one character, making this body far larger than the
        // login request.
        sendBody.text1 = new string('あ', 256);
        sendBody.text2 = new string('い', 256);

        SingletonMonoBehaviour<APIClient>.Instance.Post("/test", JsonUtility.ToJson(sendBody),
            (string result) =>
            {
                var response = JsonUtility.FromJson<SampleResponse>(result);
                Debug.Log("response / " + response.result);
            },
            null,
            null
        );
    }

    public void OnGetTest()
    {
        SingletonMonoBehaviour<APIClient>.Instance.Get("/user_card",
            (string result) =>
            {
                var response = JsonUtility.FromJson<SampleResponse>(result);
                Debug.Log("response / " + response.result);
            },
            null,
            null
        );
    }
}

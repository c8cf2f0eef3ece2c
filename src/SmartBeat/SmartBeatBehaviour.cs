/*
 * Unity component that starts the SmartBeat library in Awake with a fixed app key and an enabled
 * flag, then turns on screenshots, and forwards pause changes to it.
 */
using UnityEngine;

namespace SmartBeat
{
    public class SmartBeatBehaviour : MonoBehaviour
    {
        private const string APP_KEY = "YOUR_SMARTBEAT_APP_KEY";

        private void Awake()
        {
            SmartBeat.init(APP_KEY, enabled());
            init();
        }
        
        private void init()
        {
            SmartBeat.enableScreenshot();
        }

        private bool enabled()
        {
            var enabled = true;

            return enabled;
        }
        
        private void OnApplicationPause(bool pauseStatus)
        {
            SmartBeat.onPause(pauseStatus);
        }
    }
}

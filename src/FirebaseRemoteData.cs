using Firebase.RemoteConfig;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Threading.Tasks;

public class FirebaseRemoteData : MonoBehaviour {

    public int rate_first_time;
    public Text DebugText;
    IEnumerator Start()
    {
        System.Collections.Generic.Dictionary<System.String, System.Object> defaults =
          new System.Collections.Generic.Dictionary<System.String, System.Object>();

        // These are the values that are used if we haven't fetched data from the
        // server
        // yet, or if we ask for values that the server doesn't have:
        defaults.Add("propertyname_string", "default local string");
        defaults.Add("rate_first_time", 1);
        defaults.Add("propertyname_float", 1.0);
        defaults.Add("propertyname_bool", false);

        FirebaseRemoteConfig.SetDefaults(defaults);
        Task fetch = FirebaseRemoteConfig.FetchAsync();

        // Polls once per frame until the fetch has finished or failed; a failed fetch leaves the
        // defaults active.
        while (!fetch.IsCompleted)
        {
            yield return null;
        }
        FirebaseRemoteConfig.ActivateFetched();
        rate_first_time = Int32.Parse(FirebaseRemoteConfig.GetValue("rate_first_time").StringValue);
        DebugText.text = rate_first_time.ToString();
    }

    void Update()
    {
       
    }
}

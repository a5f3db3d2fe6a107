using Firebase.RemoteConfig;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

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
        // This default of 1 is also the value the polling loop in Start waits to move away from.
        defaults.Add("rate_first_time", 1);
        defaults.Add("propertyname_float", 1.0);
        defaults.Add("propertyname_bool", false);

        FirebaseRemoteConfig.SetDefaults(defaults);
        FirebaseRemoteConfig.FetchAsync();

        // Polls once per frame until the activated value differs from the default 1. If the server
        // also holds 1, or nothing is ever fetched, this loop keeps running and the fields below
        // are never set.
        while (Int32.Parse(FirebaseRemoteConfig.GetValue("rate_first_time").StringValue) == 1)
        {
            // ActivateFetched is called every frame, so the fetched values take effect on the
            // first frame after FetchAsync finishes.
            FirebaseRemoteConfig.ActivateFetched();
            yield return null;
        }
        rate_first_time = Int32.Parse(FirebaseRemoteConfig.GetValue("rate_first_time").StringValue);
        DebugText.text = rate_first_time.ToString();
    }

    void Update()
    {
       
    }
}

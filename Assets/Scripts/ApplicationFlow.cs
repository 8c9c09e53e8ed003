/*
 * Runs app-wide start and quit handling. On Start it reads the asset revision from a config text
 * resource, passes it and the coupon handler to the metrics system, then reports application
 * start. On quit it saves the profile before reporting stop.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ApplicationFlow : MonoBehaviour
{
    static Dictionary<string, int> bg;

    void Start()
    {
        gameObject.name = "ApplicationFlow";

        #region Metrics SDK
        int version = 0;

        List<Node> NodeList = ConfigManager.getConfig(Resources.Load("VersionConfig/VersionNumber") as TextAsset);
        foreach (Node lNode in NodeList)
        {
            switch (lNode.name)
            {
                case "ASSET_SERVER_REVISION":
                    // version stays 0 when no ASSET_SERVER_REVISION node exists, a later node with
                    // that name overrides an earlier one, and int.Parse throws on non-numeric
                    // text.
                    version = int.Parse((lNode as ValueNode).value);
                    break;
            }
        }

        MetricsManagerScript.Version = version;
        MetricsManagerScript.NewsletterAppId = "YOUR_NEWSLETTER_APP_ID";
        MetricsManagerScript.ClientConfigReceivedEvent += new Action<bool>(Coupons.OnClientConfigReceived);
        MetricsManagerScript.Trigger(Metrics.Event.ApplicationStart);
        #endregion

    }

    void OnApplicationQuit()
    {
        Profile.Instance.SaveToDisk();

        MetricsManagerScript.Trigger(Metrics.Event.ApplicationStop);
    }
}

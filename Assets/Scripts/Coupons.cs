/*
 * Looks up each coupon/value pair from MetricsManagerScript.GetCoupons in a table of handlers and
 * runs the matching one. OnClientConfigReceived calls RefreshCoupons, which calls ApplyCoupon once
 * per entry. ApplyCoupon goes through one lazily created instance whose constructor fills the
 * table. Names not in the table go to a default that only warns, and only in debug builds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This class handles coupon actions
/// </summary>
public class Coupons
{
    private static Coupons _instance;

    /// <summary>
    /// Keys are exact, case-sensitive coupon names, and each handler receives the coupon's integer
    /// value.
    /// </summary>
    private Dictionary<string, Action<int>> mCouponActions = new Dictionary<string, Action<int>>();

    private Coupons()
    {
        mCouponActions["regular"] = ApplyCouponRegular;
        mCouponActions["other"] = ApplyCouponOther;
    }

    private static Coupons Instance
    {
        get
        {
            // The instance is built on the first ApplyCoupon call, so the handler table exists
            // before any lookup.
            if (_instance == null) {
                _instance = new Coupons();
            }
            return _instance;
        }
    }

    public static void ApplyCoupon(string config, int val)
    {
        Instance.ApplyCouponImpl(config, val);
    }

    public static void RefreshCoupons() 
    {
        if (Debug.isDebugBuild) {
            Debug.Log("Refreshing coupons");
        }
        Dictionary<string, int> coupons = MetricsManagerScript.GetCoupons();
        foreach (KeyValuePair<string, int> entry in coupons) {
            ApplyCoupon(entry.Key, entry.Value);
        }
    }

    public static void OnClientConfigReceived(bool cached)
    {
        if (Debug.isDebugBuild) {
            Debug.Log("Got client config from " + (cached ? "cache" : "server"));
        }
        RefreshCoupons();
    }

    private void ApplyCouponImpl(string config, int val)
    {
        // A name such as "Regular" differs in case from "regular", so it misses the table and
        // falls to ApplyCouponDefault.
        if (mCouponActions.ContainsKey(config)) {
            mCouponActions[config](val);
        }
        else {
            ApplyCouponDefault(config, val);
        }
    }

    private void ApplyCouponDefault(string config, int val)
    {
        if (Debug.isDebugBuild) {
            Debug.LogWarning("Don't know what to do with " + config + " = " + val);
        }
    }

    private void ApplyCouponRegular(int val)
    {
        // Unlike the default path, this logs in every build, not only debug ones.
        Debug.Log("Coupon 'regular' applied, val " + val);
    }

    private void ApplyCouponOther(int val)
    {
        Debug.Log("Coupon 'other' applied, val " + val);
    }
}

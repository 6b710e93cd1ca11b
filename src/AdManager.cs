/*
 * Lets C# subclasses receive the Google Mobile Ads onAdLoaded callback for interstitial and
 * rewarded ads. For each class, the Register attribute points the Java binding at a static handler
 * getter, which builds the JNI delegate once and caches it. When Java fires onAdLoaded, the native
 * stub wraps both the callback object and the ad as managed objects and dispatches to the virtual
 * OnAdLoaded that subclasses override.
 */
using System;
using Android.Gms.Ads;
using Android.Gms.Ads.Interstitial;
using Android.Gms.Ads.Rewarded;
using Android.Runtime;

public abstract class InterstitialCallback : InterstitialAdLoadCallback
{
    /// <summary>
    /// Created on first request and then reused, so repeated lookups return one delegate.
    /// </summary>
    private static Delegate _cbOnAdLoaded;

    [Register("onAdLoaded", "(Lcom/google/android/gms/ads/interstitial/InterstitialAd;)V", "GetOnAdLoadedHandler")]
    public virtual void OnAdLoaded(InterstitialAd interstitialAd)
    {
    }

    private static Delegate GetOnAdLoadedHandler()
    {
        if (_cbOnAdLoaded == null)
            _cbOnAdLoaded = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_onAdLoaded);
        return _cbOnAdLoaded;
    }

    private static void n_onAdLoaded(IntPtr jnienv, IntPtr nativeThis, IntPtr nativeAd)
    {
        // DoNotTransfer leaves the JNI references owned by the Java caller, so the wrappers never
        // release them.
        var callback = Java.Lang.Object.GetObject<InterstitialCallback>(jnienv, nativeThis, JniHandleOwnership.DoNotTransfer);
        var ad = Java.Lang.Object.GetObject<InterstitialAd>(nativeAd, JniHandleOwnership.DoNotTransfer);
        callback.OnAdLoaded(ad);
    }
}
/// <summary>
/// The simple name clashes with the SDK type, so the base class is fully qualified.
/// </summary>
public abstract class RewardedAdLoadCallback : Android.Gms.Ads.Rewarded.RewardedAdLoadCallback
{
    private static Delegate _cbOnAdLoaded;

    [Register("onAdLoaded", "(Lcom/google/android/gms/ads/rewarded/RewardedAd;)V", "GetOnAdLoadedHandler")]
    public virtual void OnAdLoaded(RewardedAd rewardedAd)
    {
    }

    private static Delegate GetOnAdLoadedHandler()
    {
        if (_cbOnAdLoaded == null)
            _cbOnAdLoaded = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_onAdLoaded);
        return _cbOnAdLoaded;
    }

    private static void n_onAdLoaded(IntPtr jnienv, IntPtr nativeThis, IntPtr nativeAd)
    {
        var callback = Java.Lang.Object.GetObject<RewardedAdLoadCallback>(jnienv, nativeThis, JniHandleOwnership.DoNotTransfer);
        var ad = Java.Lang.Object.GetObject<RewardedAd>(nativeAd, JniHandleOwnership.DoNotTransfer);
        callback.OnAdLoaded(ad);
    }
}

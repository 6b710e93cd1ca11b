// Stands in for Google Mobile Ads (Android.Gms.Ads): ads load and show nothing; load callbacks reach the app as the Java side would.
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Gms.Ads.Initialization;
using Android.Runtime;

namespace Android.Gms.Ads
{
    public partial class MobileAds : Java.Lang.Object
    {
        public static void Initialize(Context context) { }
    }

    public partial class AdRequest : Java.Lang.Object
    {
        public partial class Builder : Java.Lang.Object
        {
            public AdRequest Build() => new();
        }
    }

    public partial class LoadAdError : Java.Lang.Object { }

    public abstract partial class AdListener : Java.Lang.Object
    {
        public virtual void OnAdLoaded() { }
    }

    public abstract partial class AdLoadCallback : Java.Lang.Object
    {
        public virtual void OnAdFailedToLoad(LoadAdError p0) { }

        // Java calls the callback's "onAdLoaded" through the connector its [Register] names (handles stand in for
        // the JNI references); without a connector the registered method is called directly. Offline, loads fail.
        internal static void Deliver(AdLoadCallback callback, Java.Lang.Object ad) => StandIn.Device.Post(() =>
        {
            if (callback == null) return;
            if (!StandIn.Device.Online) { callback.OnAdFailedToLoad(new LoadAdError()); return; }
            for (var t = callback.GetType(); t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.GetCustomAttribute<RegisterAttribute>() is not { Name: "onAdLoaded" } reg) continue;
                    if (reg.Connector != null && t.GetMethod(reg.Connector, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, Type.EmptyTypes)?.Invoke(null, null) is Delegate d)
                        d.DynamicInvoke((nint)0, StandIn.Handles.Of(callback), StandIn.Handles.Of(ad));
                    else m.Invoke(callback, [ad]);
                    return;
                }
        });
    }

    [Register("com/google/android/gms/ads/AdView")]
    public partial class AdView : Android.Views.ViewGroup
    {
        bool _destroyed;
        string _unit, _size;
        public AdView(Context context) : base(context) { }
        public AdListener AdListener { get; set; }

        public void LoadAd(AdRequest adRequest)
        {
            if (_unit == null || _size == null) throw new Java.Lang.IllegalStateException("The ad size and ad unit ID must be set before loadAd is called.");
            // Offline, this stub never calls the listener, whereas the real AdView reports a
            // failure through onAdFailedToLoad.
            StandIn.Device.Post(() => { if (!_destroyed && StandIn.Device.Online) AdListener?.OnAdLoaded(); });
        }
        public void Pause() { }
        public void Resume() { }
        public void Destroy() => _destroyed = true;
        protected internal override void OnInflate(StandIn.Attrs a) { base.OnInflate(a); _unit = a["adUnitId"]; _size = a["adSize"]; }
    }

    public partial interface IOnUserEarnedRewardListener
    {
        void OnUserEarnedReward(IRewardItem rewardItem);
    }

    public partial interface IRewardItem { }
}

namespace Android.Gms.Ads.Initialization
{
    public partial interface IInitializationStatus { }

    public partial interface IOnInitializationCompleteListener
    {
        void OnInitializationComplete(IInitializationStatus p0);
    }
}

namespace Android.Gms.Ads.Interstitial
{
    public abstract partial class InterstitialAdLoadCallback : AdLoadCallback { }

    public partial class InterstitialAd : Java.Lang.Object
    {
        readonly string _unit;
        InterstitialAd(string unit) { _unit = unit; }

        /// <summary>
        /// The context and request are ignored and no network request is made: the callback
        /// succeeds or fails only by StandIn.Device.Online.
        /// </summary>
        public static void Load(Context context, string adUnitId, AdRequest adRequest, InterstitialAdLoadCallback loadCallback) =>
            AdLoadCallback.Deliver(loadCallback, new InterstitialAd(adUnitId));

        /// <summary>
        /// This only logs. Nothing is shown full screen, and no full-screen content callbacks
        /// follow, unlike the real interstitial.
        /// </summary>
        public void Show(Activity activity) => StandIn.Device.Log($"ads: interstitial shown ({_unit})");
    }
}

namespace Android.Gms.Ads.Rewarded
{
    public abstract partial class RewardedAdLoadCallback : AdLoadCallback { }

    public partial class RewardedAd : Java.Lang.Object
    {
        readonly string _unit;
        RewardedAd(string unit) { _unit = unit; }

        public static void Load(Context context, string adUnitId, AdRequest adRequest, RewardedAdLoadCallback loadCallback) =>
            AdLoadCallback.Deliver(loadCallback, new RewardedAd(adUnitId));

        // The user "watches" the ad to its end, so the reward is granted.
        public void Show(Activity activity, IOnUserEarnedRewardListener listener)
        {
            StandIn.Device.Log($"ads: rewarded shown ({_unit})");
            StandIn.Device.Post(() => listener?.OnUserEarnedReward(new Reward()));
        }

        sealed class Reward : Java.Lang.Object, IRewardItem { }
    }
}

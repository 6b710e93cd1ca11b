// Stands in for Android.OS of Mono.Android: Bundle, Build, CountDownTimer on the device's looper.
using StandIn;

namespace Android.OS
{
    public sealed partial class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _map = new();
        public Bundle() { }
        internal void Put(string key, object value) => _map[key] = value;
        public void PutString(string key, string value) => _map[key] = value;
        public void PutInt(string key, int value) => _map[key] = value;
        public string GetString(string key) => _map.GetValueOrDefault(key) as string;
        public int GetInt(string key) => GetInt(key, 0);
        public int GetInt(string key, int defaultValue) => _map.GetValueOrDefault(key) is int i ? i : defaultValue;
        public ICollection<string> KeySet() => _map.Keys;
        public object Get(string key) => _map.GetValueOrDefault(key);
        public override string ToString() => "{" + string.Join(", ", _map.Select(kv => $"{kv.Key}={kv.Value}")) + "}";
    }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33, UpsideDownCake = 34 }

    public static partial class Build
    {
        public static string Manufacturer => "StandIn";
        public static string Model => "StandIn Phone";
        public static partial class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
            public static string Release => "14";
        }
    }

    public abstract partial class CountDownTimer : Java.Lang.Object
    {
        readonly long _millis, _interval;
        int _run;
        protected CountDownTimer(long millisInFuture, long countDownInterval) { _millis = millisInFuture; _interval = countDownInterval; }
        public abstract void OnFinish();
        public abstract void OnTick(long millisUntilFinished);

        public CountDownTimer Start()
        {
            var run = ++_run;
            var end = Device.Now + _millis;
            void Step()
            {
                if (run != _run) return;
                var left = end - Device.Now;
                if (left <= 0) { _run++; OnFinish(); return; }
                if (left < _interval) { Device.Post(Step, left); return; }
                OnTick(left);
                Device.Post(Step, Math.Min(_interval, left));
            }
            Device.Post(Step);
            return this;
        }

        public void Cancel() => _run++;
    }

    public partial class OperationCanceledException : Java.Lang.RuntimeException
    {
        public OperationCanceledException() { }
        public OperationCanceledException(string message) : base(message) { }
    }
}

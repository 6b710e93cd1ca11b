// Stands in for Android.Speech.Tts of Mono.Android: the engine starts at once, spoken text goes to the device log
// and the utterance callbacks fire as the engine would (start, then done).
using Android.Content;
using Android.OS;
using Android.Runtime;
using StandIn;

namespace Android.Speech.Tts
{
    public enum OperationResult { Error = -1, Success = 0, Stopped = -2 }
    public enum QueueMode { Flush = 0, Add = 1 }
    public enum LanguageAvailableResult { NotSupported = -2, MissingData = -1, Available = 0, CountryAvailable = 1 }
    public enum TextToSpeechError { Synthesis = -3, Service = -4, Output = -5, Network = -6 }

    public partial class TextToSpeech : Java.Lang.Object
    {
        UtteranceProgressListener _listener;
        bool _shutdown;
        public TextToSpeech(Context context, IOnInitListener listener) => Device.Post(() => listener?.OnInit(OperationResult.Success));
        public Java.Util.Locale Language { get; private set; } = Java.Util.Locale.English;

        public OperationResult SetOnUtteranceProgressListener(UtteranceProgressListener listener) { _listener = listener; return OperationResult.Success; }
        public LanguageAvailableResult SetLanguage(Java.Util.Locale loc) { Language = loc; return LanguageAvailableResult.Available; }

        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId)
        {
            if (_shutdown) return OperationResult.Error;
            Device.Log($"speak ({Language}): {text}");
            var l = _listener;
            Device.Post(() => l?.OnStart(utteranceId));
            Device.Post(() => l?.OnDone(utteranceId), Math.Min(2000, (text?.Length ?? 0) * 5));
            return OperationResult.Success;
        }

        public OperationResult Stop() => OperationResult.Success;
        public void Shutdown() => _shutdown = true;

        public partial interface IOnInitListener { void OnInit(OperationResult status); }
    }

    public abstract partial class UtteranceProgressListener : Java.Lang.Object
    {
        public abstract void OnStart(string utteranceId);
        public abstract void OnDone(string utteranceId);
        public abstract void OnError(string utteranceId);
        public virtual void OnError(string utteranceId, [GeneratedEnum] TextToSpeechError errorCode) => OnError(utteranceId);
    }
}

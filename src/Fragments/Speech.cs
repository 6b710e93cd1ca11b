/*
 * A bottom sheet that reads a post's title and content aloud with Android TextToSpeech. The text
 * is built once in OnViewCreated and kept in static fields, which the nested listener classes read
 * because they hold no reference to the fragment. Creating the engine starts speech by itself:
 * SpeakNow.OnInit selects English and calls SpeakOut, with no press of the start button.
 * SpeakCompleted then swaps the progress bar, start and pause buttons as an utterance starts and
 * ends. The engine is shut down on pause and a new one is created on resume, which reads the text
 * again from its start.
 */
using System;
using Android;
using Android.App;
using Android.OS;
using Android.Speech.Tts;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.TextView;
using Java.Util;
using Microsoft.Maui.ApplicationModel;
using Wordpress.Helpers;

namespace Wordpress.Fragments;

public class Speech : BottomSheetDialogFragment
{

    /// <summary>
    /// These are static, so opening another sheet replaces the views, text and engine the listeners
    /// use.
    /// </summary>
    private static MaterialTextView? _startBtn, _pauseBtn, _exitBtn;
    private static ReadOnlyMemory<char> _speech;
    private static ProgressBar? _progress;
    private static TextToSpeech? _sp;
    
    public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        return inflater?.Inflate(Resource.Layout.fragment_speech, null);
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        _startBtn = view?.FindViewById<MaterialTextView>(Resource.Id.startBtn);
        _pauseBtn = view?.FindViewById<MaterialTextView>(Resource.Id.pauseBtn);
        _exitBtn = view?.FindViewById<MaterialTextView>(Resource.Id.exitBtn);
        _progress = view?.FindViewById<ProgressBar>(Resource.Id.progress);

        // The engine starts up asynchronously, and SpeakNow.OnInit runs once it is ready.
        _sp = new TextToSpeech(Activity, new SpeakNow());
        _sp?.SetOnUtteranceProgressListener(new SpeakCompleted());

        var arabicToEnglish = new ArabicToEnglish();
        // A null title becomes empty memory rather than throwing.
        var postTitle = arabicToEnglish.Filter((Arguments?.GetString("postTitle")).AsMemory()).ToString();
        var postContent = Arguments?.GetString("postContent")!;
        // The title and content are joined with no separator before ExtractText runs on them.
        _speech = $"{postTitle}{postContent}".AsMemory().ExtractText().AsMemory();

        if (_startBtn is not null)
            _startBtn.Click += (_, _) => SpeakOut();
        if (_pauseBtn is not null)
            _pauseBtn.Click += pause_Click;
        if (_exitBtn is not null)
            _exitBtn.Click += (_, _) =>
            {
                // Dismissing the sheet leads to OnPause, which stops and releases the engine.
                Dismiss();
            };
    }

    /// <summary>
    /// Stop clears the whole queue, so the start button reads again from the beginning rather than
    /// resuming.
    /// </summary>
    private static void pause_Click(object? sender, EventArgs e)
    {
        try
        {
            _startBtn!.Visibility = ViewStates.Visible;
            _pauseBtn!.Visibility = ViewStates.Gone;
            _sp?.Stop();
        }
        catch (Exception ex)
        {
        }
    }

    private static void SpeakOut()
    {
        try
        {
            // The progress bar shows until SpeakCompleted.OnStart swaps it for the pause button.
            _startBtn!.Visibility = ViewStates.Gone;
            _progress!.Visibility = ViewStates.Visible;

            var myHashAlarm = new Bundle();
            myHashAlarm.PutString("utteranceId", "");
            
            // Flush drops anything still queued. If the engine is null the comparison is false, so
            // no toast appears and the progress bar stays visible.
            if (_sp?.Speak(_speech.ToString(), QueueMode.Flush, myHashAlarm, "voice player") == OperationResult.Error)
            {
                MainThread.BeginInvokeOnMainThread(() => 
                    Toast.MakeText(Application.Context, "Error in converting Text to Speech!", ToastLength.Long)?.Show());
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Speech ends and the engine is released whenever the sheet leaves the foreground; OnResume
    /// makes a new one.
    /// </summary>
    public override void OnPause()
    {
        try
        {
            if (_sp is not null)
            {
                _sp.Stop();
                _sp.Shutdown();
                _sp = null;
            }
        }
        catch (Exception ex)
        {
        }
        base.OnPause();
    }

    public override void OnResume()
    {
        base.OnResume();
        // Back in the foreground, a new engine reads the text again from its start once ready.
        if (_sp is not null)
            return;
        // This is the same setup as in OnViewCreated, so once ready it speaks without a button
        // press.
        _sp = new TextToSpeech(Activity, new SpeakNow());
        _sp?.SetOnUtteranceProgressListener(new SpeakCompleted());
    }
    
    public override void OnDestroy()
    {
        base.OnDestroy();
        try
        {
            if (_sp is null)
                return;
            _sp.Stop();
            _sp.Shutdown();
        }
        catch (Exception ex)
        {
        }
    }
    
    private class SpeakNow : Java.Lang.Object, TextToSpeech.IOnInitListener
    {

        /// <summary>
        /// A failed start-up or a missing or unsupported English voice only shows a toast, and the
        /// start button stays hidden.
        /// </summary>
        public void OnInit(OperationResult status)
        {
            try
            {
                if (status == OperationResult.Success)
                {
                    var result = _sp?.SetLanguage(Locale.English);

                    switch (result)
                    {
                        case LanguageAvailableResult.MissingData:
                        case LanguageAvailableResult.NotSupported:
                            MainThread.BeginInvokeOnMainThread(() =>
                                Toast.MakeText(Application.Context, "The Language is not supported!", ToastLength.Long)?.Show());
                            break;
                        default:
                        {
                            _sp!.SetLanguage(Locale.English);
                            // Here speech begins automatically each time an engine finishes
                            // starting.
                            SpeakOut();
                            break;
                        }
                    }
                }
                else
                    MainThread.BeginInvokeOnMainThread(() => 
                        Toast.MakeText(Application.Context, "Initialization failed", ToastLength.Long)?.Show());
            }
            catch (Exception ex)
            {
            }
        }

    }
    
    private class SpeakCompleted : UtteranceProgressListener
    {
        public override void OnDone(string? utteranceId)
        {
            // Views may only be changed on the main thread, so each callback posts its view
            // changes there.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _startBtn!.Visibility = ViewStates.Visible;
                _pauseBtn!.Visibility = ViewStates.Gone;
            });

        }

        [Obsolete("deprecated")]
        public override void OnError(string? utteranceId)
        {
        }

        /// <summary>
        /// Neither error override changes any view, so after an error the progress bar or pause
        /// button stays as it was.
        /// </summary>
        public override void OnError(string? utteranceId, [Android.Runtime.GeneratedEnum] TextToSpeechError errorCode)
        {
            base.OnError(utteranceId, errorCode);
        }

        /// <summary>
        /// This swaps the progress bar for the pause button once audio actually begins.
        /// </summary>
        public override void OnStart(string? utteranceId)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _progress!.Visibility = ViewStates.Gone;
                _startBtn!.Visibility = ViewStates.Gone;
                _pauseBtn!.Visibility = ViewStates.Visible;
            });
        }

    }
    
}

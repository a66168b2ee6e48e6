/*
 * Gives the view-model layer an Android analytics bridge. Each protected method forwards one call,
 * with its arguments, to the static instance of a Java analytics class in the app's own package,
 * using Unity's Java interop helpers. Each method returns early when analytics is disabled. The
 * enabled flag, debug flag, app key and channel come from configuration fields, and in the editor
 * the flag is forced off so the Java calls are skipped. Awake registers the key and channel, sets
 * debug mode, turns on encryption and reports a resume. Later application pauses and resumes and
 * the object's destruction are reported as they happen.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;

namespace Ixvalin.ComponentModel
{
    /// <summary>
    /// The social-event call sends these values as their integer position, so the first member is
    /// sent as 0. Reordering or inserting members changes the numbers sent.
    /// </summary>
    public enum AnalyticsPlatform
    {
        Facebook,
        Twitter,
        GooglePlus,
        Tecent,
        Renren,
        Weibo,
        Sms,
        Email,
        Evernote,
        Pinterest,
        Yixin,
        Tumblr,
        Instagram,
        Example,
        Youtube,
        OK,
        SinaWeibo,
        TecentWeibo,
        WeChat,
        Whatsapp,
        QQ,
        QZone,
        Mipc,
        Aliwallet,
        Alading,
        CmbBank,
        Alipay,
        Wechat,
        BDWallet
    }

    public abstract class AnalyticsViewModel : VuforiaViewModel
    {
        const string Platform = "android";

        #region Unity configuration fields

        /// <summary>
        /// Read from this configuration key. When it is false, every bridge call in this class
        /// returns before touching Java.
        /// </summary>
        [Configurable("social.umeng.android.enabled")]
        private bool _enabled;
        
        [Configurable("social.umeng.android.debug")]
        private bool _debug;
        
        [Configurable("social.umeng.android.key")]
        private string _key;

        [Configurable("social.umeng.android.channel")]
        private string _channel;

        #endregion


        #region Private fields

        /// <summary>
        /// Stays false until the first OnApplicationPause call, which is swallowed. Later calls are
        /// mapped to a pause or a resume.
        /// </summary>
        private bool _initialized;

        #endregion


        #region Constructors

        protected AnalyticsViewModel() { }

        #endregion


        protected override void Awake()
        {
            base.Awake();

            // The flag is forced off in the editor because the Java interop calls need an Android
            // runtime. This must happen before Register so that every call below is skipped.
            if (Application.isEditor)
                _enabled = false;

            Register(_key, _channel);
            SetDebugMode(_debug);
            EnableEncrypt(true);
            
            // Awake reports the first resume itself, and OnApplicationPause drops the first call
            // it receives.
            OnResume();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The kill-process report is sent after the base cleanup, when this object is
            // destroyed.
            OnKillProcess();
        }

        protected virtual void OnApplicationPause(bool paused)
        {
            // The very first pause callback is dropped whatever value it carries. After that, true
            // reports a pause and false a resume. Example: the calls false, true, false give
            // nothing, then OnPause, then OnResume.
            if (!_initialized)
            {
                _initialized = true;
                return;
            }

            if (paused)
                OnPause();
            else
                OnResume();
        }

        protected void Register(string key, string channel)
        {
            if (!_enabled)
                return;

            // Each call creates a new AndroidJavaClass wrapper and reads its static field instance
            // to reach the Java singleton. The method name and arguments are passed through
            // unchanged.
            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("register", key, channel);
        }

        /// <summary>
        /// OnResume and OnPause mark session boundaries. In this class they are called only from
        /// Awake and OnApplicationPause.
        /// </summary>
        protected void OnResume()
        {
            if (!_enabled)
                return;

            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("onResume");
        }

        protected void OnPause()
        {
            if (!_enabled)
                return;

            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("onPause");
        }

        protected void SetSessionContinueMillis(long interval)
        {
            if (!_enabled)
                return;

            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("setSessionContinueMillis", interval);
        }

        protected void OnKillProcess()
        {
            if (!_enabled)
                return;

            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("onKillProcess");
        }

        protected void OnProfileSignIn(string id)
        {
            if (!_enabled)
                return;

            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("onProfileSignIn", id);
        }

        protected void OnProfileSignIn(string provider, string id)
        {
            if (!_enabled)
                return;

            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("onProfileSignIn", provider, id);
        }

        protected void OnProfileSignOff()
        {
            if (!_enabled)
                return;

            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("onProfileSignOff");
        }

        protected void OpenActivityDurationTrack(bool enabled)
        {
            if (!_enabled)
                return;

            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("openActivityDurationTrack", enabled);
        }

        protected void OnPageStart(string page)
        {
            if (!_enabled)
                return;

            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("onPageStart", page);
        }

        protected void OnPageEnd(string page)
        {
            if (!_enabled)
                return;

            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("onPageEnd", page);
        }

        protected void EnableEncrypt(bool enabled)
        {
            if (!_enabled)
                return;

            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("enableEncrypt", enabled);
        }

        /// <summary>
        /// Tagged as the callback for the AddAnalyticsEvent command. It sends an event with only
        /// its id and no attributes.
        /// </summary>
        [EventCallback(ApplicationCommand.AddAnalyticsEvent)]
        protected void OnEvent(string id)
        {
            if (!_enabled)
                return;

            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("onEvent", id);
        }

        [EventCallback(ApplicationCommand.AddAnalyticsEventWithData)]
        protected void OnEvent(IDictionary<string, string> dict)
        {
            if (!_enabled)
                return;

            // The id entry is required and names the event, and it is not copied into the
            // attribute map. Example: {id: open, page: home} sends event open with map {page:
            // home}. A missing id throws InvalidOperationException, but only when analytics is
            // enabled, because this check comes after the early return.
            if (!dict.ContainsKey("id"))
                throw new InvalidOperationException("No event key specified");

            var id = dict["id"];

            // A java.util.HashMap is built so the bridge receives a Java map holding the remaining
            // string pairs.
            var map = new AndroidJavaObject("java.util.HashMap");

            foreach (var kvp in dict)
                if (kvp.Key != "id")
                    map.Call("put", kvp.Key, kvp.Value);

            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("onEvent", id, map);
        }

        protected void SetDebugMode(bool enabled)
        {
            if (!_enabled)
                return;

            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("setDebugMode", enabled);
        }

        protected void SetBackgroundTask(bool enabled)
        {
            if (!_enabled)
                return;
        }

        [Obsolete]
        protected void OnSocialEvent(AnalyticsPlatform platform, string id)
        {
            if (!_enabled)
                return;

            new AndroidJavaClass("com.ixvalin.libeyesar.UMeng").GetStatic<AndroidJavaObject>("instance").Call("onSocialEvent", (int)platform, id);
        }
    }
}

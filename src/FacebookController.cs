/*
 * Keeps one persistent Facebook SDK controller that initializes the SDK, pauses the game while it
 * is hidden, and can log in and share a feed post.
 */
using Facebook;
using System;
using Assets.Scripts.Core;
using UnityEngine;


    class FacebookController : MonoBehaviour
    {
        private static FacebookController instance;

        private void setInit()
        {
            // The component stays disabled from Awake until this init callback runs, and then asks
            // for the current auth response.
            enabled = true;
            FB.GetAuthResponse(LoginCallback);
        }
        
        private void onHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                // A timeScale of 0 freezes time-based updates while the game is hidden; 1 restores
                // normal speed.
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }
        }

        private void LoginCallback(FBResult result)
        {
            Debug.Log("error: " + result.Error + " /error");
            Debug.Log("call login: " + FB.UserId);
            Debug.Log("login result: " + result.Text);
        }

        private void LogCallback(FBResult result)
        {
            Debug.Log("Feed callback: " + result.Text);
        }

        void Awake()
        {
            // A second copy, such as one in a reloaded scene, destroys its own object so only the
            // first instance survives.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                DontDestroyOnLoad(gameObject);
                instance = this;
            }
            enabled = false;
            FB.Init(setInit, onHideUnity);
        }

        public void Login(FacebookDelegate callback = null)
        {
            // Without a callback, the result is only logged.
            callback = callback ?? LoginCallback;
            FB.Login("email", callback);
        }

        public void Share(String linkCaption, String pictureURL, String linkName, String link, String linkDescription)
        {
            FacebookDelegate callback = (res) =>
            {
                if (res != null)
                {
                    LoginCallback(res);
                }
                FB.Feed(
                    string.Empty,
                    link,
                    linkName,
                    linkCaption,
                    linkDescription,
                    pictureURL,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    null,
                    LogCallback);
            };
            // When not logged in, the post waits for the login callback, which logs the result and
            // posts whatever it holds. When logged in, it posts at once with null and skips the
            // log.
            if (!FB.IsLoggedIn)
            {
                Login(callback);
            }
            else
            {
                callback(null);
            }
        }
    }

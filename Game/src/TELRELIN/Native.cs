/*
 * Delivers a push token by name to a behaviour through SendMessage. The coroutine polls each frame
 * while the token is empty. A GUID in N format, 32 hex digits with no dashes, is created whenever
 * the NotifyToken key is absent.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TELRELIN
{
    public static class Native
    {
        public static IEnumerator GetNotifyTokenCo(MonoBehaviour behaviour, string callbackName)
        {
            string token;
            while ((token = GetNotifyToken()) == string.Empty)
            {
                yield return null;
            }
            // The receiver must have a method named callbackName that takes the token string.
            behaviour.SendMessage(callbackName, token);
        }

        // device stand-in: the push token is made once per install and kept in PlayerPrefs
        private static string GetNotifyToken()
        {
            if (!PlayerPrefs.HasKey("NotifyToken"))
            {
                PlayerPrefs.SetString("NotifyToken", Guid.NewGuid().ToString("N"));
            }
            return PlayerPrefs.GetString("NotifyToken", string.Empty);
        }
    }
}

/*
 * Connects plugin replies to the callbacks the SDK registered, through one receiver GameObject
 * created on first use. A caller registers a callback triple, passes the returned key to the
 * plugin, and the reply names that key. The badge count has a single callback, replaced by each
 * SetBadgeCountCallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato {
	/// <summary>
	/// Receives the plugin's answers, sent by UnitySendMessage to the GameObject named GameObjectName:
	/// OnSuccess, OnFailure and OnCancel take "key:payload" and call that key's callback once with the payload;
	/// OnBadgeCount takes the badge count.
	/// </summary>
	public class JalsatoReceiver : MonoBehaviour {
		public const string GameObjectName = "JalsatoReceiver";

		static JalsatoReceiver _receiver;
		public static JalsatoReceiver Receiver {
			get {
				if (_receiver == null) {
					_receiver = new GameObject(GameObjectName).AddComponent<JalsatoReceiver>();
				}
				return _receiver;
			}
		}

		readonly Dictionary<string, Action<string>[]> _callbacks = new Dictionary<string, Action<string>[]>();
		int _lastKey;
		Action<int> _badgeCountCallback;

		public string AddCallback(Action<string> onSuccess, Action<string> onFailure, Action<string> onCancel) {
			// Keys count up from 1 on the receiver and are never reused, so pending requests never
			// share a key.
			string key = (++_lastKey).ToString();
			_callbacks[key] = new Action<string>[] { onSuccess, onFailure, onCancel };
			return key;
		}

		public void SetBadgeCountCallback(Action<int> onUpdated) {
			_badgeCountCallback = onUpdated;
		}

		public void OnSuccess(string message) {
			Answer(message, 0);
		}

		public void OnFailure(string message) {
			Answer(message, 1);
		}

		public void OnCancel(string message) {
			Answer(message, 2);
		}

		public void OnBadgeCount(string message) {
			GLog.d("JalsatoReceiver#OnBadgeCount " + message);
			if (_badgeCountCallback != null) {
				_badgeCountCallback(int.Parse(message));
			}
		}

		void Answer(string message, int kind) {
			GLog.d("JalsatoReceiver#Answer " + message);
			// Only the first colon splits the message, so "2:error: a:b" gives key "2" and payload
			// "error: a:b".
			int separator = message.IndexOf(':');
			string key = message.Substring(0, separator);
			Action<string>[] callbacks;
			if (!_callbacks.TryGetValue(key, out callbacks)) {
				GLog.e("No callback for key " + key);
				return;
			}
			// The entry is removed before any callback runs, so a key is answered once and a later
			// reply for it only logs an error.
			_callbacks.Remove(key);
			if (callbacks[kind] != null) {
				callbacks[kind](message.Substring(separator + 1));
			}
		}
	}
}

using UnityEngine;

namespace Jalsato {
	public class Platform {
		/// <summary>
		/// The signed-in user, asked of the plugin; null when nobody is signed in.
		/// </summary>
		public static User GetLocalUser() {
			GLog.d("Jalsato.Platform#GetLocalUser");

			// Only Android asks the plugin; every other platform gives null.
			if(Application.platform == RuntimePlatform.Android) {
				using (var instance = new AndroidJavaClass("net.jalsato.asdk.unity.PlatformPlugin")) {
					using (var instanceObj = instance.CallStatic<AndroidJavaObject>("getInstance")) {
						// A null or non-object answer from the plugin comes back as null.
						return User.Deserialize(instanceObj.Call<string>("getLocalUser"));
					}
				}
			}
			return null;
		}
	}
}

using System.Runtime.CompilerServices;
using UnityEngine;

namespace Jalsato {
	/// <summary>
	/// The SDK's log, through UnityEngine.Debug.
	/// </summary>
	public static class GLog {
		public static void d(string msg) {
			Debug.Log("[Jalsato] " + msg);
		}

		public static void e(string msg) {
			Debug.LogError("[Jalsato] " + msg);
		}

		/// <summary>
		/// Logs that the calling member is not supported.
		/// </summary>
		public static void PrintNotSupported([CallerMemberName] string member = "") {
			// The compiler fills member with the caller's name; from a property accessor that is
			// the property, as in "id is not supported".
			e(member + " is not supported");
		}
	}
}

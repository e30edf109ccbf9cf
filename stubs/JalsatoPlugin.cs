// Stand-in for the Jalsato Android plugin (Java classes net.jalsato.asdk.unity.*) and its service, the maker's,
// which cannot be had here. Reached through the AndroidJavaClass stand-in; answers at once through
// UnitySendMessage, "key:payload" to the receiver's OnSuccess or OnFailure. The service's state lives in memory,
// read at first use from jalsato-data.json beside the program, or from the file that JALSATO_DATA names.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using com.unity3d.player;

namespace net.jalsato.asdk.unity {
	static class JalsatoService {
		public const string ReceiverName = "JalsatoReceiver";
		public const int HighestGrade = 3;

		public static readonly JsonObject data = (JsonObject)JsonNode.Parse(File.ReadAllText(
			Environment.GetEnvironmentVariable("JALSATO_DATA") ?? Path.Combine(AppContext.BaseDirectory, "jalsato-data.json")));
		public static bool signedIn;
		public static string token = string.Empty;
		public static string secret = string.Empty;

		public static JsonObject user {
			get { return (JsonObject)data["user"]; }
		}

		public static void Success(string receiver, string key, string payload) {
			UnityPlayer.UnitySendMessage(receiver, "OnSuccess", key + ":" + payload);
		}

		public static void Failure(string receiver, string key, string error) {
			UnityPlayer.UnitySendMessage(receiver, "OnFailure", key + ":" + error);
		}
	}

	public class AuthorizerPlugin {
		public static AuthorizerPlugin getInstance() {
			return new AuthorizerPlugin();
		}

		public void login(string receiver, string key) {
			JalsatoService.signedIn = true;
			JalsatoService.token = Guid.NewGuid().ToString("N");
			JalsatoService.secret = Guid.NewGuid().ToString("N");
			JalsatoService.Success(receiver, key, JalsatoService.user.ToJsonString());
		}

		public void directLogin(string receiver, string key, int grade) {
			if (grade < 1 || grade > JalsatoService.HighestGrade) {
				JalsatoService.Failure(receiver, key, "unknown grade " + grade);
				return;
			}
			JalsatoService.user["grade"] = grade;
			login(receiver, key);
		}

		public void logout(string receiverLogout, string receiverLogin, string keyLogout, string keyLogin) {
			bool wasSignedIn = JalsatoService.signedIn;
			directLogout(receiverLogout, keyLogout);
			if (wasSignedIn) {
				login(receiverLogin, keyLogin);
			}
		}

		public void directLogout(string receiver, string key) {
			if (!JalsatoService.signedIn) {
				JalsatoService.Failure(receiver, key, "not signed in");
				return;
			}
			JalsatoService.signedIn = false;
			JalsatoService.token = JalsatoService.secret = string.Empty;
			JalsatoService.Success(receiver, key, string.Empty);
		}

		public void upgrade(string receiver, string key, int grade) {
			if (!JalsatoService.signedIn || grade <= (int)JalsatoService.user["grade"] || grade > JalsatoService.HighestGrade) {
				JalsatoService.Failure(receiver, key, "cannot upgrade to grade " + grade);
				return;
			}
			JalsatoService.user["grade"] = grade;
			JalsatoService.Success(receiver, key, JalsatoService.user.ToJsonString());
		}

		public string getOAuthAccessToken() {
			return JalsatoService.token;
		}

		public string getOAuthAccessTokenSecret() {
			return JalsatoService.secret;
		}

		public bool isAuthorized() {
			return JalsatoService.signedIn;
		}

		public bool isSandbox() {
			return (bool)JalsatoService.data["sandbox"];
		}
	}

	/// <summary>
	/// The plugin's class behind Platform.GetLocalUser.
	/// </summary>
	public class PlatformPlugin {
		public static PlatformPlugin getInstance() {
			return new PlatformPlugin();
		}

		public string getLocalUser() {
			return JalsatoService.signedIn ? JalsatoService.user.ToJsonString() : null;
		}
	}

	public class AchievementPlugin {
		public static AchievementPlugin getInstance() {
			return new AchievementPlugin();
		}

		static JsonArray achievements {
			get { return (JsonArray)JalsatoService.data["achievements"]; }
		}

		/// <summary>
		/// From position startIndex (1 is the first), at most count, each with its description's fields.
		/// </summary>
		public void loadAchievements(string receiver, string key, int startIndex, int count) {
			if (!JalsatoService.signedIn) {
				JalsatoService.Failure(receiver, key, "not signed in");
				return;
			}
			var page = new JsonArray(achievements.Skip(startIndex - 1).Take(count).Select(each => each.DeepClone()).ToArray());
			JalsatoService.Success(receiver, key, page.ToJsonString());
		}

		public void unlock(string receiver, string key, string id) {
			Report(receiver, key, id, true);
		}

		public void @lock(string receiver, string key, string id) {
			Report(receiver, key, id, false);
		}

		static void Report(string receiver, string key, string id, bool completed) {
			JsonNode achievement = achievements.FirstOrDefault(each => (string)each["id"] == id);
			if (!JalsatoService.signedIn || achievement == null) {
				JalsatoService.Failure(receiver, key, "cannot report achievement " + id);
				return;
			}
			achievement["completed"] = completed;
			if (completed) {
				achievement["percentCompleted"] = 100;
			}
			JalsatoService.Success(receiver, key, string.Empty);
		}
	}

	public class JalsatoBadgeValuePlugin {
		static int sns;
		static int app;

		public static JalsatoBadgeValuePlugin getInstance() {
			return new JalsatoBadgeValuePlugin();
		}

		/// <summary>
		/// The count of that type (1 SNS, 2 app) as last fetched; 0 before the first fetch.
		/// </summary>
		public int getBadgeValue(int type) {
			return type == 1 ? sns : type == 2 ? app : 0;
		}

		/// <summary>
		/// Fetches both counts from the service, keeps them, and sends the app count to the receiver.
		/// </summary>
		public void updateBadgeValue() {
			sns = (int)JalsatoService.data["badges"]["sns"];
			app = (int)JalsatoService.data["badges"]["app"];
			UnityPlayer.UnitySendMessage(JalsatoService.ReceiverName, "OnBadgeCount", app.ToString());
		}
	}
}

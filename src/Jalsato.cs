/*
 * Wraps an Android Java plugin layer for achievements, login and logout, and badge counts. Each
 * wrapper gets the plugin object from an AndroidJavaClass through its static getInstance method.
 * Asynchronous calls register success, failure and cancel handlers with the shared
 * JalsatoReceiver.Receiver through AddCallback, then pass the receiver's name and the returned key
 * to the Java method, so the string result can later be routed to one of those handlers. On
 * platforms other than Android, the public methods do nothing or return a default (empty string,
 * false or zero). Achievement lists come back as JSON, which MiniJSON decodes into ArrayList and
 * Hashtable values.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Text;

namespace Jalsato {
/// <summary>
/// Implements Unity's IAchievement over the plugin. The constructor is private and
/// CreateAchievement returns null, so new instances come only from ConvertFromHashtable while JSON
/// is parsed.
/// </summary>
public class Achievement : UnityEngine.SocialPlatforms.IAchievement {

  /// <summary>
  /// Used as the count by the parameterless LoadAchievements; 0xffff is 65535.
  /// </summary>
  public const int MaxAchievementCount = 0xffff;

	/// <summary>
	/// Sets the defaults that remain whenever the server JSON omits a key; the description stays
	/// null until LoadAchievements pairs one in.
	/// </summary>
	Achievement()
	{
		_id = string.Empty;
		_completed = false;
		_hidden = false;
		_percentCompleted = 0;
		_achievementDescription = null;
		#pragma warning disable 0612
		_lastReportedDate = DateTime.UtcNow;
		#pragma warning restore
	}

	string _id;
  /// <summary>
  /// The achievement identifier.
  /// </summary>
  public string id {
		get { return _id; }
    // The setter ignores the value and only logs, so id can only come from the "id" key in
    // ConvertFromHashtable.
    set { GLog.PrintNotSupported(); }
  }

	double _percentCompleted;
  /// <summary>
  /// The percentage completion of the achievement
  /// This value is a double instead of float because Android Java SDK expects a double, and float->double conversions
  /// cause rounding errors.
  /// </summary>
  public double percentCompleted  {
    get { return _percentCompleted; }
    // This is the one public setter that changes state; ReportProgress reads the value to choose
    // between unlocking (100 or more) and locking.
    set {
				_percentCompleted = value;
    }
  }

	bool _completed;
  /// <summary>
  /// Is the achievement completed or not?
  /// </summary>
  public bool completed {
    get {
				// Changes only from server JSON or from the success handlers in _Unlock and
				// _Relock, never from percentCompleted directly.
				return _completed;
    }
  }

	bool _hidden;
  /// <summary>
  /// Is the achievement hidden or not?
  /// </summary>
  public bool hidden {
    get {
				return _hidden;
    }
  }

	DateTime _lastReportedDate;
  /// <summary>
  /// The date on which the achievement was last reported.
  /// </summary>
  [Obsolete()]
  public DateTime lastReportedDate {
    get { 
			// Logs that the property is unsupported but still returns the time last stored by the
			// constructor or ReportProgress.
			GLog.PrintNotSupported();
			return _lastReportedDate;
		}
  }

	AchievementDescription _achievementDescription;
  /// <summary>
  /// Description of the achievement
  /// </summary>
  public AchievementDescription achievementDescription {
		get {
			// Null for achievements built outside LoadAchievements' success handler.
			return _achievementDescription;
		}
  }

  /// <summary>
  /// Create an achievement which is queued for sending to the server.
  /// </summary>
  [Obsolete()]
  public static Achievement CreateAchievement() {
    // Always returns null; instances come only from loaded JSON.
    GLog.PrintNotSupported();
    return null;
  }

	/// <summary>
	/// Load all Achievements for local user.
	/// </summary>
	public static void LoadAchievements(Action<UnityEngine.SocialPlatforms.IAchievement[]> onComplete){
		// Starts at index 1 because the overload rejects a startIndex of 0 or below.
		LoadAchievements(1, MaxAchievementCount, onComplete);
	}

	/// <summary>
	/// Load achievements from startIndex to count.
	/// </summary>
	public static void LoadAchievements(int startIndex, int count, Action<UnityEngine.SocialPlatforms.IAchievement[]> onComplete){

		// Invalid arguments are reported at once through onComplete(null), without calling into
		// Java.
		if(startIndex <= 0) {
			GLog.e ("Invalid argument: startIndex must be larger than 0");
			onComplete(null);
			return;
		}
		if(count <= 0) {
			GLog.e ("Invalid argument: count must be larger than 0");
			onComplete(null);
			return;
		}

		GLog.d("Achievement#LoadAchievements");
		if (Application.platform == RuntimePlatform.Android) {
			using (var instance = new AndroidJavaClass("net.jalsato.asdk.unity.AchievementPlugin")) {
				using (var instanceObj = instance.CallStatic<AndroidJavaObject>("getInstance")) {
					JalsatoReceiver receiver = JalsatoReceiver.Receiver;
					// On success the same JSON is decoded twice, once as achievements and once as
					// descriptions, which are paired by position: with three entries,
					// achievements[0..2] get headers[0..2]. The loop runs over the achievement
					// count, so the description list must be at least that long.
					var keyString = receiver.AddCallback(
						(string json)=> {
							GLog.d("json = " + json);
							Achievement[] achievements = DeserializeList(json);
							AchievementDescription[] headers = AchievementDescription.DeserializeList(json);
							for(int i = 0; i < achievements.Length; i++){
								achievements[i]._achievementDescription = headers[i];
							}

							if(onComplete != null){
								onComplete(achievements);
							}
							return;
						},
						(string json)=>{
							if (onComplete != null) {
								onComplete(null);
							}
							return;}, (string json)=>{
							if (onComplete != null) {
								onComplete(null);
							}
							return;}
					);
					// The receiver name and key let the Java side route its answer back to the
					// handlers above; startIndex and count are passed as ints.
					instanceObj.Call("loadAchievements", new object[]{receiver.name, keyString, startIndex, count});
				}
			}
		} else {
			// Off Android, onComplete is never called.
			return;
		}
	}

	/// <summary>
	/// Report this achievement's progress to the server.
	/// Progress can only go forward.
	/// </summary>
	public void ReportProgress(Action<bool> onComplete) {
		// A value of 100 or more unlocks and anything lower locks; for example, 99.5 goes to
		// _Relock, whose success handler sets completed to false. Off Android, only the report
		// date changes.
		GLog.d ("Jalsato.Achievement#ReportProgress");
		if (Application.platform == RuntimePlatform.Android) {
			if(percentCompleted >= 100){
				_Unlock (onComplete);
			}else{
				_Relock (onComplete);
			}
		} 
		#pragma warning disable 0612
		// Stored as soon as the request is sent and on every platform, not when the server
		// confirms.
		_lastReportedDate = DateTime.UtcNow;
		#pragma warning restore
	}

	/// <summary>
	/// Lists id, progress, completed and hidden followed by a blank line; the description is not
	/// included.
	/// </summary>
	public override string ToString ()
	{
		StringBuilder sb = new StringBuilder(256);
		sb.AppendFormat ("id: {0}\n", id);
		sb.AppendFormat ("percentCompleted: {0}\n", percentCompleted);
		sb.AppendFormat ("completed: {0}\n", completed);
		sb.AppendFormat ("hidden: {0}\n", hidden);
		sb.AppendLine ();
		return sb.ToString ();
	}

	/// <summary>
	/// Calls the Java "unlock" method with this id. Success sets completed to true and reports
	/// true, failure reports false, and no cancel handler is registered.
	/// </summary>
	void _Unlock(Action<bool> callback){
		using (var instance = new AndroidJavaClass("net.jalsato.asdk.unity.AchievementPlugin")) {
			using (var instanceObj = instance.CallStatic<AndroidJavaObject>("getInstance")) {
				JalsatoReceiver receiver = JalsatoReceiver.Receiver;
				var keyString = receiver.AddCallback(
					(string data) => { 
						_completed = true;
						if(callback != null){
							callback(true);
						}
						return;
					},
					(string data) => {
						if(callback != null){
							callback(false);
						}
						return;},
					null);
				instanceObj.Call("unlock", new object[]{receiver.name, keyString, id});
			}
		}
		return;
	}

	/// <summary>
	/// Mirrors _Unlock but calls the Java "lock" method, and on success sets completed to false
	/// while still reporting true.
	/// </summary>
	void _Relock(Action<bool> callback){
		using (var instance = new AndroidJavaClass("net.jalsato.asdk.unity.AchievementPlugin")) {
			using (var instanceObj = instance.CallStatic<AndroidJavaObject>("getInstance")) {
				JalsatoReceiver receiver = JalsatoReceiver.Receiver;
				var keyString = receiver.AddCallback(
					(string data) => { 
						_completed = false;
						if(callback != null){
							callback(true);
						}
						return;
					},
					(string data) => {
						if(callback != null){
							callback(false);
						}
						return;},
					null);
				instanceObj.Call("lock", new object[]{receiver.name, keyString, id});
			}
		}
		return;
	}

	/// <summary>
	/// Each key is optional, and a missing key keeps the constructor default. A present value is
	/// cast directly, so a value of another type, such as a percentCompleted that does not decode
	/// to a double, throws InvalidCastException.
	/// </summary>
	static Achievement ConvertFromHashtable(Hashtable table){
		Achievement rst = new Achievement();

		if(table.ContainsKey("hidden")){
			rst._hidden = (bool)table["hidden"]; 
		}
		if(table.ContainsKey("completed")){
			rst._completed = (bool)table["completed"]; 
		}
		if(table.ContainsKey("percentCompleted")){
			rst._percentCompleted = (double)table["percentCompleted"]; 
		}
		if(table.ContainsKey("id")){
			rst._id = (string)table["id"]; 
		}

		return rst;
	}

	static Achievement Deserialize(string json) {
		// Returns null when the JSON does not decode to an object.
		Hashtable dict = MiniJSON.JsonDecode(json) as Hashtable;
		if (dict != null) {
			return ConvertFromHashtable(dict);
		}
		return null;
	}

	static Achievement[] DeserializeList(string json) {
		// Expects a JSON array of objects. If the text does not decode to an ArrayList, list is
		// null and reading Count throws; an element that is not a Hashtable fails the cast.
		ArrayList list = MiniJSON.JsonDecode(json) as ArrayList;
		Achievement[] achievements = new Achievement[list.Count];
		int i = 0;
		foreach (var each in list) {
			var dict = (Hashtable)each; 
			achievements[i] = ConvertFromHashtable(dict);
			i++;
		}
		return achievements;
	}
}




	/// <summary>
	/// Authorization.
	/// </summary>
public class Authorizer {
		/// <summary>
		/// Login to service. Get user info, access token and access secret from service.
		/// </summary>
		/// <param name="onSuccess">On success.</param>
		/// <param name="onFailure">On failure.</param>
		/// Overridden login with no userGradeParamater
  	public static void Login(Action<User> onSuccess, Action<string> onFailure) {
			// The success handler ignores its bool and reads the signed-in user from
			// Platform.GetLocalUser. Cancel is reported through onSuccess(null), so callers tell a
			// cancel apart by the null user.
			GLog.d("Jalsato.Authorizer#Login");

			if(Application.platform == RuntimePlatform.Android) {
				_Authorize(
					(bool success) => {
						User user = Platform.GetLocalUser();  
						if(onSuccess != null){
							onSuccess(user);
						}
						return;},  
					(string error) => {
						if(onFailure != null){
							onFailure(error);
						}
						return;}, 
					(string error) => {
						if(onSuccess != null){
							onSuccess(null);
						}
						return;}
				);
			}
  	}

		public static void DirectLogin(Action<User> onSuccess, Action<string> onFailure, User.UserGrade userGrade) {
			// Same result mapping as Login, but the request goes through the Java "directLogin"
			// method and carries the requested grade.
			GLog.d("Jalsato.Authorizer#DirectLogin");

			if(Application.platform == RuntimePlatform.Android) {
				_DirectLogin(
					(bool success) => {
						User user = Platform.GetLocalUser();  
						if(onSuccess != null){
							onSuccess(user);
						}
						return;
					},
					(string error) => {
						if(onFailure != null){
							onFailure(error);
						}
						return;
					}, 
					(string error) => {
						if(onSuccess != null){
							onSuccess(null);
						}
						return;
					},
					userGrade
				);
			}
		}

		/// <summary>
		/// Logout to service.
		/// </summary>
		/// <param name="onRelogin">On login.</param>
		/// <param name="onFailure">On failure.</param>
  	public static void Logout(Action<User> onRelogin, Action<string> onFailure) {
			// The logout-success handler does nothing; the caller hears back only when the login
			// that follows completes, through onRelogin with the local user. A failure calls
			// onFailure and then onRelogin(null), and a cancel calls onRelogin(null).
			GLog.d("Jalsato.Authorizer#Logout");

			if(Application.platform == RuntimePlatform.Android) {
				_Logout(
					(bool success) => {
						return;
					},  
				 	(bool success) => {
						if(onRelogin != null){
							onRelogin(Platform.GetLocalUser());
						}
						return;
					},
					(string error) => {
						if(onFailure != null){
								onFailure(error);
						}

						if(onRelogin != null){
							onRelogin(null);
						}
						return;},  
					(string result) => {
						if(onRelogin != null){
							onRelogin(null);
						}
						return;}
				);
			}
  	}

		/// <summary>
		/// Logout, with direct callbacks
		/// </summary>
		/// <param name="onLogout"></param>
		/// <param name="onFailure"></param>
		public static void DirectLogout (Action<bool> onLogout, Action<string> onFailure) {
			// Success calls onLogout(true) and cancel calls onLogout(false); failure goes only to
			// onFailure.
			GLog.d("Jalsato.Authorizer#DirectLogout");

			if(Application.platform == RuntimePlatform.Android) {
				_DirectLogout (

					/// success
					(bool success) => {
						if(onLogout != null){
							onLogout(true);
						}
						return;
					},

					/// failure
					(string error) => {
						if(onFailure != null){
							onFailure(error);
						}
						return;
					},

					/// cancel
					(string result) => {
						if(onLogout != null){
							onLogout(false);
						}
						return;
					}
				);
			}

		}

		/// <summary>
		/// Grade upgrade
		/// </summary>
		/// <param name="onSuccess">On success.</param>
		/// <param name="onFailure">On failure.</param>
  	public static void Upgrade(User.UserGrade grade, Action<string> onSuccess, Action<string> onFailure) {
			GLog.d("Jalsato.Auhtorizer#Upgrade");

			if(Application.platform == RuntimePlatform.Android) {
				// onFailure is passed as both the failure and the cancel handler, so a cancel
				// arrives at onFailure with the cancel result string.
				_Upgrade(grade, onSuccess, onFailure, onFailure);
		}
  }

		/// <summary>
		/// Get OAuth access token.
		/// </summary>
		public static string GetOAuthAccessToken() {
			// These getters call Java synchronously and return its value directly; off Android,
			// the token is an empty string.
			GLog.d("Jalsato.Authorizer#GetOAuthAccessToken");

			if(Application.platform == RuntimePlatform.Android) {
				using (var instance = new AndroidJavaClass("net.jalsato.asdk.unity.AuthorizerPlugin")) {
					using (var instanceObj = instance.CallStatic<AndroidJavaObject>("getInstance")) {
						return instanceObj.Call<string>("getOAuthAccessToken");
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Get OAuth access secret.
		/// </summary>
		public static string GetOAuthAccessTokenSecret() {
			GLog.d("Jalsato.Authorizer#GetOAuthAccessTokenSecret");

			if(Application.platform == RuntimePlatform.Android) {
				using (var instance = new AndroidJavaClass("net.jalsato.asdk.unity.AuthorizerPlugin")) {
					using (var instanceObj = instance.CallStatic<AndroidJavaObject>("getInstance")) {
						return instanceObj.Call<string>("getOAuthAccessTokenSecret");
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Determine if it has been signed in or not.
		/// </summary>
		public static bool IsAuthorized() {
			// Off Android, this always reports false.
			GLog.d("Jalsato.Authorizer#IsAuthorized");

			if(Application.platform == RuntimePlatform.Android) {
				using (var instance = new AndroidJavaClass("net.jalsato.asdk.unity.AuthorizerPlugin")) {
					using (var instanceObj = instance.CallStatic<AndroidJavaObject>("getInstance")) {
						return instanceObj.Call<bool>("isAuthorized");
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Determine if it has been use in sandbox environment.
		/// </summary>
		public static bool IsSandbox() {
			GLog.d("Jalsato.Authorizer#IsSandbox");

			if(Application.platform == RuntimePlatform.Android) {
				using (var instance = new AndroidJavaClass("net.jalsato.asdk.unity.AuthorizerPlugin")) {
					using (var instanceObj = instance.CallStatic<AndroidJavaObject>("getInstance")) {
						return instanceObj.Call<bool>("isSandbox");
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Invokes the handlers without null checks, so callers must pass non-null actions, as
		/// Login and DirectLogin do. Failure passes the raw JSON through as the error, and cancel
		/// passes null.
		/// </summary>
		static void _Authorize(Action<bool> onSuccess, Action<string> onFailure, Action<string> onCancel) {
			if(Application.platform == RuntimePlatform.Android) {
			using (var instance = new AndroidJavaClass("net.jalsato.asdk.unity.AuthorizerPlugin")) {
				using (var instanceObj = instance.CallStatic<AndroidJavaObject>("getInstance")) {
						JalsatoReceiver receiver = JalsatoReceiver.Receiver;
						var keyString = receiver.AddCallback(
							(string json)=> {
								onSuccess (true);
							},
							(string json)=>{
								onFailure (json);
							}, (string json)=>{
								onCancel (null);
							}
						);
					instanceObj.Call("login", new object[]{receiver.name, keyString});
					}
				}
			}
		}

		static void _DirectLogin(Action<bool> onSuccess, Action<string> onFailure, Action<string> onCancel, User.UserGrade user_grade) {
			if(Application.platform == RuntimePlatform.Android) {
				using (var instance = new AndroidJavaClass("net.jalsato.asdk.unity.AuthorizerPlugin")) {
					using (var instanceObj = instance.CallStatic<AndroidJavaObject>("getInstance")) {
						JalsatoReceiver receiver = JalsatoReceiver.Receiver;
						var keyString = receiver.AddCallback(
							(string json)=> {
								onSuccess (true);
							},
							(string json)=>{
								onFailure (json);
							}, (string json)=>{
								onCancel (null);
							}
						);
						// The grade enum is sent to Java as its int value.
						instanceObj.Call("directLogin", new object[]{receiver.name, keyString, (int)user_grade});
					}
				}
			}
		}

		/// <summary>
		/// Registers two handler sets with the same shared receiver, one for the logout and one for
		/// the login that follows. The Java call receives, in order, the logout receiver name, the
		/// login receiver name, the logout key and the login key.
		/// </summary>
		static void _Logout(Action<bool> onLogout, Action<bool> onLogin, Action<string> onFailure, Action<string> onCancel) {
			using (var instance = new AndroidJavaClass("net.jalsato.asdk.unity.AuthorizerPlugin")) {
				using (var instanceObj = instance.CallStatic<AndroidJavaObject>("getInstance")) {
					/// for logout
					JalsatoReceiver recLogout = JalsatoReceiver.Receiver;
					var keyStringLogout = recLogout.AddCallback(
						(string result)=> {
							onLogout(true);
						},
						(string result)=> {
							onFailure(result);
						},
						(string result)=> {
							onCancel(result);
					 	}
					);

					/// for login
					JalsatoReceiver recLogin = JalsatoReceiver.Receiver;
					var keyStringLogin = recLogin.AddCallback(
						(string result) => {
							onLogin(true);
						},
						(string result) => {
							onFailure(result);
						},
						(string result) => {
							onCancel(result);
						}
					);

					instanceObj.Call("logout", new object[]{recLogout.name, recLogin.name, keyStringLogout, keyStringLogin});
				}
			}
		}

		/// <summary>
		/// Registers a single handler set and passes one receiver name and key to the Java
		/// "directLogout" method.
		/// </summary>
		static void _DirectLogout(Action<bool> onLogout, Action<string> onFailure, Action<string> onCancel) {
			using (var instance = new AndroidJavaClass("net.jalsato.asdk.unity.AuthorizerPlugin")) {
				using (var instanceObj = instance.CallStatic<AndroidJavaObject>("getInstance")) {
					/// for onLogout action
					JalsatoReceiver recLogout = JalsatoReceiver.Receiver;
					var keyStringLogout = recLogout.AddCallback(
						(string result)=> {
							onLogout(true);
						},
						(string result)=> {
							onFailure(result);
						},
						(string result)=> {
							onCancel(result);
					 	}
					);

					instanceObj.Call("directLogout", new object[]{recLogout.name, keyStringLogout});
				}
			}
		}

		/// <summary>
		/// Unlike the other private helpers, it checks each handler for null, because Upgrade may
		/// pass null actions from its caller.
		/// </summary>
		static void _Upgrade(User.UserGrade grade, Action<string> onSuccess, Action<string> onFailure, Action<string> onCancel) {
			using (var instance = new AndroidJavaClass("net.jalsato.asdk.unity.AuthorizerPlugin")) {
				using (var instanceObj = instance.CallStatic<AndroidJavaObject>("getInstance")) {
					JalsatoReceiver receiver = JalsatoReceiver.Receiver;
					var keyString = receiver.AddCallback(
						(string result)=> {
							if(onSuccess != null){
								onSuccess (result);
							}
						},
						(string result)=> {
							if(onFailure != null){
								onFailure (result);
							}
						}, 
						(string result)=> {
							if(onCancel != null){
								onCancel (result);
							}
						}
					);
					instanceObj.Call("upgrade", new object[]{receiver.name, keyString, (int)grade});
				}
			}
		}

	}

	/// <summary>
	/// Reads badge counts from the Java badge plugin, either on demand or through an update
	/// callback.
	/// </summary>
	public class BadgeValue{
		/// <summary>
		/// The int values are what is sent to Java, so the numbers 1 and 2 must stay stable.
		/// </summary>
		public enum BadgeType:int{
			SNSBadge = 1,
			AppBadge = 2
		}

		[Obsolete("Use New Version with BadgeType param")]
		public static int GetBadgeValues(){
			// Keeps the old call shape by asking for the AppBadge count.
			return GetBadgeValues (BadgeType.AppBadge);
		}

		/// <summary>
		/// This method may have crossplatform issue, because the difference of supporting badge notification between iOS and Android
		/// </summary>
		/// <returns>The badge values.</returns>
		public static int GetBadgeValues(BadgeType type){
			GLog.d("Jalsato.BadgeValue#GetBadgeValues");
			
			if(Application.platform == RuntimePlatform.Android) {
				using (var instance = new AndroidJavaClass("net.jalsato.asdk.unity.JalsatoBadgeValuePlugin")) {
					using (var instanceObj = instance.CallStatic<AndroidJavaObject>("getInstance")) {
						// The type is passed as its int value; off Android, the method returns 0.
						return instanceObj.Call<int>("getBadgeValue" , (int)type);
					}
				}
			}
			return 0;
		}


		public static void UpdateBadgeValues(Action<int> onUpdated){
			GLog.d("Jalsato.BadgeValue#UpdateBadgeValues");
			if(Application.platform == RuntimePlatform.Android) {
				using (var instance = new AndroidJavaClass("net.jalsato.asdk.unity.JalsatoBadgeValuePlugin")) {
					using (var instanceObj = instance.CallStatic<AndroidJavaObject>("getInstance")) {
						var receiver = JalsatoReceiver.Receiver;
						// The badge-count callback is set on the receiver before the Java update
						// is requested, and no key is used for it.
						receiver.SetBadgeCountCallback(onUpdated);
						instanceObj.Call("updateBadgeValue");
					}
				}
			}
		}
	}

}

// The game's part: calls the SDK as a game's scripts do, on the stand-ins in stubs/ and their data file.
using System;
using Jalsato;
using UnityEngine.SocialPlatforms;

class Program {
	static void Main() {
		Authorizer.Login(
			(User user) => {
				Console.WriteLine(user == null ? "sign-in cancelled" : "signed in: " + user.id + ", grade " + user.grade);
			},
			(string error) => {
				Console.WriteLine("sign-in failed: " + error);
			});
		Console.WriteLine("authorized: " + Authorizer.IsAuthorized());
		Console.WriteLine("sandbox: " + Authorizer.IsSandbox());

		Achievement.LoadAchievements((IAchievement[] achievements) => {
			// Each element is cast to Achievement by the foreach, so only the SDK's own
			// Achievement objects are expected in the array.
			foreach (Achievement each in achievements) {
				Console.Write(each + "title: " + each.achievementDescription.title + "\n\n");
			}
			if (achievements.Length > 0) {
				var first = (Achievement)achievements[0];
				// With percentCompleted at 100, ReportProgress reports the achievement as
				// completed; the reporting test checks that completed is then true.
				first.percentCompleted = 100;
				first.ReportProgress((bool reported) => {
					Console.WriteLine("reported " + first.id + ": " + reported + ", completed: " + first.completed);
				});
			}
		});

		BadgeValue.UpdateBadgeValues((int count) => {
			Console.WriteLine("badge count: " + count);
		});
		// GetBadgeValues returns counts as the last UpdateBadgeValues fetched them, so the update
		// must come first; before any fetch the plugin gives 0.
		Console.WriteLine("SNS badges: " + BadgeValue.GetBadgeValues(BadgeValue.BadgeType.SNSBadge));
		Console.WriteLine("app badges: " + BadgeValue.GetBadgeValues(BadgeValue.BadgeType.AppBadge));

		Authorizer.DirectLogout(
			(bool signedOut) => {
				Console.WriteLine("signed out: " + signedOut);
			},
			(string error) => {
				Console.WriteLine("sign-out failed: " + error);
			});
	}
}

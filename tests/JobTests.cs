using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalsato;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

/// <summary>
/// The SDK's jobs on the plugin stand-in, whose state comes from stubs/jalsato-data.json and is shared:
/// each test first sets the state it needs.
/// </summary>
public class JobTests {
	static User SignIn() {
		User signedIn = null;
		// The answer arrives before Login returns, so signedIn is already set, and an error fails
		// the test.
		Authorizer.Login((User user) => signedIn = user, (string error) => Assert.Fail(error));
		return signedIn;
	}

	static void SignOut() {
		// Errors are ignored, since signing out when already signed out fails and this is only a
		// reset.
		Authorizer.DirectLogout((bool signedOut) => { }, (string error) => { });
	}

	static IAchievement[] Load(int startIndex, int count) {
		// An empty array is returned if the callback never runs, so a null result can only have
		// come from the callback.
		IAchievement[] loaded = new IAchievement[0];
		Achievement.LoadAchievements(startIndex, count, (IAchievement[] achievements) => loaded = achievements);
		return loaded;
	}

	[Fact]
	public void LoginGivesSignedInUser() {
		// Signing out first makes the test independent of the sign-in state left by other tests.
		SignOut();
		Assert.Equal("1001", SignIn().id);
	}

	[Fact]
	public void DirectLoginSignsInWithGrade_UnknownGradeFails() {
		User signedIn = null;
		Authorizer.DirectLogin((User user) => signedIn = user, (string error) => Assert.Fail(error), User.UserGrade.Standard);
		Assert.Equal(User.UserGrade.Standard, signedIn.grade);

		string failure = null;
		// Grade 9 is above the plugin's highest grade of 3, so sign-in fails with an error.
		Authorizer.DirectLogin((User user) => Assert.Fail("signed in"), (string error) => failure = error, (User.UserGrade)9);
		Assert.NotNull(failure);
	}

	[Fact]
	public void LogoutSignsInAgain_SignedOutGivesFailureThenNull() {
		SignIn();
		string token = Authorizer.GetOAuthAccessToken();
		User again = null;
		Authorizer.Logout((User user) => again = user, (string error) => Assert.Fail(error));
		Assert.Equal("1001", again.id);
		// Each sign-in issues a new GUID token, so signing in again changes it.
		Assert.NotEqual(token, Authorizer.GetOAuthAccessToken());

		SignOut();
		var calls = new List<string>();
		// When signed out, the sign-out fails and the plugin skips the re-login, yet the success
		// callback still runs afterwards with a null user, which prints as "relogin ".
		Authorizer.Logout((User user) => calls.Add("relogin " + user), (string error) => calls.Add("failure"));
		Assert.Equal(new[] { "failure", "relogin " }, calls);
	}

	[Fact]
	public void DirectLogoutSignsOut() {
		SignIn();
		bool? result = null;
		Authorizer.DirectLogout((bool signedOut) => result = signedOut, (string error) => Assert.Fail(error));
		Assert.True(result);
		Assert.Null(Platform.GetLocalUser());
	}

	[Fact]
	public void UpgradeRaisesGrade_NotAboveFails() {
		Authorizer.DirectLogin((User user) => { }, (string error) => Assert.Fail(error), User.UserGrade.Lite);
		string success = null, failure = null;
		Authorizer.Upgrade(User.UserGrade.Limited, (string result) => success = result, (string error) => Assert.Fail(error));
		Assert.NotNull(success);
		Assert.Equal(User.UserGrade.Limited, Platform.GetLocalUser().grade);

		// Lite is not above the current grade of Limited, so the upgrade fails.
		Authorizer.Upgrade(User.UserGrade.Lite, (string result) => Assert.Fail(result), (string error) => failure = error);
		Assert.NotNull(failure);
	}

	[Fact]
	public void OAuthCredentialsIssuedAtSignIn_EmptyWhenSignedOut() {
		SignIn();
		Assert.NotEmpty(Authorizer.GetOAuthAccessToken());
		Assert.NotEqual(Authorizer.GetOAuthAccessToken(), Authorizer.GetOAuthAccessTokenSecret());
		SignOut();
		Assert.Empty(Authorizer.GetOAuthAccessToken());
		Assert.Empty(Authorizer.GetOAuthAccessTokenSecret());
	}

	[Fact]
	public void IsAuthorized() {
		SignIn();
		Assert.True(Authorizer.IsAuthorized());
		SignOut();
		Assert.False(Authorizer.IsAuthorized());
	}

	[Fact]
	public void IsSandbox() {
		Assert.True(Authorizer.IsSandbox());
	}

	[Fact]
	public void LoadAchievementsWithDescriptions_InvalidRangeGivesNull() {
		SignIn();
		IAchievement[] all = null;
		Achievement.LoadAchievements((IAchievement[] achievements) => all = achievements);
		// The ids come back in the order of the data file.
		Assert.Equal(new[] { "first-login", "ten-wins", "secret-room" }, all.Select(each => each.id));
		Assert.Equal("Explorer", ((Achievement)all[2]).achievementDescription.title);
		Assert.True(all[2].hidden);

		var second = (Achievement)Assert.Single(Load(2, 1));
		Assert.Equal(40, second.percentCompleted);
		Assert.Equal("Win ten games", second.achievementDescription.description);

		// A start position below 1 or a count of 0 makes the callback receive null.
		Assert.Null(Load(0, 1));
		Assert.Null(Load(1, 0));
	}

	[Fact]
	public void ReportProgressUnlocksAndRelocks_SignedOutGivesFalse() {
		SignIn();
		IAchievement first = Load(1, 1)[0];
		var results = new List<bool>();
		first.percentCompleted = 100;
		// At 100, the report unlocks the achievement, and the stored entry shows it completed when
		// loaded again.
		first.ReportProgress(results.Add);
		Assert.True(first.completed);
		Assert.True(((Achievement)Load(1, 1)[0]).completed);

		// Below 100, the report relocks the achievement and clears completed, and it still reports
		// true.
		first.percentCompleted = 50;
		first.ReportProgress(results.Add);
		Assert.False(first.completed);

		SignOut();
		// When signed out, the report fails, so the results read true, true, false.
		first.ReportProgress(results.Add);
		Assert.Equal(new[] { true, true, false }, results);
	}

	[Fact]
	public void UpdateAndReadBadgeCounts() {
		// The -1 starting value tells a callback that never ran apart from a real count of 0.
		int updated = -1;
		BadgeValue.UpdateBadgeValues((int count) => updated = count);
		Assert.Equal(5, updated);
		Assert.Equal(3, BadgeValue.GetBadgeValues(BadgeValue.BadgeType.SNSBadge));
		Assert.Equal(5, BadgeValue.GetBadgeValues(BadgeValue.BadgeType.AppBadge));
#pragma warning disable 0618
		Assert.Equal(5, BadgeValue.GetBadgeValues());
#pragma warning restore
	}

	[Fact]
	public void UnsupportedMembersLogSo() {
		SignIn();
		IAchievement first = Load(1, 1)[0];
		var log = new StringWriter();
		TextWriter stderr = Console.Error;
		// GLog.e writes through Debug.LogError to Console.Error, so stderr is captured here and
		// restored in finally.
		Console.SetError(log);
		try {
#pragma warning disable 0612
			Assert.Null(Achievement.CreateAchievement());
			first.id = "other";
			DateTime unused = ((Achievement)first).lastReportedDate;
#pragma warning restore
		} finally {
			Console.SetError(stderr);
		}
		// The id setter only logs that it is unsupported, so the id is unchanged.
		Assert.Equal("first-login", first.id);
		Assert.Contains("CreateAchievement is not supported", log.ToString());
		Assert.Contains("id is not supported", log.ToString());
		Assert.Contains("lastReportedDate is not supported", log.ToString());
	}

	[Fact]
	public void NotAndroidDoesNothingAndGivesEmptyValues() {
		SignIn();
		// The platform is static state, so finally restores Android for the other tests.
		Application.platform = RuntimePlatform.IPhonePlayer;
		try {
			Authorizer.Login((User user) => Assert.Fail("called"), (string error) => Assert.Fail(error));
			BadgeValue.UpdateBadgeValues((int count) => Assert.Fail("called"));
			Assert.Empty(Authorizer.GetOAuthAccessToken());
			Assert.False(Authorizer.IsAuthorized());
			Assert.Equal(0, BadgeValue.GetBadgeValues(BadgeValue.BadgeType.AppBadge));
		} finally {
			Application.platform = RuntimePlatform.Android;
		}
	}
}

using System.Collections.Generic;
using com.unity3d.player;
using Jalsato;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ReceiverTests {
	readonly List<string> calls = new List<string>();

	string Add(string name) {
		return JalsatoReceiver.Receiver.AddCallback(
			(string data) => calls.Add(name + " success " + data),
			(string data) => calls.Add(name + " failure " + data),
			null);
	}

	[Fact]
	public void AnswerReachesOnlyItsKeysCallbackOfItsKindOnce() {
		string first = Add("first");
		string second = Add("second");
		Assert.NotEqual(first, second);

		// The failure uses up the second key, so the success after it is dropped, and the payload
		// keeps its later colons.
		UnitySendMessage("OnFailure", second + ":error: a:b");
		UnitySendMessage("OnSuccess", second + ":again");
		UnitySendMessage("OnSuccess", first + ":{}");
		Assert.Equal(new[] { "second failure error: a:b", "first success {}" }, calls);
	}

	[Fact]
	public void NullCallbackIsSkippedAndItsKeyForgotten() {
		string key = Add("only");
		// The cancel slot is null, so nothing runs, but the key is still removed and the late
		// success finds no callback.
		UnitySendMessage("OnCancel", key + ":cancelled");
		UnitySendMessage("OnSuccess", key + ":late");
		Assert.Empty(calls);
	}

	[Fact]
	public void BadgeCountReachesBadgeCallbackAsInt() {
		int count = -1;
		JalsatoReceiver.Receiver.SetBadgeCountCallback((int value) => count = value);
		UnitySendMessage("OnBadgeCount", "12");
		Assert.Equal(12, count);
	}

	static void UnitySendMessage(string method, string message) {
		UnityPlayer.UnitySendMessage(JalsatoReceiver.GameObjectName, method, message);
	}
}

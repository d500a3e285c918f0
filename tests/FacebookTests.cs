using System.Linq;
using Facebook.Unity;
using Host;
using UnityEngine;
using Xunit;
using static GameTestHost;

/// <summary>
/// Facebook and friends on the map: the connect button and the login chain through the server
/// stand-in (access, selectUserDataForMobile, selectFriends) up to the friends' markers, the
/// invite popup, the stage ranking with its send-heart rows, and the mailbox. The Facebook
/// stand-in signs in as one local user with three playing friends (Anna, Ben, Cara: stages 2,
/// 4, 6 cleared, stage 1-1 scores 1000, 2000, 3000) and two invitable ones.
/// </summary>
[Collection("game")]
public class FacebookTests
{
	const string Anna = "100000000000011";
	const string Ben = "100000000000012";
	const string Cara = "100000000000013";

	static GameHost OpenMapSignedIn(string test)
	{
		GameHost host = OpenMap(test);
		Assert.True(host.Click("FacebookButton"));
		host.Wait(3);
		Assert.True(FBManager.sharedManager.IsLogin());
		return host;
	}

	[Fact]
	public void FacebookButtonSignsInThroughTheServerAndShowsFriendsOnTheMapThenSignsOut()
	{
		GameHost host = OpenMap("fb-connect");
		FacebookButton button = One<FacebookButton>();
		Assert.Equal("facebook_connect", button.labelButton.text);
		Assert.Empty(Object.FindObjectsOfType<FriendPosObject>());

		Assert.True(host.Click("FacebookButton"));
		host.Wait(3);

		Assert.True(FBManager.sharedManager.IsLogin());
		Assert.Equal("facebook_disconnect", button.labelButton.text);
		// the server's friend rows (stage, stars) reached the buddies; each friend stands beside
		// the stage after the furthest one cleared
		Assert.Equal(4, BuddyManager.Instance.buddyCount);
		Assert.Equal(FB.Me.Id, BuddyManager.Instance.Me().id);
		Assert.Equal(4, BuddyManager.Instance.findBuddy(Ben).stage);
		FriendPosObject[] friends = Object.FindObjectsOfType<FriendPosObject>();
		Assert.Equal(new[] { "Anna Friend", "Ben Friend", "Cara Friend" }, friends.Select(f => f.labelName.text).OrderBy(n => n).ToArray());
		Assert.Contains("Ben Friend", host.Dump("MapPlate"));

		Assert.True(host.Click("FacebookButton"));
		host.Wait(1);
		Assert.False(FB.IsLoggedIn);
		Assert.Equal("facebook_connect", button.labelButton.text);
		Assert.Empty(Object.FindObjectsOfType<FriendPosObject>());
		Assert.Null(BuddyManager.Instance.findBuddy(Ben));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>The mistake the button checks for: no network opens the notice and signs nobody in.</summary>
	[Fact]
	public void FacebookButtonWithoutNetworkShowsTheNoticeInstead()
	{
		GameHost host = OpenMap("fb-offline");
		try
		{
			Application.internetReachability = NetworkReachability.NotReachable;
			Assert.True(host.Click("FacebookButton"));
			host.Wait(2);
		}
		finally
		{
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
		Assert.NotNull(One<ReachabilityPopup>());
		Assert.False(FB.IsLoggedIn);
		Assert.False(FBManager.sharedManager.IsLogin());
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>Signed in, the next map visit opens the invite popup; a friend unticked is left out of the invite.</summary>
	[Fact]
	public void InviteFriendsPopupSendsTheInviteToTheTickedFriends()
	{
		GameHost host = OpenMapSignedIn("fb-invite");
		// chapter 1 has no chapter before it: the back button reloads the map
		Assert.True(host.Click("BackChapterButton"));
		host.Wait(4);

		InviteFriendsPopup popup = One<InviteFriendsPopup>();
		Assert.NotNull(popup);
		Assert.Equal("invite", popup.labelButton.text);
		InviteFriendItem[] items = popup.grid.GetComponentsInChildren<InviteFriendItem>();
		Assert.Equal(new[] { "Dana Invitable", "Eli Invitable" }, items.Select(i => i.labelName.text).ToArray());
		Assert.False(UserDataManager.Instance.canShowInviteFriendsPopup);

		// untick Eli
		Assert.True(UICamera.Click(items[1].gameObject));
		host.Step();
		Assert.Equal("popup_item_cover", items[1].spriteSelectFrame.spriteName);
		int sent = FB.SentRequests.Count;
		Assert.True(host.Click("SendButton"));
		host.Wait(2);

		Assert.Equal(sent + 1, FB.SentRequests.Count);
		Assert.Equal(new[] { "invite-token-21" }, FB.SentRequests.Last());
		Assert.Null(One<InviteFriendsPopup>());
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>An invite slot of the wicked stage's start popup sends a request; the friends it went to fill the slots.</summary>
	[Fact]
	public void WickedStageInviteSlotSendsARequestThatFillsTheSlots()
	{
		GameHost host = OpenMapSignedIn("fb-wicked");
		Assert.True(host.Click("WICKED STAGE INDEX:0/1-1"));
		host.Wait(1);
		int sent = FB.SentRequests.Count;
		Assert.True(host.Click("InviteButton0"));
		Assert.Equal(sent + 1, FB.SentRequests.Count);
		Assert.All(One<WickedStageGameStartPopup>().inviteButtons, slot => Assert.True(slot.IsSendInvitation()));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>A stage's ranking lists the friends' scores from the server, best first; a heart goes to one of them.</summary>
	[Fact]
	public void StageRankPopupListsFriendsScoresAndSendsAHeart()
	{
		GameHost host = OpenMapSignedIn("fb-rank");
		Assert.True(host.Click("INDEX:0/1-1"));
		host.Wait(2);

		StageRankPopup popup = One<StageRankPopup>();
		Assert.False(popup.objectFacebook.activeSelf);
		StageRankItemCell[] rows = popup.grid.GetComponentsInChildren<StageRankItemCell>();
		Assert.Equal(new[] { "Cara Friend", "Ben Friend", "Anna Friend", "Local Player" }, rows.Select(r => r.labelName.text).ToArray());
		Assert.Equal(new[] { "3000", "2000", "1000", "0" }, rows.Select(r => r.labelScore.text).ToArray());
		// no heart to oneself
		Assert.False(rows[3].objectSendButton.activeSelf);
		Assert.True(rows[1].objectSendButton.activeSelf);

		int sent = FB.SentRequests.Count;
		Assert.True(UICamera.Click(rows[1].objectSendButton));
		host.Wait(1);

		Assert.Equal(new[] { Ben }, FB.SentRequests.Last());
		Assert.Equal(sent + 1, FB.SentRequests.Count);
		// the server's send time came back: the row waits half an hour before the next heart
		Assert.True(BuddyManager.Instance.findBuddy(Ben).last_send_dt > 0);
		Assert.False(rows[1].objectSendButton.activeSelf);
		Assert.True(rows[1].objectSendButtonOff.activeSelf);
		Assert.EndsWith(" min", rows[1].labelRemainTime.text);
		Assert.True(rows[0].objectSendButton.activeSelf);
		// a touch on the waiting row, over the map's FacebookButton, stays on the popup: still signed in
		Vector2 at = UICamera.WorldToScreen(rows[1].transform.position);
		host.Press(at.x, at.y);
		host.Release(at.x, at.y);
		Assert.True(FB.IsLoggedIn);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>The mailbox lists the mail on the server: a heart is taken (and one sent back), a request answered.</summary>
	[Fact]
	public void MessageBoxListsMailTakesAHeartAndAnswersARequest()
	{
		GameHost host = OpenMapSignedIn("fb-mail");
		GameServer.AddMail(Anna, FB.Me.Id, (int)MessageItem.MessageType.MT_RECV_HEART, -1);
		GameServer.AddMail(Ben, FB.Me.Id, (int)MessageItem.MessageType.MT_REQ_HEART, -1);
		UserDataManager.Instance.currentHeart = 3;

		Assert.True(host.Click("MessageBoxButton"));
		host.Wait(2);
		MessageBoxPopup popup = One<MessageBoxPopup>();
		MessageBoxItemCell[] rows = popup.grid.GetComponentsInChildren<MessageBoxItemCell>();
		Assert.True(rows.Length >= 2);
		Assert.Equal(rows.Length.ToString(), popup.labelMessageCount.text);
		MessageBoxItemCell heart = rows.Last(r => r.labelName.text == "Anna Friend" && r.objGetButton.activeSelf);
		MessageBoxItemCell request = rows.Last(r => r.labelName.text == "Ben Friend" && r.objSendButton.activeSelf);
		Assert.Equal("message_recv_life", heart.labelDesc.text);
		Assert.Equal("message_ask_life", request.labelDesc.text);

		Assert.True(UICamera.Click(heart.objGetButton));
		host.Wait(1);
		Assert.Equal(4, UserDataManager.Instance.currentHeart);
		Assert.Equal(new[] { Anna }, FB.SentRequests.Last());
		Assert.True(heart == null);

		Assert.True(UICamera.Click(request.objSendButton));
		host.Wait(1);
		Assert.Equal(new[] { Ben }, FB.SentRequests.Last());
		Assert.True(request == null);
		Assert.Equal(rows.Length - 2, MessageBoxManager.Instance.messageCount);
		Assert.Equal(4, UserDataManager.Instance.currentHeart);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// A clear of stage 1-1 (its first match wins) with the share box ticked, as it starts: next
	/// asks for the publish permission and posts the clear as a story.
	/// </summary>
	[Fact]
	public void ResultPopupNextSharesTheClear()
	{
		GameHost host = OpenMapSignedIn("fb-share");
		Assert.True(host.Click("INDEX:0/1-1"));
		host.Wait(1);
		Assert.True(host.Click("GameStartPopup(Clone)/PopupObject/StartButton"));
		// the board appears, then waits for the first touch
		host.Wait(6);
		Assert.Equal("game", Engine.LoadedScene);
		Assert.Equal(EGameStatus.Stopped, GameManager.Instance.gameStatus);

		// swap (2,0) with (2,1): three in a row on the bottom line
		BoardTestKit.Slide(host, BoardTestKit.Screen(2, 0), BoardTestKit.Screen(2, 1));
		for (int i = 0; i < 1800 && One<ResultPopup>() == null; i++)
			host.Step();
		host.Wait(2);
		Assert.True(UserDataManager.Instance.shareStageClearResult);
		Assert.True(One<ResultPopup>().spriteShareCheck.gameObject.activeSelf);

		int posted = FB.PostedStories.Count;
		Assert.True(host.Click("CollectButton"));
		host.Wait(2);
		Assert.True(host.Click("NextButton"));
		host.Wait(3);

		Assert.Equal(posted + 1, FB.PostedStories.Count);
		Assert.Equal("me/wickedsw:completed", FB.PostedStories.Last());
		Assert.Contains("publish_actions", AccessToken.CurrentAccessToken.Permissions);
		Assert.Equal("map new", Engine.LoadedScene);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>Without Facebook the mailbox shows the connect notice and asks the server nothing.</summary>
	[Fact]
	public void MessageBoxWithoutFacebookShowsTheConnectNotice()
	{
		GameHost host = OpenMap("fb-mail-signed-out");
		Assert.True(host.Click("MessageBoxButton"));
		host.Wait(2);
		MessageBoxPopup popup = One<MessageBoxPopup>();
		Assert.True(popup.objectFacebook.activeSelf);
		Assert.Empty(popup.grid.GetComponentsInChildren<MessageBoxItemCell>());
		Assert.Empty(Engine.Exceptions);
	}
}

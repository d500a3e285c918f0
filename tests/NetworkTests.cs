using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using UnityEngine;
using Xunit;

[Collection("game")]
public class NetworkTests
{
	static readonly string saves = Path.Combine(Path.GetTempPath(), "game-tests-network-" + Guid.NewGuid().ToString("N"));

	public NetworkTests()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", saves);
		Engine.Reset();
		NetworkHandlerEx.SERVER_IP = GameServer.Start();
	}

	// Steps frames until the reply has come back (WWW completes in the background).
	static NetworkResult Await(Action<OnNetworkResult> send)
	{
		NetworkResult reply = null;
		send(r => reply = r);
		for (int i = 0; reply == null && i < 500; i++)
		{
			Engine.Step(1f / 30f);
			System.Threading.Thread.Sleep(5);
		}
		Assert.NotNull(reply);
		return reply;
	}

	[Fact]
	public void UploadedScoreIsReadBackAsTheStageRanking()
	{
		FB.LogOut();	// signed out whatever ran before, so Login signs in and loads the profile
		FBManager fb = FBManager.sharedManager;
		fb.Init();
		fb.Login();
		Assert.Equal(FB.Me.Id, fb.fb_id);
		NetworkHandlerEx net = SceneSingleton<NetworkHandlerEx>.Instance;

		Assert.True(NetworkHandlerCallback.onAccess(Await(cb => net.access(fb.fb_accessToken, fb.fb_id, fb.fb_name, fb.fb_photo_url, cb))));
		Assert.False(string.IsNullOrEmpty(UserDataManager.Instance.sessionToken));

		NetworkResult uploaded = Await(cb => net.updateStageScoreForMobile(fb.fb_id, new List<Score> { new Score(7, 2, 4321) }, cb));
		Assert.True(NetworkHandlerCallback.onUpdateStageScoreForMobile(uploaded));

		List<Buddy> ranking = NetworkHandlerCallback.onSelectStageScores(Await(cb => net.selectStageScores(7, cb)));
		Buddy me = Assert.Single(ranking);
		Assert.Equal(fb.fb_id, me.id);
		Assert.Equal(4321, me.total_star_count);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void NoReplyIsReportedAsCode500()
	{
		// A port nobody listens on.
		var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		probe.Start();
		NetworkHandlerEx.SERVER_IP = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		NetworkResult reply = Await(cb => SceneSingleton<NetworkHandlerEx>.Instance.selectStageScores(7, cb));
		Assert.Equal("500", reply.code);
		Assert.False(reply.success);
		Assert.Empty(NetworkHandlerCallback.onSelectStageScores(reply));
	}
}

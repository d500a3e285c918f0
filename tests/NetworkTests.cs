/*
 * Checks that a stage-scores request to a port with no listener comes back as a failed reply with
 * code "500" and an empty score list. The constructor sets the save path, resets the engine and
 * points requests at the test server; Await then steps frames until the callback delivers a reply.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("game")]
public class NetworkTests
{
	/// <summary>
	/// Static, so every test in one run shares this folder; the Guid keeps separate runs apart.
	/// </summary>
	static readonly string saves = Path.Combine(Path.GetTempPath(), "game-tests-network-" + Guid.NewGuid().ToString("N"));

	public NetworkTests()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", saves);
		Engine.Reset();
		// xUnit builds a new instance per test, so this restores the server address that the test
		// below overwrites.
		NetworkHandlerEx.SERVER_IP = GameServer.Start();
	}

	// Steps frames until the reply has come back (WWW completes in the background).
	static NetworkResult Await(Action<OnNetworkResult> send)
	{
		NetworkResult reply = null;
		send(r => reply = r);
		// At most 500 frames with a 5 ms sleep each, roughly 2.5 seconds plus frame time, before
		// the assert fails.
		for (int i = 0; reply == null && i < 500; i++)
		{
			Engine.Step(Host.GameHost.FrameTime);
			System.Threading.Thread.Sleep(5);
		}
		Assert.NotNull(reply);
		return reply;
	}

	[Fact]
	public void NoReplyIsReportedAsCode500()
	{
		// A port nobody listens on.
		var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		// Port 0 lets the OS pick a free port; stopping the listener leaves it unbound, so the
		// connection is refused.
		probe.Start();
		NetworkHandlerEx.SERVER_IP = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		NetworkResult reply = Await(cb => SceneSingleton<NetworkHandlerEx>.Instance.selectStageScores(7, cb));
		Assert.Equal("500", reply.code);
		Assert.False(reply.success);
		Assert.Empty(NetworkHandlerCallback.onSelectStageScores(reply));
	}
}

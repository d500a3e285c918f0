/*
 * Starts a fresh game, goes through the intro to the map and checks that the plate holds stages
 * 1-1 and 1-14.
 */
using Host;
using UnityEngine;
using Xunit;

[Collection("game")]
public class StartTests
{
	[Fact]
	public void IntroStartButtonOpensChapterOneMap()
	{
		GameHost host = GameTestHost.Start("start");
		host.Wait(3);
		GameTestHost.IntroToMap(host);
		string dump = host.Dump("MapPlate");
		Assert.Contains("INDEX:0/1-1", dump);
		Assert.Contains("INDEX:13/1-14", dump);
		Assert.Empty(Engine.Exceptions);
	}
}

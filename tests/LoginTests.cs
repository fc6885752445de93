using System.IO;
using UnityEngine;
using Xunit;

public class LoginTests
{
    [Fact]
    public void startCopiesTheDatabasesReadsTheDomainsPlaysHallMusicAndReadiesTheSdk()
    {
        Scene.start();
        Assert.True(File.Exists(Path.Combine(Scene.strRunPath, "assets/system.db")));
        Assert.True(File.Exists(Path.Combine(Scene.strRunPath, "assets/user.db")));
        LoginScene scene = Scene.builder.goLoginScene.GetComponent<LoginScene>();
        Assert.Contains("game-server.example", (System.Collections.Generic.List<string>)Scene.field(scene, "domainList"));
        AudioSource audio = GameObject.Find("_Global").GetComponent<AudioSource>();
        Assert.True(audio.isPlaying);
        Assert.Equal("hall", audio.clip.name);
        // The SDK's answer to the ready message started the domain check, which found the server.
        Assert.Equal("127.0.0.1", Constant.SERVER_IP);
    }
}

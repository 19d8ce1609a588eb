/*
 * Saves the menu's name and server-address inputs to disk and loads them back, and checks
 * JsonDataService on its own. Each test gets its own random temporary folder as XDG_DATA_HOME. On
 * Unix, .NET resolves LocalApplicationData under that folder, so persistentDataPath and every file
 * written there stay inside it and are deleted in Dispose.
 */
using System;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
    private readonly string dataHome = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public MenuTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);

    public override void Dispose()
    {
        // Base cleanup runs first; then the variable is cleared and the whole temporary folder is
        // deleted recursively.
        base.Dispose();
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        Directory.Delete(dataHome, true);
    }

    /// <summary>
    /// The inputs are private fields of Menu, so they are read by field name through reflection.
    /// </summary>
    private static TMP_InputField Input(Menu menu, string name) =>
        (TMP_InputField)typeof(Menu).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);

    [Fact]
    public void EveryGameStartedFromTheMenuSavesTheInputsAndPassesTheName()
    {
        // Each start method is invoked by name. Each must store the name in PlayerPrefs and save
        // both inputs, so that a freshly loaded menu shows them again.
        foreach (string play in new[] { "PlayLocal", "PlayPublic", "PlayPrivateHost", "PlayPrivateJoin" })
        {
            var menu = (Menu)Player.LoadScene("Menu");
            Input(menu, "PlayerName").text = "Ann " + play;
            Input(menu, "ServerIPJoin").text = "::1";
            typeof(Menu).GetMethod(play).Invoke(menu, null);
            Assert.Equal("Ann " + play, PlayerPrefs.GetString("PlayerName"));

            menu = (Menu)Player.LoadScene("Menu");
            Assert.Equal(("Ann " + play, "::1"), (Input(menu, "PlayerName").text, Input(menu, "ServerIPJoin").text));
        }
    }

    [Fact]
    public void AMissingOrUnreadableFileLeavesTheInputsAsTheyAre()
    {
        var menu = (Menu)Player.LoadScene("Menu");
        Assert.Equal(("", ""), (Input(menu, "PlayerName").text, Input(menu, "ServerIPJoin").text));
        // Malformed JSON in the saved file must be ignored when the menu loads, leaving both
        // inputs empty, just as when the file is missing.
        File.WriteAllText(Application.persistentDataPath + "/PlayerData.json", "{ not json");
        menu = (Menu)Player.LoadScene("Menu");
        Assert.Equal(("", ""), (Input(menu, "PlayerName").text, Input(menu, "ServerIPJoin").text));
    }

    [Fact]
    public void JsonDataServiceRoundTripsPlayerDataAndThrowsForAMissingFile()
    {
        IDataService service = new JsonDataService();
        Assert.True(service.SaveData("/Saved.json", new PlayerData { playerName = "Ann", IPAddress = "::1" }, false));
        PlayerData back = service.LoadData<PlayerData>("/Saved.json", false);
        Assert.Equal(("Ann", "::1"), (back.playerName, back.IPAddress));
        Assert.StartsWith(dataHome, Application.persistentDataPath);
        // A missing file throws FileNotFoundException rather than returning an empty PlayerData.
        Assert.Throws<FileNotFoundException>(() => service.LoadData<PlayerData>("/Missing.json", false));
    }
}

/*
 * Main menu. On Awake it restores the saved player name and server address into the input fields.
 * Each Play button stores a GameType in PlayerPrefs (0 local, 1 public, 2 private host, 3 private
 * join), saves both inputs to JSON, and loads the WarBoard scene.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField PlayerName;

    [SerializeField]
    private TMP_InputField ServerIPJoin;

    private PlayerData playerData = new PlayerData();
    private IDataService dataService = new JsonDataService();
    /// <summary>
    /// Load duration in ticks of 100 ns.
    /// </summary>
    private long loadTime;


    private void Awake()
    {
        long start = System.DateTime.Now.Ticks;
        try
        {
            // On first run there is no file, so the exception is logged and playerData keeps its
            // new empty instance.
            playerData = dataService.LoadData<PlayerData>("/PlayerData.json", false);
            loadTime = System.DateTime.Now.Ticks - start;
            // Ticks divided by 10000 give milliseconds. For example, 25000 ticks logs 2.5ms.
            Debug.Log(string.Format("Save Time: {0}ms", loadTime / 10000f));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(string.Format($"Could not read file {ex}"));
        }
        // Fields are only filled when a saved value exists, so scene defaults stay otherwise.
        if (playerData.playerName != null)
        {
            PlayerName.text = playerData.playerName;
        }
        if (playerData.IPAddress != null)
        {
            ServerIPJoin.text = playerData.IPAddress;
        }

    }

    public void PlayLocal()
    {
        PlayerPrefs.SetInt("GameType", 0);
        SavePlayerData();

        SceneManager.LoadScene("WarBoard");
    }

    public void PlayPublic()
    {
        PlayerPrefs.SetInt("GameType", 1);
        SavePlayerData();


        SceneManager.LoadScene("WarBoard");
    }

    public void PlayPrivateHost()
    {
        PlayerPrefs.SetInt("GameType", 2);
        SavePlayerData();



        SceneManager.LoadScene("WarBoard");
    }

    public void PlayPrivateJoin()
    {
        PlayerPrefs.SetInt("GameType", 3);
        // Only the join path passes the typed server address on to the game scene.
        PlayerPrefs.SetString("ServerIP", ServerIPJoin.text);
        SavePlayerData();


        SceneManager.LoadScene("WarBoard");
    }

    /// <summary>
    /// Every Play path stores the typed name for the game (the online games share it) and saves both inputs for
    /// the next Awake.
    /// </summary>
    private void SavePlayerData()
    {
        PlayerPrefs.SetString("PlayerName", PlayerName.text);
        playerData.playerName = PlayerName.text;
        playerData.IPAddress = ServerIPJoin.text;
        dataService.SaveData("/PlayerData.json", playerData, false);
    }

    public void Options()
    {
    }

    public void Exit()
    {
        Application.Quit();
    }
}

// Stand-in for the UniRate rating prompt: it asks once per install (remembered in PlayerPrefs) and
// the network is always there.
using UnityEngine;

public class UniRate
{
    const string k_Key = "UniRatePrompted";

    public static readonly UniRate Instance = new UniRate();

    public bool ShouldPromptForRating() { return PlayerPrefs.GetInt(k_Key, 0) == 0; }

    public void PromptIfNetworkAvailable()
    {
        Debug.Log("UniRate: Rate this game?");
        PlayerPrefs.SetInt(k_Key, 1);
    }
}

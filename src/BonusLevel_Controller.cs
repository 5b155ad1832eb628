/*
 * Runs the bonus survival mode as a single instance that persists across scene loads and registers
 * itself in Global. GenerateBonusLevelInfo rolls the wave count and starting enemy count and
 * writes them into the bonus message box. It does this only once until ResetGeneration clears the
 * flag. StartSpawning then launches the first wave coroutine. Each enemy death must call
 * EnemyDied, which counts down the live enemies. When a wave is cleared it either starts a larger
 * wave with shorter spawn gaps or, after the last wave, runs the completion countdown and reports
 * the reward. ResetGeneration also clears the wave state, so the next play starts at wave one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class BonusLevel_Controller : MonoBehaviour
{
    /// <summary>
    /// Coins paid per wave survived, so the total reward is rewardPerWave * maxWaves, for example
    /// 20 * 5 = 100.
    /// </summary>
    public int rewardPerWave = 20;

    /// <summary>
    /// Both components are passed to the int overload of Random.Range, whose maximum is exclusive,
    /// so (3, 7) yields 3 to 6 enemies.
    /// </summary>
    public Vector2 enemyCountRange = new Vector2(3, 7);
    /// <summary>
    /// Distance range from the world origin at which enemies appear; it uses the float overload, so
    /// both ends can be hit.
    /// </summary>
    public Vector2 spawnRange = new Vector2(14, 20);
    /// <summary>
    /// The maximum is exclusive here too, so (4, 7) yields 4 to 6 waves.
    /// </summary>
    public Vector2 waveRange = new Vector2(4, 7);

    /// <summary>
    /// Coin_Controller adds to this whenever the player picks up a coin.
    /// </summary>
    [HideInInspector]
    public float m_CollectedCoinCount;
    private bool bInfoIsGenerated;

    private int enemyStartCount;
    private int waveNum;
    private int enemyCount;
    private int spawnCount;
    private int maxWaves;

    public List<GameObject> pf_Enemies = new List<GameObject>();
    /// <summary>
    /// Multiplies the random gap between spawns; it drops by 0.1 per cleared wave while it is above
    /// 0.5, so later waves arrive faster.
    /// </summary>
    private float spawnTimeScale = 1.1f;


    void Awake()
    {
        // Check if Exists already
        if (Global.bonusLevelController != null && Global.bonusLevelController != this)
        {
            // A second copy destroys itself so that Global keeps pointing at the first instance
            // and its wave state.
            Destroy(this.gameObject);
            return;
        }

        // Keeps the controller, and its wave counters, alive when a new scene loads.
        DontDestroyOnLoad(this);
        Global.bonusLevelController = this;
    }

    // Generate bonus level win count
    public void GenerateBonusLevelInfo()
    {
        // If current info is generated
        if (bInfoIsGenerated)
            return;

        // Rolled once per generation and reused by both the info text and the final reward, so the
        // promised coins match what is paid.
        maxWaves = Random.Range((int)waveRange.x, (int)waveRange.y);
        enemyStartCount = Random.Range((int)enemyCountRange.x, (int)enemyCountRange.y);
        spawnCount = enemyStartCount;

        Global.uiController.msgBox_BonusLevel.transform.FindChild("Text_Info").GetComponent<Text>().text = "Survive " + maxWaves.ToString() + " waves" + "\n" + "and get reward";
        Global.uiController.msgBox_BonusLevel.transform.FindChild("Text_CoinCount").GetComponent<Text>().text = "X " + (rewardPerWave * maxWaves).ToString();
        bInfoIsGenerated = true;
    }

    public void ResetGeneration()
    {
        bInfoIsGenerated = false;
        waveNum = 0;
        m_CollectedCoinCount = 0;
        spawnTimeScale = 1.1f;
        // Stops any pending spawn loop or completion countdown started by this component.
        StopAllCoroutines();
    }

    public void StartSpawning()
    {
        Global.uiController.txt_WavesCount.text = "Waves 0/" + maxWaves.ToString();
        // The first wave uses a 3-step countdown; later waves use 10.
        StartCoroutine(IEStartWave(3));
    }

    // Start to spawn monsters
    IEnumerator IEStartWave(int startDelay)
    {
        int enemyIndx = 0;
        // Incremented before the countdown, so the wave number shown and compared in EnemyDied is
        // the wave now starting.
        waveNum++;

        // Delay
        yield return new WaitForSeconds(1.5f);
        // Each step shows the number for 0.8 s and a blank for 0.2 s, so startDelay is a countdown
        // in whole seconds.
        for (int i = 0; i < startDelay; i++)
        {
            Global.uiController.ShowWaveInfo((startDelay - i).ToString());
            yield return new WaitForSeconds(0.8f);
            Global.uiController.ShowWaveInfo(string.Empty);
            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(0.5f);
        Global.uiController.ShowWaveInfo("Wave " + waveNum.ToString());

        yield return new WaitForSeconds(1.2f);
        Global.uiController.ShowWaveInfo(string.Empty);

        // Start spawning
        enemyCount = spawnCount;
        while (spawnCount > 0)
        {
            enemyIndx = Random.Range(0, pf_Enemies.Count);

            // Spawn
            Vector3 spawnPos = Quaternion.Euler(0, Random.Range(0f, 360f), 0) * Vector3.forward * Random.Range(spawnRange.x, spawnRange.y);
            spawnPos.y = 50;
            Instantiate(pf_Enemies[enemyIndx], spawnPos, Quaternion.identity);
            spawnCount -= 1;

            // Wait before spawn next one
            yield return new WaitForSeconds(Random.Range(4f, 7.5f) * spawnTimeScale);
        }
    }

    // Called when Enemy died
    public void EnemyDied()
    {
        // Must be called exactly once per enemy death, or the wave never ends or ends early.
        enemyCount -= 1;

        // If no enemies left on screen
        if (enemyCount == 0)
        {
            // The waves label only advances when a wave is fully cleared.
            Global.uiController.txt_WavesCount.text = "Waves " + waveNum.ToString() + "/" + maxWaves.ToString();

            // Check if Player passed all waves
            if (waveNum >= maxWaves)
            {
                StartCoroutine(IECompleted());
                return;
            }

            if (spawnTimeScale > 0.5f)
                spawnTimeScale -= 0.1f;

            // Start next wave. The finished wave's spawn loop may still be waiting; it is stopped
            // so that it does not spawn the next wave's enemies before the countdown.
            StopAllCoroutines();
            spawnCount = enemyStartCount + (waveNum * Random.Range(2, 5));
            StartCoroutine(IEStartWave(10));
        }
    }

    /// <summary>
    /// After the last wave it shows messages, then runs a 20-second countdown for collecting coins
    /// before showing the result.
    /// </summary>
    IEnumerator IECompleted()
    {
        yield return new WaitForSeconds(1);
        Global.uiController.ShowWaveInfo("Congratulation");
        yield return new WaitForSeconds(3.5f);
        Global.uiController.ShowWaveInfo("Hurry up to collect coins");
        yield return new WaitForSeconds(4.5f);
        for (int i = 0; i < 20; i++)
        {
            Global.uiController.ShowWaveInfo((20 - i).ToString());
            yield return new WaitForSeconds(0.8f);
            Global.uiController.ShowWaveInfo(string.Empty);
            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(0.3f);
        // The reward is the full per-wave total, independent of how many coins were actually
        // picked up. It is shown and added to the coins.
        Global.uiController.ShowBonusLevelResult(true, rewardPerWave*maxWaves);
        Global.uiController.AddCoins(rewardPerWave * maxWaves, true);

        //Flurry Analytics
        TORVONO.FlurryAnalyticsHelper.m_Instance.SendEvent("Won Survival");
    }
}

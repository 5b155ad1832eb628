/*
 * Coin pickup that, when touched by the Player-tagged object, credits coinCount to the UI and the
 * bonus tally, then removes itself.
 */
using UnityEngine;

public class Coin_Controller : MonoBehaviour
{
    public int coinCount = 1;

	void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            Global.uiController.AddCoins(coinCount, true);
            Global.bonusLevelController.m_CollectedCoinCount += coinCount;
            Destroy(this.gameObject);
        }
    }
}

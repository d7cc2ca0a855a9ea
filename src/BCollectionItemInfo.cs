/*
 * Per-item data set in the Inspector: text, unlock and equip flags, coin prices.
 */
using UnityEngine;

public class BCollectionItemInfo : MonoBehaviour
{
    public string Name;
    public string Description;
    public bool Unlocked;
    public bool Equipped;
    public uint CoinCost = 150;
	public uint DiscountedCoinCost;
}

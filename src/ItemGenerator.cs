/*
 * Picks a random item with probability proportional to its weight. Awake registers the static
 * instance and totals the sampleValue weights, and GenerateItem walks the running sums until one
 * reaches the sample.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;


public class ItemGenerator : MonoBehaviour
{
    internal static ItemGenerator instance;

    [SerializeField] private ItemProbability[] items;
    float sampleSum;

    private void Awake()
    {
        instance = this;
        sampleSum = 0;
        foreach (ItemProbability i in items)
        {
            sampleSum += i.sampleValue;
        }
    }

    internal ItemAsset GenerateItem()
    {
        float sample = Random.Range(0f, sampleSum);
        float currentMax = 0f;
        foreach (ItemProbability i in items)
        {
            currentMax += i.sampleValue;
            // For example, weights 1 and 3 give sampleSum 4; a sample of 2.5 passes the first
            // bound of 1 and returns the second item.
            if (currentMax >= sample)
            {
                return i.item;
            }
        }
        return items[items.Length - 1].item;
    }



}

[System.Serializable]
public class ItemProbability
{
    public ItemAsset item;
    public int sampleValue;
}

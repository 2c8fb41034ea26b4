using System.Linq;
using UnityEngine;

/// <summary>
/// Picks the customer of each visit; the puzzle gets harder as the player's recent results improve.
/// Sits on the GameLoop's object, beside GameStats.
/// </summary>
public class CustomerManager : MonoBehaviour
{
    [SerializeField] private Customer[] customers;

    GameStats gameStats;

    private void Awake()
    {
        gameStats = GetComponent<GameStats>();
    }

    /// <summary>
    /// Stores the finished visit, then returns a random customer other than the last one (when
    /// there are two or more) with its difficulty set.
    /// </summary>
    public Customer ReturnNextCustomer(Customer lastCustomer, bool repairAttempt, Puzzle.Result result)
    {
        gameStats.StoreLastResults(lastCustomer, lastCustomer.difficulty, repairAttempt, result);

        Customer nextCustomer;
        do
        {
            nextCustomer = customers[Random.Range(0, customers.Length)];
        } while (customers.Length >= 2 && nextCustomer == lastCustomer);

        nextCustomer.difficulty = GetDifficulty();
        return nextCustomer;
    }

    /// <summary>
    /// Average performance: none yet or under 50 is Easy, under 80 Medium, else Hard.
    /// </summary>
    Difficulty GetDifficulty()
    {
        if (gameStats.lastPerformancesBuffer.Count == 0) return Difficulty.Easy;

        double averagePerformance = gameStats.lastPerformancesBuffer.Average();
        if (averagePerformance < 50) return Difficulty.Easy;
        if (averagePerformance < 80) return Difficulty.Medium;
        return Difficulty.Hard;
    }
}

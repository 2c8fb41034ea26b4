using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MamboJamboStudios.Utility;

public class GameStats : MonoBehaviour
{

    [HideInInspector]
    public int rebelReputation;
    [HideInInspector]
    public int imperialReputation;


    [HideInInspector]
    public int money;
    /// <summary>
    /// Stats start at these values on every reset; rebelReputation is clamped to 0..100 by
    /// GameLoop.
    /// </summary>
    public int startRebelReputation = 50, startImperialReputation = 50, startMoney;

    public int itemCost;

    public float normalizedReputation = 0.5f;

    public Customer lastCustomer;
    public int complexityLevelOfLastPuzzle = 0;
    public int performanceOfLastPuzzle = 0;
    const int LAST_PERFORMANCES_MAX_LENGTH = 10;
    public Queue<int> lastPerformancesBuffer;
    const int LAST_PUZZLES_COMPLEXITY_MAX_LENGTH = 10;
    public Queue<int> lastComplexityOfPuzzlesBuffer;

    /// <summary>
    /// Performance below 30 counts as a failure: only VeryBad (10) qualifies, Bad (40) resets the
    /// run.
    /// </summary>
    const int FAILURE_IN_ROW_PERFORMANCE = 30;
    public int counterFailuresInRow;

    private void Awake()
    {
        ResetGameStats();
    }

    /// <summary>
    /// resets the values except global value(s) (Call on game start and on each game restart)
    /// </summary>
    public void ResetGameStats()
    {
        rebelReputation = startRebelReputation;
        imperialReputation = startImperialReputation;
        normalizedReputation = 0.5f;

        money = startMoney;

        counterFailuresInRow = 0;

        lastPerformancesBuffer = new Queue<int>();
        lastComplexityOfPuzzlesBuffer = new Queue<int>();

        // -1 marks "no puzzle yet", since the percentage maps never return a negative value.
        performanceOfLastPuzzle = -1;
        complexityLevelOfLastPuzzle = -1;
    }

    /// <summary>
    /// Stores the last puzzle's difficulty/complexity level and performance result for custom patterns
    /// </summary>
    /// <param name="lastCustomer"></param>
    /// <param name="difficulty"></param>
    /// <param name="repairAttempt"></param>
    /// <param name="puzzleResult"></param>
    public void StoreLastResults(
     Customer lastCustomer, Difficulty difficulty,
     bool repairAttempt, Puzzle.Result puzzleResult)
    {
        // Only stores the last puzzle performance result if the player acceptes a repair attempt
        if (repairAttempt == true)
        {
            // Declined jobs leave every stored value and the failure counter untouched.
            this.lastCustomer = lastCustomer;
            // Stores the last puzzle complexity level and performance customer reputation purposes
            this.complexityLevelOfLastPuzzle = GetComplexityPercentage(difficulty);
            this.performanceOfLastPuzzle = GetResultPercentage(puzzleResult);
            // Updates variables for custom patterns
            UpdateFailuresInRowCounter(performanceOfLastPuzzle);
            UpdatePerformanceBuffer(performanceOfLastPuzzle);
            UpdateDifficultyBuffer(complexityLevelOfLastPuzzle);
        }
    }

    /// <summary>
    /// Converts difficulty to value used for complexity level
    /// </summary>
    /// <param name="difficulty"></param>
    /// <returns></returns>
    int GetComplexityPercentage(Difficulty difficulty)
    {
        switch (difficulty)
        {
            case Difficulty.Easy: return 25;
            case Difficulty.Medium: return 60;
            case Difficulty.Hard: return 100;
            default: return 25;
        }
    }

    /// <summary>
    /// Convert result to value used for performance
    /// </summary>
    /// <param name="puzzleResult"></param>
    /// <returns></returns>
    int GetResultPercentage(Puzzle.Result puzzleResult)
    {
        switch (puzzleResult)
        {
            // Maps results onto 0..100; any unlisted result counts as a neutral 50.
            case Puzzle.Result.Bad: return 40;
            case Puzzle.Result.VeryBad: return 10;
            case Puzzle.Result.Good: return 60;
            case Puzzle.Result.VeryGood: return 100;
            default: return 50;
        }
    }

    /// <summary>
    /// Updates customer patience
    /// </summary>
    /// <param name="lastPerformance"></param>
    void UpdateFailuresInRowCounter(int lastPerformance)
    {
        // Checks if performance was bad to update or reset counter
        if (lastPerformance < FAILURE_IN_ROW_PERFORMANCE) counterFailuresInRow++;
        else counterFailuresInRow = 0;
    }

    /// <summary>
    /// Updates last performance results buffer (FIFO structure) for custom patterns (impact on difficulty calculation)
    /// </summary>
    /// <param name="lastPerformance"></param>
    void UpdatePerformanceBuffer(int lastPerformance)
    {
        // Updates the buffer
        this.lastPerformancesBuffer.Enqueue(lastPerformance);
        // Checks if buffer is full and removes a result if so
        if (lastPerformancesBuffer.Count > LAST_PERFORMANCES_MAX_LENGTH) lastPerformancesBuffer.Dequeue();
    }

    /// <summary>
    /// Updates last difficulty levels buffer (FIFO structure) for extra restrictions (impact on item generation)
    /// </summary>
    /// <param name="lastComplexityLevel"></param>
    void UpdateDifficultyBuffer(int lastComplexityLevel)
    {
        // Updates the buffer
        this.lastComplexityOfPuzzlesBuffer.Enqueue(lastComplexityLevel);
        // Checks if buffer is full and removes a result if so
        if (lastComplexityOfPuzzlesBuffer.Count > LAST_PUZZLES_COMPLEXITY_MAX_LENGTH) lastComplexityOfPuzzlesBuffer.Dequeue();
    }
}

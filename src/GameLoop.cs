/*
 * Runs every shop visit as one long coroutine started from Start. A customer is generated and its
 * ship flies in, then the face and welcome lines are shown and the player is asked whether to
 * repair. On yes, a puzzle runs until PuzzleDone is called. Afterwards the coroutine pays out
 * money, shifts reputation from the answer and the puzzle result, offers a restart or a return to
 * the menu once money runs out, and grants a new item before the next customer. The coroutine
 * waits on player input through flags that it raises and that the UI event handlers or PuzzleDone
 * flip.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine.UI;
using Sirenix.Serialization;

public class GameLoop : MonoBehaviour
{
    // ship arrive  
    // show face
    // display dialog
    // show yes no option
    // repair accepted -> show puzzle and username inventory
    // repair denied -> decline dialog
    // get puzzle result -> show good bad dialog
    // new item popup
    // ship leave

    [SerializeField] [Header("Timing")]
    private float wait1_ShipArrive;
    /// <summary>
    /// Each wait value is a pause in real seconds, so Time.timeScale does not affect it; wait6 and
    /// wait7 are used inside ShowPuzzle and HidePuzzle, and the others are used in MainGameLoop.
    /// </summary>
    [SerializeField] private float wait2_FaceShown;
    [SerializeField] private float wait3_welcomeDialog;
    [SerializeField] private float wait4_DeclineRepairDialog;
    [SerializeField] private float wait5_AcceptRepairDialog;
    [SerializeField] private float wait6_ShowPuzzle;
    [SerializeField] private float wait7_PuzzleEnd;
    [SerializeField] private float wait8_ShipLeave;
    [SerializeField] private float wait9_NewItemShown;

    GameStats gameStats;
    [SerializeField] private Image displayCustomerImage;
    [SerializeField] private Inventory inventory;
    [SerializeField] private CustomerManager customerManager;
    [SerializeField] Animator shipAnimator = default;

    /// <summary>
    /// Real seconds between consecutive lines in DisplayAllDialogLines, so a three-line dialog
    /// takes at least three seconds.
    /// </summary>
    const float WAIT = 1f;

    bool waitingForYesNoAnswer;
    /// <summary>
    /// Holds the last option chosen, for the repair question and the restart question alike; the
    /// money calculation and GenerateCustomer read it later.
    /// </summary>
    bool yesNoAnswer;
    bool waitingForPuzzleDone;

    bool gameOver = false;
    bool restartGame = false;
    bool askingToRestart;

    public Customer currentCustomer;
    /// <summary>
    /// Not reset when a repair is declined, but CalculateMoneyFromCustomerAndReputation ignores it
    /// in that case.
    /// </summary>
    Puzzle.Result currentResult;

    [SerializeField] private Sprite noCustomerSprite;
    public GameObject xwing;
    public GameObject tiefighter;

    private void Awake()
    {
        // Both this handler and GotAnswer are attached to the same static event, so one selection
        // runs both, in the order they were subscribed.
        UIInterface.OnDialogOptionSelected += OnDialogOptionSelected;
        // gameStats must be fetched before MainGameLoop starts, because its first step calls
        // RestartGame, which dereferences it.
        SetUp();
        SubscribeToDelegates();
    }

    private void SubscribeToDelegates()
    {
        UIInterface.OnDialogOptionSelected += GotAnswer;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Makes sure a customer exists when GenerateCustomer hands the outgoing customer to
        // ReturnNextCustomer on the first arrival.
        if (currentCustomer == null)
        {
            currentCustomer = CreateDefaultCustomer();
        }
        StartCoroutine(MainGameLoop());
    }

    IEnumerator MainGameLoop()
    {
        const bool ANSWER_IS_YES = true;


        bool gameEnded = false;
        // Resets the stats and pushes the starting credits and reputation to the UI before the
        // first customer.
        RestartGame(out gameEnded);

        yield return NoMoreFaceShown();
        while (gameOver == false)
        {
            // ShipArrive replaces currentCustomer before the fly-in, so everything below in this
            // pass uses the new customer.
            yield return ShipArrive();

            // turn on ship now that the customer has arrived at the shop
            EnableShip(currentCustomer.faction);

            yield return new WaitForSecondsRealtime(wait1_ShipArrive);
            yield return ShowFace();
            yield return new WaitForSecondsRealtime(wait2_FaceShown);
            yield return DisplayAllDialogLines(currentCustomer.welcomeDialog, false);
            yield return new WaitForSecondsRealtime(wait3_welcomeDialog);

            // The flag is raised before the options are shown; the WaitWhile below blocks until a
            // handler clears it.
            waitingForYesNoAnswer = true;

            yield return ShowAskForRepair();
            // ask the player
            yield return new WaitWhile(() => waitingForYesNoAnswer);
            // Only option index 0 reaches the accept branch; index 1 lands here.
            if (yesNoAnswer == false)
            {
                // player didn't accept
                yield return DisplayAllDialogLines(currentCustomer.declineDialog, false);
                yield return new WaitForSecondsRealtime(wait4_DeclineRepairDialog);
            }
            else if (yesNoAnswer == ANSWER_IS_YES)
            {
                // player chose to repair the device
                yield return DisplayAllDialogLines(currentCustomer.acceptDialog, false);
                yield return new WaitForSecondsRealtime(wait5_AcceptRepairDialog);
                // 2) puzzle stage
                waitingForPuzzleDone = false;
                yield return ShowPuzzle();
                // The wait ends when PuzzleDone is called; the result checked below is whatever
                // SetPuzzleResult last stored.
                yield return new WaitUntil(() => waitingForPuzzleDone == true);

                // inventory won't be used anymore
                yield return HidePuzzle();


                // Bad and VeryBad pick the bad ending; Good, VeryGood and any other value pick the
                // good one.
                if (currentResult == Puzzle.Result.Bad || currentResult == Puzzle.Result.VeryBad)
                {
                    yield return DisplayAllDialogLines(currentCustomer.endDialogBad, false);
                }
                else
                {
                    yield return DisplayAllDialogLines(currentCustomer.endDialogGood, false);
                }
            }

            // Raised after every visit, whether the repair was accepted or declined.
            UIInterface.OnNewCustomerArrived?.Invoke();

            // 3) ship leaves
            yield return ShowShipLeave();
            yield return NoMoreFaceShown();
            yield return new WaitForSecondsRealtime(wait8_ShipLeave);


            // change money
            int moneyMadeFromCustomer = CalculateMoneyFromCustomerAndReputation(currentResult);
            // UpdateMoney subtracts itemCost from the payout. With itemCost 1000, a Good result
            // paying 2000 nets +1000, and a declined repair paying 0 nets -1000.
            UpdateMoney(moneyMadeFromCustomer);


            // check for game overs
            if (CheckForStoryEnd()) GameOverStory();
            // gameEnded becomes true once money is zero or less after the update above.
            if (CheckForMoneyEnd()) GameOverMoney(out gameEnded);



            if (gameEnded == true)
            {
                // The restart answer reuses yesNoAnswer; only GotAnswer clears askingToRestart, so
                // this wait depends on that handler.
                askingToRestart = true;
                ShowAskForRestart();
                yield return new WaitWhile(() => askingToRestart);
                // Option 0 ("Restart!") restarts; any other answer clears the UI events and loads
                // the menu scene.
                if (yesNoAnswer == true)
                {
                    // After a restart the loop goes on to the new item step and then to the next
                    // customer with fresh stats.
                    RestartGame(out gameEnded);
                    UIInterface.OnNewCustomerArrived?.Invoke();
                }
                else
                {
                    UIInterface.ClearAllEvents();
                    EndGame();
                }
            }


            // 5) show new item
            yield return DoNewItem();
            yield return new WaitForSecondsRealtime(wait9_NewItemShown);
        }
    }


    /// <summary>
    /// Stores the result that MainGameLoop reads once the puzzle wait ends.
    /// </summary>
    internal void SetPuzzleResult(Puzzle.Result result)
    {
        currentResult = result;
    }

    /// <summary>
    /// calculates money from customer and deals with reputation change too
    /// </summary>
    int CalculateMoneyFromCustomerAndReputation(Puzzle.Result result)
    {
        // rebel is a direction: +1 raises rebelReputation for rebel customers, -1 lowers it for
        // imperial ones, and 0 leaves it alone.
        int rebel = 0;

        Debug.Log($"Faction: {currentCustomer.faction}");

        if (currentCustomer.faction == Faction.REBEL) rebel = 1;
        else if (currentCustomer.faction == Faction.IMPERIAL) rebel = -1;
        else rebel = 0;



        // An imperial customer with an accepted VeryGood repair moves reputation by -10 and pays
        // 4000. A declined repair always pays 0 and moves reputation 5 in the customer's
        // direction.
        if (yesNoAnswer == true)
        {
            switch (result)
            {
                case Puzzle.Result.VeryBad:
                    UpdateReputation(rebel, 10);
                    return 0;
                case Puzzle.Result.Bad:
                    UpdateReputation(rebel, 5);
                    return 500;
                case Puzzle.Result.Good:
                    UpdateReputation(rebel, 5);
                    return 2000;
                case Puzzle.Result.VeryGood:
                    UpdateReputation(rebel, 10);
                    return 4000;
                default:
                    // Returning itemCost makes the net difference in UpdateMoney zero.
                    return gameStats.itemCost;
            }
        }
        else
        {
            UpdateReputation(rebel, 5);
            return 0;
        }
    }

    /// <summary>
    /// handles drawing stuff too
    /// </summary>
    private void UpdateReputation(int rebel, int reputation)
    {
        // Customers of any other faction leave reputation and its UI display untouched.
        if(rebel == 0)
        {
            return;
        }
        else
        {
            gameStats.rebelReputation += reputation * rebel;
            CheckReputationLimit();

            // Reputation is clamped to 0–100, so dividing by 100 gives 0–1; for example, 65 gives
            // 0.65.
            float normalizedReputation = gameStats.rebelReputation / 100f;
            gameStats.normalizedReputation = normalizedReputation;
            UIInterface.OnReputationChanged?.Invoke(normalizedReputation);
        }
    }

    void CheckReputationLimit()
    {
        if (gameStats.rebelReputation > 100)
        {
            gameStats.rebelReputation = 100;
        }
        else if (gameStats.rebelReputation < 0)
        {
            gameStats.rebelReputation = 0;
        }
    }

    void ShowAskForRestart()
    {
        // Option index 0 is "Restart!", which GotAnswer maps to yes.
        UIInterface.OnDialogOptions?.Invoke("Restart!", "End Game.");
    }

    IEnumerator GameOverStory()
    {
        yield return null;
    }

    void GameOverMoney(out bool gameEnded)
    {
        gameEnded = true;
    }

    Customer CreateDefaultCustomer()
    {


        Customer c = new Customer();
        c.faction = Faction.IMPERIAL;
        // Needs a GameLoopDebug component on the same GameObject to supply the face sprite.
        c.customerFace = GetComponent<GameLoopDebug>().debugFace;
        Dialog helloDialog = new Dialog(new string[]
        {
            "Generic."
        });
        Dialog acceptRepairDialog = new Dialog(new string[]
        {
            "Accept."
        });
        Dialog declineRepairDialog = new Dialog(new string[]
        {
            "Declined."
        });
        Dialog endGoodDialog = new Dialog(new string[]
        {
            "Good."
        });

        Dialog endBadDialog = new Dialog(new string[]
        {
            "Bad."
        });




        return c;
    }

    void EndGame()
    {
        // Loads the scene by name, so a scene called "Menu" must be in the build.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
    }

    void RestartGame(out bool gameEnded)
    {
        gameStats.ResetGameStats();
        // A change of 0 is sent together with the reset total so that the credits display matches
        // the fresh value.
        UIInterface.OnCreditsChanged?.Invoke(0, gameStats.money);
        UIInterface.OnReputationChanged?.Invoke(gameStats.normalizedReputation);
        gameEnded = false;
    }

    private void UpdateMoney(int moneyMadeFromCustomer)
    {
        // For example, money 300 with difference -1000 becomes -700, which is clamped to 0, and
        // CheckForMoneyEnd then ends the game.
        int difference = moneyMadeFromCustomer - gameStats.itemCost;
        gameStats.money += difference;

        // to avoid negative displayed money counter
        if(gameStats.money < 0)
        {
            gameStats.money = 0;
        }
            // Reports the unclamped difference together with the clamped total.
            UIInterface.OnCreditsChanged.Invoke(difference, gameStats.money);
    }

    IEnumerator HidePuzzle()
    {
        // The animation trigger comes first, and the UI hides the puzzle only after
        // wait7_PuzzleEnd.
        shipAnimator.SetTrigger("EndRepair");
        yield return new WaitForSecondsRealtime(wait7_PuzzleEnd);
        UIInterface.OnPuzzleStateChanged?.Invoke(false);
        yield return null;
    }

    bool CheckForMoneyEnd()
    {
        // Zero counts as running out, not only negative money.
        if (gameStats.money <= 0) return true;
        else return false;
    }

    bool CheckForStoryEnd()
    {
        return false;
    }

    IEnumerator DoNewItem()
    {
        // The loop waits on whatever AddNewItem yields; ItemGenerator.instance is set in that
        // component's Awake.
        yield return inventory.AddNewItem(ItemGenerator.instance.GenerateItem());
    }

    IEnumerator ShowShipLeave()
    {
        shipAnimator.SetTrigger("FlyOut");
        yield return null;
    }

    /// <summary>
    /// There is no yield in this method, so the sprite changes as soon as it is called, and yield
    /// return on its null result waits one frame.
    /// </summary>
    IEnumerator NoMoreFaceShown()
    {
        displayCustomerImage.sprite = noCustomerSprite;
        return null;
    }

    IEnumerator ShowPuzzle()
    {
        // The repair animation starts first; after wait6_ShowPuzzle the customer's puzzle is
        // handed to both PuzzleInstance and the inventory.
        shipAnimator.SetTrigger("StartRepair");
        yield return new WaitForSecondsRealtime(wait6_ShowPuzzle);

        UIInterface.OnPuzzleStateChanged?.Invoke(true);
        PuzzleInstance.instance.ShowPuzzle(currentCustomer.Puzzle);
        inventory.OnStartPuzzle(currentCustomer.Puzzle);
        yield return null;
    }

    IEnumerator ShowYesRepair()
    {
        yield return null;
    }

    IEnumerator ShowNoRepair()
    {
        yield return null;
    }

    internal void EnableShip(Faction f)
    {
        // Any faction other than IMPERIAL, including neutral ones, shows the xwing.
        if (f == Faction.IMPERIAL)
        {
            xwing.SetActive(false);
            tiefighter.SetActive(true);
        }
        else
        {
            xwing.SetActive(true);
            tiefighter.SetActive(false);
        }
    }

    IEnumerator ShowAskForRepair()
    {
        // Option index 0 ("Yeah!") counts as accepting the repair.
        UIInterface.OnDialogOptions?.Invoke("Yeah!", "Nah...");

        yield return null;
    }

    IEnumerator ShowStartDialog(Dialog d, bool userLine)
    {
        return null;
    }

    IEnumerator DisplayAllDialogLines(Dialog d, bool userLine)
    {
        // Each line is posted and then followed by a WAIT pause. The UI receives !userLine, and
        // every call in MainGameLoop passes false, so it receives true.
        for (int i = 0; i < d.lines.Length; i++)
        {
            UIInterface.OnDialogMessagePosted?.Invoke(d.lines[i].message, !userLine);
            yield return new WaitForSecondsRealtime(WAIT);
        }
        yield return null;
    }

    IEnumerator ShowFace()
    {
        displayCustomerImage.sprite = currentCustomer.customerFace;
        yield return null;
    }

    IEnumerator ShipArrive()
    {
        // The customer is generated before the fly-in trigger, so EnableShip in the loop sees the
        // new faction.
        GenerateCustomer();
        shipAnimator.SetTrigger("FlyIn");
        yield return null;
    }

    private void GenerateCustomer()
    {
        // The outgoing customer, the last yes/no answer and the last result go to
        // ReturnNextCustomer; the new customer's difficulty then sets its puzzle.
        currentCustomer = customerManager.ReturnNextCustomer(currentCustomer, yesNoAnswer, currentResult);

        currentCustomer.SetPuzzle(PuzzleGenerator.instance.GeneratePuzzle(currentCustomer.difficulty));
    }

    private void OnDialogOptionSelected(int optionIndex)
    {
        // Because GotAnswer runs after this handler and maps unknown indexes to yes, an index of 2
        // ends with yesNoAnswer true.
        yesNoAnswer = optionIndex == 0;
        waitingForYesNoAnswer = false;
    }

    IEnumerator GameOver()
    {
        // Setting gameOver ends the while loop in MainGameLoop at its next check.
        gameOver = true;
        yield return null;
    }

    void GotAnswer(int index)
    {

        // Cleared on every answer, including the repair question.
        askingToRestart = false;
        switch (index)
        {
            // accepted to repair
            case 0:
                yesNoAnswer = true;
                break;
            // declined
            case 1:
                yesNoAnswer = false;
                break;
            default:
                yesNoAnswer = true;
                break;
        }
        waitingForYesNoAnswer = false;
    }

    // puzzle buttons
    public void PuzzleDone()
    {
        // Releases the WaitUntil in MainGameLoop and closes the puzzle view.
        waitingForPuzzleDone = true;
        PuzzleInstance.instance.HidePuzzle();
    }


    void SetUp()
    {
        // Both components come from the same GameObject, and this overwrites any customerManager
        // assigned in the inspector.
        gameStats = GetComponent<GameStats>();

        customerManager = GetComponent<CustomerManager>();
    }

    // <><><><><><>><><><><><> Debug functions
    void DebugFunction(string n, bool b)
    {
    }

    Customer DebugCustomer()
    {
        return CreateDefaultCustomer();
    }
}

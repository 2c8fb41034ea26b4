/*
 * Holds a debug flag and the placeholder face sprite used by GameLoop's default customer.
 */
using UnityEngine;

public class GameLoopDebug : MonoBehaviour
{
    public bool debugMode;

    GameLoop gameLoop;
    public Sprite debugFace;

    private void Awake()
    {
        SetUp();
    }

    void SetUp()
    {
        gameLoop = GetComponent<GameLoop>();
    }

}

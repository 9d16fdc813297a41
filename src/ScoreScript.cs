using UnityEngine;

/// <summary>
/// Responsible for counting the number of moves taken, stars
/// </summary>
public class ScoreScript : MonoBehaviour
{
    /// <summary>
    /// Max number of moves for 3 stars
    /// </summary>
    public int maxMovesFor3Stars;

    /// <summary>
    /// Max number of moves for 2 stars
    /// </summary>
    public int maxMovesFor2Stars;
    
    /// <summary>
    /// Moves taken, do not modify directly via hierarchy
    /// </summary>
    [HideInInspector]
    public int movesTaken;

	// Use this for initialization
	void Start () {
	    // Both limits are inclusive, so the 3-star limit must be strictly below the 2-star limit
	    // or 2 stars can never be awarded. A bad setup is only logged.
	    if(maxMovesFor2Stars <= maxMovesFor3Stars)
        {
            Debug.LogError("maxMovesFor3Stars should be less than maxMovesfor2stars. Please check.");
        }
	}
	
    /// <summary>
    /// Increase move count by 1
    /// </summary>
    public void IncreaseMovesTaken()
    {
        this.movesTaken++;
    }
    /// <summary>
    /// Reset move count, use when starting new level
    /// </summary>
    public void ResetMovesTaken()
    {
        this.movesTaken = 0;
    }
    /// <summary>
    /// Decrease move count, should be used with caution
    /// </summary>
    public void DecreaseMovesTaken()
    {
        // There is no floor at zero, so the count can go negative.
        this.movesTaken--;
    }
    /// <summary>
    /// Stars obtained, useful when winning
    /// </summary>
    /// <returns> Number of Stars</returns>
    public int StarsObtained()
    {
        // With limits 10 and 15: up to 10 moves give 3 stars, 11 to 15 give 2, and 16 or more give
        // 1.
        if(movesTaken <= maxMovesFor3Stars)
        {
            return 3;
        }
        else if(movesTaken <= maxMovesFor2Stars)
        {
            return 2;
        }
        else
        {
            return 1;
        }
    }
}

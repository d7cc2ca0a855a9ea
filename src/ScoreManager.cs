#region

using UnityEngine;

#endregion

public static class ScoreManager
{
    public delegate void OnScoreChanged( uint _score );

    // mostly used to remember the score if the player moves left, right, down and back up
    public static int MovesDownCount = 0;

    public static uint BestScore = 0;


    private static uint currentScore = 0;


    #region Accessors

    public static uint HighestRow { get; private set; }

    #endregion

    public static event OnScoreChanged HandleScoreChange;

    /// <summary>
    /// A positive delta means up and a negative one means down. The score rises only on a row above
    /// every row reached. For example, down 2 then up 1 twice brings MovesDownCount from 2 to 0
    /// with no score change, and the next up move scores.
    /// </summary>
    public static uint OnRowChange( int _dirDelta )
    {
        if ( _dirDelta > 0 ) // if we're going up
        {
            if ( MovesDownCount == 0 ) // and haven't been lower
            {
	            //increment our highest row
                HighestRow++;
	            // Assigning through the property raises HandleScoreChange.
	            CurrentScore = HighestRow;
                
            } // if we've been lower before
            else if ( MovesDownCount > 0 )
            {
                MovesDownCount -= _dirDelta;
            }
        } // if we're going down
        else if ( _dirDelta < 0 )
        {
            // keep track of how much lower we've gone
            MovesDownCount -= _dirDelta;
        }
        return HighestRow;
    }

    public static uint CurrentScore
    {
        get { return currentScore; }
        set
        {
            currentScore = value;

            if ( HandleScoreChange != null )
            {
                HandleScoreChange( currentScore );
            }
        }
    }

    public static void Reset()
    {
        CurrentScore = 0;
        // HighestRow uses its private setter and raises no event.
        HighestRow = 0;
        MovesDownCount = 0;
    }
}

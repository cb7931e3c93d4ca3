/*
 * Shared string keys, event and parameter names, a negative one-second span and the number of
 * seconds in a day.
 */
using System;

public static class Constants
{
   /// <summary>
   /// Each of these key strings is identical to its constant's name.
   /// </summary>
   public const string LAST_TIME_OF_TRAJECTORY_BOOST_ACTIVATION_KEY = "LAST_TIME_OF_TRAJECTORY_BOOST_ACTIVATION_KEY";
   public const string LAST_TIME_OF_HEAD_START_BOOST_ACTIVATION_KEY = "LAST_TIME_OF_HEAD_START_BOOST_ACTIVATION_KEY";
   public const string LAST_TIME_BINGO_CARD_WAS_COMPLETED = "LAST_TIME_BINGO_CARD_WAS_COMPLETED";

   /// <summary>
   /// The event and parameter names are readable strings with spaces, unlike the keys above.
   /// </summary>
   public const string GAME_OVER_EVENT = "Game Over";
   public const string SCORE_PARAM = "Score";
   public const string NUM_CARROTS_PARAM = "Carrots Collected";
   public const string HIGH_SCORE_PARAM = "High Score";
   public const string START_TIME_OF_ROUND_PARAM = "Start Time of Round";
   public const string LENGTH_OF_ROUND_PARAM = "Length of Round";
   public const string WAS_HEAD_START_USED_PARAM = "Was Head-Start Used?";
   public const string LENGTH_OF_TRAJECTORY_BOOST = "Length of Trajectory Boost";

   public static readonly TimeSpan MINUS_ONE_SECOND = new TimeSpan(0, 0, -1);

   /// <summary>
   /// 24 × 60 × 60 = 86400.
   /// </summary>
   public const int SECONDS_IN_A_DAY = 86400;
}

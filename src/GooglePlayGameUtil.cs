/*
 * Translates the game's own leaderboard and achievement keys into Google Play Games IDs held in
 * GPGSIds. Each method compares its input against fixed strings and returns string.Empty for any
 * key it does not know, so callers should read an empty result as no mapping. Matching is exact
 * and case-sensitive, and the input must not be null because Equals is called on it.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.SavedGame;

public class GooglePlayGameUtil {
    /// <summary>
    /// Only the total-star ranking key has a mapping.
    /// </summary>
    public static string LeaderBoardIdFromName(string name)
    {
        if (name.Equals("leaderboard_rank_totalstar"))
        {
            return GPGSIds.leaderboard_rank_totalstar;
        }
        
        return string.Empty;
    }

    /// <summary>
    /// Covers three tiers each of the star, dwarf and decay collection achievements; any other id
    /// returns string.Empty.
    /// </summary>
    public static string AchievementCodeFromId(string id)
    {
        if (id.Equals("star_accrue_collect1"))
        {
            return GPGSIds.achievement_star_accrue_collect1;
        }
        if (id.Equals("star_accrue_collect2"))
        {
            return GPGSIds.achievement_star_accrue_collect2;
        }
        if (id.Equals("star_accrue_collect3"))
        {
            return GPGSIds.achievement_star_accrue_collect3;
        }
        if (id.Equals("dwarf_accrue_collect1"))
        {
            return GPGSIds.achievement_dwarf_accrue_collect1;
        }
        if (id.Equals("dwarf_accrue_collect2"))
        {
            return GPGSIds.achievement_dwarf_accrue_collect2;
        }
        if (id.Equals("dwarf_accrue_collect3"))
        {
            return GPGSIds.achievement_dwarf_accrue_collect3;
        }
        if (id.Equals("decay_accrue_collect1"))
        {
            return GPGSIds.achievement_decay_accrue_collect1;
        }
        if (id.Equals("decay_accrue_collect2"))
        {
            return GPGSIds.achievement_decay_accrue_collect2;
        }
        if (id.Equals("decay_accrue_collect3"))
        {
            return GPGSIds.achievement_decay_accrue_collect3;
        }
        return string.Empty;
    }
}

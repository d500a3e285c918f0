// Google Play Games plugin stand-in (GPGSIds): the generated resource ids the game reports to.
public static class GPGSIds
{
	// The total-star leaderboard: the same id GameStartManager loads its friends' scores from.
	public const string leaderboard_rank_totalstar = "CgkI2tK1y_YHEAIQBw";

	public const string achievement_star_accrue_collect1 = "achievement_star_accrue_collect1";
	public const string achievement_star_accrue_collect2 = "achievement_star_accrue_collect2";
	public const string achievement_star_accrue_collect3 = "achievement_star_accrue_collect3";
	public const string achievement_dwarf_accrue_collect1 = "achievement_dwarf_accrue_collect1";
	public const string achievement_dwarf_accrue_collect2 = "achievement_dwarf_accrue_collect2";
	public const string achievement_dwarf_accrue_collect3 = "achievement_dwarf_accrue_collect3";
	public const string achievement_decay_accrue_collect1 = "achievement_decay_accrue_collect1";
	public const string achievement_decay_accrue_collect2 = "achievement_decay_accrue_collect2";
	public const string achievement_decay_accrue_collect3 = "achievement_decay_accrue_collect3";
}

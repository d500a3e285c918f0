/*
 * Comparers for Buddy lists: Sort_Buddy_Stage orders by ascending stage, Sort_Buddy_Score by
 * descending total_star_count, highest first.
 */
using System.Collections;
using System.Collections.Generic;

namespace IBuddySort
{
	public class Sort_Buddy_Stage : IComparer<Buddy>
	{
		public int Compare( Buddy x, Buddy y) {
			if (x.stage > y.stage) {
				return 1;
			}
			if (x.stage < y.stage) {
				return -1;
			}
			return 0;
		}
	}
	public class Sort_Buddy_Score : IComparer<Buddy>
	{
		public int Compare( Buddy x, Buddy y) {
			if (x.total_star_count > y.total_star_count) {
				return -1;
			}
			if (x.total_star_count < y.total_star_count) {
				return +1;
			}
			return 0;
		}
	}
}

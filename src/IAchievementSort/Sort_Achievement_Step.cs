/*
 * Orders AchievementExData by ascending step; equal steps compare as 0.
 */
using System.Collections;
using System.Collections.Generic;

namespace IAchievementSort
{
	public class Sort_Achievement_Step : IComparer<AchievementExData>
	{
		public int Compare( AchievementExData x, AchievementExData y) {
			if (x.step > y.step) {
				return 1;
			}
			if (x.step < y.step) {
				return -1;
			}
			return 0;
		}
	}
}

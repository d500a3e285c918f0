/*
 * Holds per-stage try counters and two timestamps, and round-trips them through a seven-field '|'
 * separated string. ToString writes the fields in the same order and date pattern that
 * SetTrackerStageData reads.
 */
using UnityEngine;
using System;

public class TrackerStageData
{
	public Int32 cur_success_cnt;
	public Int32 cur_fail_cnt;
	public Int32 cur_fail_cnt_before_success;
	public Int32 total_success_cnt;
	public Int32 total_fail_cnt;
	public DateTime first_try_date;
	public DateTime first_success_date;
	
	public TrackerStageData()
	{
		cur_success_cnt = 0;
		cur_fail_cnt = 0;
		cur_fail_cnt_before_success = 0;
		total_success_cnt = 0;
		total_fail_cnt = 0;
		// Both dates default to construction time until parsed data overwrites them.
		first_try_date = DateTime.Now;
		first_success_date = DateTime.Now;
	}
	
	public bool SetTrackerStageData(String data)
	{
		String[] stageData = data.Split('|');
		
		// With fewer than seven fields nothing is changed and false is returned; any fields after
		// the seventh are ignored. A bad number or date throws, possibly after earlier fields were
		// already assigned.
		if(stageData.Length < 7){
			return false;
		}
		else
		{
			cur_success_cnt = Convert.ToInt32(stageData[0]);
			cur_fail_cnt = Convert.ToInt32(stageData[1]);
			cur_fail_cnt_before_success = Convert.ToInt32(stageData[2]);
			total_success_cnt = Convert.ToInt32(stageData[3]);
			total_fail_cnt = Convert.ToInt32(stageData[4]);
			first_try_date = DateTime.ParseExact(stageData[5], "yyyy.MM.dd hh:mm:ss", null);
			first_success_date = DateTime.ParseExact(stageData[6], "yyyy.MM.dd hh:mm:ss", null);
			return true;
		}
	}
	
	public override string ToString()
	{
		// For example, counts 3, 1, 0, 5, 2 give "3|1|0|5|2|" followed by the two formatted dates.
		return cur_success_cnt.ToString() + "|" +
			   cur_fail_cnt.ToString() + "|" +
			   cur_fail_cnt_before_success.ToString() + "|" +
			   total_success_cnt.ToString() + "|" +
			   total_fail_cnt.ToString() + "|" +
			   first_try_date.ToString("yyyy.MM.dd hh:mm:ss") + "|" +
			   first_success_date.ToString("yyyy.MM.dd hh:mm:ss");
	}
}

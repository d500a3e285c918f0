using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

/// <summary>
/// Persists per-episode fail counts and the current tier; the tier indexes into each stage's
/// five-value tier list.
/// </summary>
public class BalanceAutomationManager : SceneSingleton<BalanceAutomationManager>
{
	// 에피소드 실패 횟수 파일 이름
	private string episodeFailCountFileName;
	// 현재 밸런스 티어 파일 이름
	private string currentTierFileName;
	// 에피소드 실패 횟수 딕션너리
	private Dictionary<int, int> dicEpisodeFailCount;
	// 스테이지에 따른 밸런스 데이터 dic
	Dictionary<int, MapBalanceTierData> mapBalanceTierDataDic;
	// 에피소드에 따른 티어 조건 dic
	Dictionary<int, MapBalanceTierSelectData> mapBalanceTierSelectDataDic;

	// 세팅한 에피소드 부터 밸런스 평가 시작
	public int balanceAutomationAdjustMinEpiosdeIndex = 1;
	// 현재 티어 index(기본 밸런스는 2)
	private int currentTierIndex = 2;

	void Awake ()
	{
		// Keeps only the first instance alive across scene loads, since it holds the saved counts
		// and tier.
		BalanceAutomationManager[] objs = FindObjectsOfType<BalanceAutomationManager>();
		if (objs.Length > 1) {
			Destroy(gameObject);
			return;
		}

		GameObject.DontDestroyOnLoad(this);
		episodeFailCountFileName = "episodeFailCountFile";
		currentTierFileName = "currentTierFileName";
		dicEpisodeFailCount = new Dictionary<int, int>();
		mapBalanceTierDataDic = new Dictionary<int, MapBalanceTierData>();
		mapBalanceTierSelectDataDic = new Dictionary<int, MapBalanceTierSelectData>();

		// The loaded dictionary replaces the empty one created just above.
		dicEpisodeFailCount = Utility.loadDictionary<int, int> (episodeFailCountFileName);
		// 기존 플레이기록이 있으면 기존 티어 보여줌
		if(Utility.isValueStored(currentTierFileName)) {
			currentTierIndex = Utility.loadValue<int> (currentTierFileName);
		} else {
			currentTierIndex = 2;
		}

		balanceAutomationAdjustMinEpiosdeIndex = 1;
	}

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void OnGUI() {
	}

	// 밸런스 테이블에서 data 받아오기
	public void loadAllMapBalanceTierData(XmlNodeList _nodeList)
	{
		mapBalanceTierDataDic.Clear();
		foreach(XmlNode node in _nodeList)
		{
			MapBalanceTierData d = new MapBalanceTierData(node);
			// Add throws on a duplicate stage, so each stage may appear only once in the table.
			mapBalanceTierDataDic.Add(d.stage, d);
		}
	}

	// 밸런스 테이블에서 data 받아오기 - 현재 에피소드가 몇번째 티어 선택에 영향을 끼치는 실행 카운트 값
	public void loadAllMapBalanceTierSelectData(XmlNodeList _nodeList)
	{
		mapBalanceTierSelectDataDic.Clear();
		foreach(XmlNode node in _nodeList)
		{
			MapBalanceTierSelectData d = new MapBalanceTierSelectData(node);
			// Add throws on a duplicate episode, so each episode may appear only once in the
			// table.
			mapBalanceTierSelectDataDic.Add(d.episode, d);
		}
	}

	// 실패 수 추가
	public void AddFailCount(int episodeIndex)
	{
		if (dicEpisodeFailCount == null) {
			return;
		}

		// 없으면 추가
		if (!dicEpisodeFailCount.ContainsKey (episodeIndex)) {
			// Each failure is saved immediately, so counts survive a restart.
			dicEpisodeFailCount.Add (episodeIndex, 1);
		}
		// 있으면 추가
		else {
			int cnt = dicEpisodeFailCount [episodeIndex];
			dicEpisodeFailCount [episodeIndex] = (cnt + 1);
		}

		// 로컬 저장
		Utility.saveDictionary<int, int> (episodeFailCountFileName, dicEpisodeFailCount);
	}


	// 현재 티어를 리셋한다.
	public void ResetTier(int newEpisodeIndex)
	{
		// 에피소드(오션월드1-1=에피소드1)

		// 일은 최소 에피소드만 현재 에피소드 인덱스
		int episode = newEpisodeIndex - 1;
		// The finished episode is one less than the new index; episodes below the minimum never
		// move the tier.
		if (episode < balanceAutomationAdjustMinEpiosdeIndex) {
			return;
		}



		// Thresholds are looked up by the new episode number while failures are read for the
		// finished one.
		MapBalanceTierSelectData tierSelectData = GetTierSelectData (episode + 1);
		if (tierSelectData == null) {
			return;
		}

		// 실패 횟수 구한다.
		int failCount = GetFailCount (episode);

		// 조건에 맞게 티어를 올리거나 내린다.
		if(failCount < tierSelectData.failCountLow) {
			// Tier moves at most one step per call and stays within 0..4.
			currentTierIndex++;
			if(currentTierIndex > 4) {
				currentTierIndex = 4;
			}
		} else if(failCount > tierSelectData.failCountHigh) {
			currentTierIndex--;
			if(currentTierIndex < 0) {
				currentTierIndex = 0;
			}
		}

		// 티어 저장
		Utility.saveValue<int> (currentTierFileName, currentTierIndex);

	}

	// episodeIndex: 현재 에피소드 인덱스
	public int GetFailCount(int episodeIndex)
	{
		// -1 means no recorded failures for this episode.
		if (dicEpisodeFailCount == null) {
			return -1;
		}

		if (!dicEpisodeFailCount.ContainsKey (episodeIndex)) {
			return -1;
		}

		return dicEpisodeFailCount[episodeIndex];
	}

	// episodeIndex: 현재 에피소드 인덱스
	// count: 설정한 실패 카운트
	public void SetFailCount(int episodeIndex, int count)
	{
		// Unlike AddFailCount, this change is kept in memory only and not saved.
		if (dicEpisodeFailCount == null) {
			return;
		}
		
		if (!dicEpisodeFailCount.ContainsKey (episodeIndex)) {
			dicEpisodeFailCount.Add (episodeIndex, count);
		} else {
			dicEpisodeFailCount[episodeIndex] = count;
		}
	}

	// 현재 밸런스 티어 설정 값을 받아온다.
	// _stage는 실제 스테이지 index
	public int GetTierBalanceData(int stage)
	{

		// missing file의 경우 -1로 리턴
		if (currentTierIndex == -1) {
			return -1;
		}

		if (!mapBalanceTierDataDic.ContainsKey (stage)) {
			return -1;
		}

		MapBalanceTierData data = mapBalanceTierDataDic [stage];
		if (data == null) {
			return -1;
		}

		List<int> tierDataList = data.tierList;
		// Returns -1 when the current tier has no entry in this stage's list.
		if (tierDataList.Count <= currentTierIndex) {
			return -1;
		}

		return tierDataList [currentTierIndex];
	}

	// 설정 에피소드에 따른 티어 선택 데이터 값을 받아온다.
	public MapBalanceTierSelectData GetTierSelectData(int episodeNumber)
	{
		if (mapBalanceTierSelectDataDic == null) {
			return null;
		}

		if (!mapBalanceTierSelectDataDic.ContainsKey (episodeNumber)) {
			return null;
		}

		return mapBalanceTierSelectDataDic [episodeNumber];
	}


	// 저장 객체가 없는경우 반대로 값을 계산해서 세팅해준다.
	public void UpdateAdjustMinEpisodeIndex()
	{
		// 저장된것이 없으면
		if(!Utility.isValueStored(currentTierFileName)) {
			// With no saved tier, evaluation starts from the chapter of the highest stage reached,
			// so earlier progress does not shift the tier.
			MapData mapData = GameDataManager.Instance.getMapData(GameDataManager.Instance.MaxReachedStageNumber -1);
			if(mapData != null) {
				balanceAutomationAdjustMinEpiosdeIndex = mapData.GetChapterNumber() -1;
			}
		}
	}

	// 티어 쿠키 포인팅 API
	public void SetTier(int tier)
	{
		// Not clamped or saved here; the value is saved only by the next ResetTier.
		currentTierIndex = tier;
	}

	public int CurrentTier
	{
		get{ return currentTierIndex;	}
	}
}

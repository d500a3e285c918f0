/*
 * Prepares the start scene's data files before the start button can be used. The files saved
 * locally by NGUITools are read first. If any file is missing, every listed file is downloaded
 * again in parallel coroutines, saved, and counted down, and the button stays disabled until all
 * downloads have finished. Background music starts once the data is ready.
 */
using UnityEngine;
using System.Collections;
using System.Text;		// encoding

public class StartSceneDataLoader : MonoBehaviour
{
	public UIButton startButton;
	public string[] dataFileNameList;
	private int loadCount;
    public AudioClip bgm;
	
    private void playBGM()
    {
        AudioSource bgmPlayer = gameObject.AddComponent<AudioSource>();
		bgmPlayer.clip = bgm;
		bgmPlayer.Play();
    }

	//////////////////////////////////////////////////////
	//	초기화
	//////////////////////////////////////////////////////
	void Start ()
	{
		// Background music is played only after data is available, either at once from the local
		// files or from dataLoadEnded.
		if (!loadSavedXMLData())
		{
			CGLog.Normal("Load Data First");
            dataLoadBegan();
		}
		else
		{
            playBGM();
		}
	}
	
	//////////////////////////////////////////////////////
	//	로컬에 저장된 XML 데이터 로드
	//////////////////////////////////////////////////////
	private bool loadSavedXMLData()
	{
		foreach (string fileName in dataFileNameList)
		{
			byte[] read = NGUITools.Load(fileName);
			
			if (read == null)
			{
				// One missing file stops the local read and makes dataLoadBegan download every
				// listed file again, including the ones already read.
				return false;
			}
			
			string byte2String = Encoding.Default.GetString(read);
			loadGameDataManagerWithSrc(fileName, byte2String);
		}
		
		return true;
	}
	
	//////////////////////////////////////////////////////
	//	리소스 로드 시작
	//////////////////////////////////////////////////////
	public void dataLoadBegan()
	{
		startButton.isEnabled = false;
		// The counter starts at the number of listed files, and each coroutine decrements it once
		// when it finishes.
		loadCount = dataFileNameList.Length;

		foreach (string fileName in dataFileNameList)
		{
			// Each file gets its own coroutine, started by method name with the file name as its
			// argument, so the downloads run at the same time.
			StartCoroutine("dataLoad", fileName);
		}
    }
	
	//////////////////////////////////////////////////////
	//	리소스 로드 종료
	//////////////////////////////////////////////////////
	void dataLoadEnded()
	{
		startButton.isEnabled = true;

        playBGM();
	}
	
	//////////////////////////////////////////////////////
	//	리소스 로드 코루틴
	//////////////////////////////////////////////////////
	private IEnumerator dataLoad(System.Object _obj)
	{
		string src = "http://mapdata.example/map/" + _obj.ToString() + ".xml"; 
		WWW url = new WWW( src );		
		yield return url;
		
		// A download counts as good only when there is no error and a non-empty body; good data is
		// saved so the next launch can read it locally.
		if (string.IsNullOrEmpty(url.error) && url.bytes != null && url.bytes.Length > 0)
		{
			loadGameDataManagerWithSrc(_obj.ToString(), url.text);
			NGUITools.Save(_obj.ToString(), url.bytes);
		}
		else
		{
			CGLog.Normal("Data Load Failed : " + _obj.ToString() + " " + url.error);
		}

		// The counter also drops when a download fails, so the start button is re-enabled even if
		// some files did not load.
		loadCount--;
		
		CGLog.Normal("" + loadCount + " / " + _obj.ToString());
		
		if (loadCount == 0)
		{
			dataLoadEnded();
		}
	}
	
	//////////////////////////////////////////////////////
	//	로드된 정보로부터 GameDataManger 설정
	//////////////////////////////////////////////////////
	private void loadGameDataManagerWithSrc(string _src, string _data)
	{
		int index = 0;

		foreach (string value in dataFileNameList)
		{
			if (value.Equals(_src))
			{
				break;
			}

			index++;
		}
	}
}

/*
 * Collects static helpers for a Unity game built on NGUI. Pixel and touch positions are turned
 * into UI units centred on the screen, using the UIRoot height and a camera that are found on
 * first use and cached in static fields shared by every coordinate helper. XML helpers read child
 * elements as numbers, booleans or strings, falling back to 0, false or "-" instead of throwing.
 * Grid helpers convert between tile rows and columns and world positions through GameManager's
 * tile size and origin, and check cells against the current map data. Values, lists and
 * dictionaries are saved as text through NGUITools, with each save method's separators matching
 * the splits in its load method, and further lookups turn enum values into colors, score and item
 * types, goal texts and analytics labels.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Holds only static members; inheriting MonoBehaviour supplies the FindObjectOfType used by the
/// cached lookups below.
/// </summary>
public class Utility : MonoBehaviour 
{
	public enum E_ANDROID_PLATFORM
	{
		PLATFORM_GOOGLEPLAY=0,
		PLATFORM_AMAZON=1,
	}
	
	private static UIRoot uiRoot;
	private static Camera mainCamera;
	
	/// <summary>
	/// Searches the scene once and caches the result; because Unity's == treats a destroyed object
	/// as null, the search runs again after the cached UIRoot is destroyed, and null comes back
	/// while none exists.
	/// </summary>
	public static UIRoot UIRoot
	{
		get
		{
			if (uiRoot == null)
			{
				uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
			}
			return uiRoot;
		}
	}
	
	/// <summary>
	/// Uses whichever Camera FindObjectOfType returns, not Camera.main, cached the same way as
	/// UIRoot; every screen conversion below depends on this camera.
	/// </summary>
	public static Camera MainCamera
	{
		get
		{
			if (mainCamera == null)
			{
				mainCamera = FindObjectOfType(typeof(Camera)) as Camera;
			}
			return mainCamera;
		}
	}
	
	/// <summary>
	/// Keeps the UIRoot's manualHeight and scales the width by the screen aspect, e.g. manualHeight
	/// 800 on a 1080x1920 screen gives width 1080*800/1920 = 450, so (450, 800).
	/// </summary>
	public static Vector2 WindowSize
	{
		get
		{
			// Without a UIRoot every size derived from this, including defaultMaxWidth and
			// WindowScaleFactor, becomes zero.
			if (UIRoot==null) return Vector2.zero;
			
			float height = UIRoot.manualHeight; 
			float width = Screen.width*height/Screen.height;
			
			return new Vector2(width, height);
		}
	}
	
	public static float defaultMaxWidth
	{
		get
		{
			// Three quarters of the UI height, e.g. 600 for a height of 800.
			return (WindowSize.y * 0.75f);
		}
	}
	
	public static float WindowScaleFactor
	{
		get
		{
			// Ratio of the UI width to a 480-unit base, e.g. 450/480 = 0.9375.
			return (WindowSize.x / 480f);
		}
	}

	//for dictionary and list serialization
	private static char itemDivider { get { return '^'; } }
	/// <summary>
	/// saveDictionary separates entries with '^' and puts ',' between key and value, and saveList
	/// separates items with ','; keys, values and items must not contain these characters or the
	/// load methods split them wrongly.
	/// </summary>
	private static char objectDivider { get { return ','; } }

	/// <summary>
	/// NGUI's current touch, when there is one, wins over the last recorded touch position; the
	/// result is in the centred UI units produced by PositionInScreen.
	/// </summary>
	public static Vector2 TouchedPosition()
	{
		Vector2 pos = UICamera.lastTouchPosition;
		
		if (UICamera.currentTouch != null)
			pos = UICamera.currentTouch.pos;
		
		Vector2 v = PositionInScreen(pos);
		
		return v;
	}

	public static MemoryStream GetMemoryStreamAt(string _path)
	{
		// A missing resource leaves txt null, so reading txt.bytes throws rather than returning an
		// empty stream.
		TextAsset txt = Resources.Load(_path, typeof(TextAsset)) as TextAsset;
		MemoryStream stream = new MemoryStream(txt.bytes);
        return stream;
	}
	
	public static MemoryStream GetMemoryStreamWithString(string _s)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(_s);
        MemoryStream stream = new MemoryStream(bytes);
        return stream;
	}
	
	public static XmlNodeList GetXmlNodeListAt(string _path, string nodeName)
	{
		TextAsset txt = Resources.Load(_path, typeof(TextAsset)) as TextAsset;
		MemoryStream stream = new MemoryStream(txt.bytes);
		return GetXmlNodeListWithStream(stream, nodeName);
	}
	
	public static XmlNodeList GetXmlNodeListWithString(string _s, string nodeName)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(_s);
        MemoryStream stream = new MemoryStream(bytes);
		
		return GetXmlNodeListWithStream(stream, nodeName);
	}
	
	public static XmlNodeList GetXmlNodeListWithStream(MemoryStream _stream, string nodeName)
	{
		// Both resolvers are set to null so that DTDs and external references named in the XML are
		// not fetched while loading.
		XmlTextReader xmlReader = new XmlTextReader (_stream);
		xmlReader.XmlResolver = null;
        XmlDocument xmlDocument = new XmlDocument ();
		xmlDocument.XmlResolver = null;
		
        xmlDocument.Load (xmlReader);
        // Matches elements with this name at any depth, in document order; an empty list comes
        // back when none match.
        XmlNodeList list = xmlDocument.GetElementsByTagName(nodeName);
		
		return list;
	}
	
	/// <summary>
	/// The viewport point (0..1) is shifted to -0.5..0.5 and scaled by WindowSize, so the screen
	/// centre gives (0, 0) and the top-right corner of a 450x800 UI gives (225, 400).
	/// </summary>
	private static Vector2 PositionInScreen(Vector2 _pos)
	{
		Vector2 returnValue = Vector2.zero;
		Vector2 winSize = WindowSize;
		
		Vector3 sPos = MainCamera.ScreenToViewportPoint(_pos);
		sPos.x = sPos.x - 0.5f;
		sPos.y = sPos.y - 0.5f;
		
		returnValue.x = winSize.x * sPos.x;
		returnValue.y = winSize.y * sPos.y;
		return returnValue;
	}
	
	/// <summary>
	/// Off iOS and Android the mouse position is the only entry; on those devices there is one
	/// entry per active touch, so the list is empty when nothing touches the screen.
	/// </summary>
	public static List<Vector2> AllTouchedPosition()
	{
		List<Vector2> returnList = new List<Vector2>();
		
		if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
		{
			Vector3 tmpPos = Input.mousePosition;
			returnList.Add(PositionInScreen(tmpPos));
			return returnList;
		}
		
		for (int i = 0 ; i < Input.touchCount ; ++i)
		{
			Vector2 position = Input.GetTouch(i).position;
			returnList.Add(PositionInScreen(position));
		}
		
		return returnList;
	}
	
	// XML PARSER
	public static int XmlParseInt(XmlNode _node, string _key)
	{
		// Reads the child element named _key; 0 is returned for a missing element or text
		// int.Parse rejects, and null arguments are also logged as errors.
		if (_node == null || _key == null) 
			{ CGLog.Error("Wrong Value"); return 0; }
		if (!XmlHasKey(_node, _key)) 
			return 0;
		
		try { return int.Parse(_node[_key].InnerText); }
		catch (System.Exception){}
		
		return 0;
	}
	
	/// <summary>
	/// Same fallbacks as XmlParseInt, returning 0.0f; float.Parse reads the text with the current
	/// culture's number format.
	/// </summary>
	public static float XmlParseFloat(XmlNode _node, string _key)
	{
		if (_node == null || _key == null) 
			{ CGLog.Error("Wrong Value"); return 0.0f; }
		if (!XmlHasKey(_node, _key)) 
			return 0.0f;
		
		try { return float.Parse(_node[_key].InnerText); }
		catch (System.Exception){}
		
		return 0.0f;
	}
	
	/// <summary>
	/// Goes through XmlParseInt, so "2" or "-1" gives true while "0" or "true" gives false, since
	/// text that is not an integer parses to 0.
	/// </summary>
	public static bool XmlParseBool(XmlNode _node, string _key)
	{
		if (_node == null || _key == null)
			{ CGLog.Error("Wrong Value"); return false; }
		if (!XmlHasKey(_node, _key)) 
			return false;
		
		int value = XmlParseInt(_node, _key);
		if (value == 0) return false;
		return true;
	}
	
	/// <summary>
	/// "-" stands for a missing value here, and isParsedStringValid treats it as invalid so callers
	/// can test the result with that method.
	/// </summary>
	public static string XmlParseString(XmlNode _node, string _key)
	{
		if (_node == null || _key == null) 
			{ return "-"; }
		string returnValue = null;
		if (!XmlHasKey(_node, _key)) 
			return "-";
		try
		{
			returnValue = _node[_key].InnerText;
			return returnValue;
		}
		catch (System.Exception)
		{
			CGLog.Warning("IN THAT KEY : "+_key+" / NODE : "+_node);
			returnValue = "-";
		}
		return returnValue;
	}
	
	/// <summary>
	/// Indexing an XmlNode by name returns its first child element with that name, or null when
	/// there is none.
	/// </summary>
	public static bool XmlHasKey(XmlNode _node, string _key)
	{
		if (_node == null || _key == null) 
			return false;
		if (_node[_key] == null)
			return false;
		return true;
	}
	
	//GENERAL FUNCTIONS
	public static bool isParsedStringValid(string _value)
	{
		// Rejects null, empty text and the "-" placeholder that XmlParseString returns for missing
		// keys.
		if (_value == null) return false;
		if (_value.Equals(string.Empty)) return false;
		if (_value.Equals("-")) return false;
		return true;
	}
	
	/// <summary>
	/// Lays the characters out column by column, starting at the last column and moving left, each
	/// column filled from row 0 up; for "abcdef" with 2 rows and 3 columns, "ab" lands at indexes
	/// 4-5, "cd" at 2-3 and "ef" at 0-1, giving "efcdab". Returns null for the "-" placeholder.
	/// </summary>
	public static char[] CharListFromString(string _s, int _row, int _col)
	{
		if (_s.Equals("-")) return null;
		
		char[] result = new char[_s.Length];
		int curr_row = 0;
		int curr_col = _col - 1;
		for (int i = 0 ; i < _s.Length ; ++i)
		{
			int index = curr_col * _row + curr_row;
			char c = _s.ToCharArray()[i];
			// The result is only as long as _s, so positions beyond it are dropped; once the
			// column reaches 0 it stays there, and further characters overwrite that column.
			if (index < _s.Length)
				result[index] = c;
			
			curr_row ++;
			if (curr_row >= _row)
			{
				curr_row = 0;
				curr_col --;
				if (curr_col < 0) curr_col = 0;
			}
		}
		return result;
	}

	/// <summary>
	/// Parses "row,col[,id];..." into coordinates, with id 0 when it is absent or not an integer,
	/// e.g. "1,2;3,4,7" gives (1, 2, id 0) and (3, 4, id 7). Returns empty for "-".
	/// </summary>
	public static List<StCoordData> CoordDataListFromString(string _s)
	{
		List<StCoordData> returnValue = new List<StCoordData>();
		if (_s.Equals("-")) return returnValue;
		
		string[] splitString = _s.Split(';');
		foreach (string coordString in splitString)
		{
			string[] splitComponent = coordString.Split(',');
			int x = -1;
			int y = -1;
			int index = 0;
			try { index = int.Parse(splitComponent[2]); }
			catch (Exception) { index = 0; }
			// One missing, non-numeric or negative row or column discards the whole list, not just
			// that entry; a trailing ';' produces an empty entry and so also empties the result.
			if (!int.TryParse(splitComponent[0], out x) || x < 0 ||
				!int.TryParse(splitComponent[1], out y) || y < 0)
			{
				returnValue.Clear();
				return returnValue;
			}
			StCoordData coord = new StCoordData();
			coord.row = x;
			coord.col = y;
			coord.id = index;
			returnValue.Add(coord);
		}
		return returnValue;
	}
	
	/// <summary>
	/// Turns comma-separated integers into values of enum T and skips items that are not integers,
	/// so "1,x,3" yields the members for 1 and 3; Enum.ToObject also accepts numbers that name no
	/// member.
	/// </summary>
	public static List<T> EnumListFromString<T>(string _data)
	{
		List<T> returnValue = new List<T>();
		string[] splitedDatas = _data.Split(',');
		foreach (string dat in splitedDatas)
		{
			int index = 0;
			if (int.TryParse(dat, out index))
			{
				T enumData = (T)Enum.ToObject(typeof(T), index);
				returnValue.Add(enumData);
			}
		}
		return returnValue;
	}
	
	/// <summary>
	/// The offset from the tile area is divided by the tile size and truncated toward zero, so an
	/// offset of (130, 70) with 60x60 tiles gives (2, 1), and a small negative offset such as -30
	/// also gives 0.
	/// </summary>
	public static Vector2 RowNCol(Vector3 _pos)
	{
		Vector3 pos = _pos - GameManager.Instance.getTileAreaPosition();
		Vector3 tileSize = GameManager.Instance.GetTileSize();
		
		float x = pos.x / tileSize.x;
		float y = pos.y / tileSize.y;
		
		int retX = (int)(pos.x / tileSize.x);
		int retY = (int)(pos.y / tileSize.y);
		
		return new Vector2(retX, retY);
	}
	
	/// <summary>
	/// Casts a physics ray from MainCamera through the mouse position and returns the Tile on the
	/// first collider hit; null comes back when nothing is hit or the hit collider has no Tile.
	/// </summary>
	public static Tile GetTileOnRayCastHit()
	{
		RaycastHit hit;
		Ray ray = MainCamera.ScreenPointToRay(Input.mousePosition);
		if (Physics.Raycast(ray, out hit))
        {
			Debug.Log(hit.collider.name);
			Tile tile = hit.collider.GetComponent<Tile>();
            return tile;
        }
		return null;
	}
	
	/// <summary>
	/// Starts from GetTileStartPosition and adds row times the x tile size and col times the y tile
	/// size, e.g. row 2, col 1 with 60x60 tiles adds (120, 60); z is forced to 0.
	/// </summary>
	public static Vector3 PositionWithRowNCol(int _row, int _col)
	{
		Vector3 tileStartPosition = GameManager.Instance.GetTileStartPosition();
		Vector3 tileSize = GameManager.Instance.GetTileSize();
		
		tileStartPosition.x += (_row * tileSize.x);
		tileStartPosition.y += (_col * tileSize.y);
		tileStartPosition.z = 0;
		
		return tileStartPosition;
	}
	
	/// <summary>
	/// Same mapping as the int overload, with row in x and col in y; fractional values are not
	/// rounded.
	/// </summary>
	public static Vector3 PositionWithRowNCol(Vector2 _rowNCol)
	{
		Vector3 tileStartPosition = GameManager.Instance.GetTileStartPosition();
		Vector3 tileSize = GameManager.Instance.GetTileSize();
		
		Debug.Log("tileStartPosition : " + tileStartPosition+" , tileSize : "+tileSize);
		tileStartPosition.x += (_rowNCol.x * tileSize.x);
		tileStartPosition.y += (_rowNCol.y * tileSize.y);
		tileStartPosition.z = 0;
		return tileStartPosition;
	}
	
	/// <summary>
	/// Random.Range with int bounds excludes the maximum, so the result lies in 0.._row-1 and
	/// 0.._col-1; non-positive sizes give (0, 0).
	/// </summary>
	public static Vector2 RandomRowNCol(int _row, int _col)
	{
		if (_row <= 0 || _col <= 0) return Vector2.zero;
		
		int randomX = UnityEngine.Random.Range(0, _row);
		int randomY = UnityEngine.Random.Range(0, _col);
		Vector2 pos = new Vector2(randomX, randomY);
		
		return pos;
	}
	
	public static Vector3 RandomPosition(int _row, int _col)
	{
		Vector2 rPos = RandomRowNCol(_row, _col);
		return PositionWithRowNCol(rPos);
	}

    /// <summary>
    /// Checks in the default mode, with _isAllTile false.
    /// </summary>
    public static bool IsTileExist(int _row, int _col)
    { return IsTileExist(_row, _col, false); }
	/// <summary>
	/// The map stores tile types in one list indexed column by column: cell (row, col) sits at col
	/// * rowCount + row, so with 9 rows cell (2, 3) is index 29. Out-of-range rows or columns
	/// return false before the list is read.
	/// </summary>
	public static bool IsTileExist(int _row, int _col, bool _isAllTile)
	{
		MapData mData = GameManager.mapData;
		if (mData == null){ CGLog.Error("MAPDATA DOESN'T EXIST"); return false;}
		
		List<ETileType> list = mData.getTileDataList();
		int _index = _col*GameManager.mapData.getRow()+_row;

		if (_row >= mData.getRow() || _row < 0 || _col >= mData.getCol() || _col < 0)
		{
			return false;
		}
		// In all-tile mode only negative tile types other than EmptyOnStart count as missing.
		if (_isAllTile)
		{
            if (((int)list[_index] < 0 && list[_index] != ETileType.EmptyOnStart))
			{return false;}
			return true;
		}
		if ((int)list[_index] != 0 && list[_index] != ETileType.EmptyOnStart && (int)list[_index] < 2 &&
			(int)list[_index] > 15 && (int)list[_index] < 23 && (int)list[_index] > 31) return false;
		return true;
	}
	
	/// <summary>
	/// Converts the world position to a cell with RowNCol and checks that cell in the default mode.
	/// </summary>
	public static bool IsTileExist(Vector3 _pos)
	{
		Vector3 realPosition = RowNCol(_pos);
		return IsTileExist((int)realPosition.x, (int)realPosition.y);
	}
	
	/// <summary>
	/// Reads text written by saveDictionary and parses each "key,value" entry with parseValue;
	/// returns an empty dictionary when nothing is stored.
	/// </summary>
	public static System.Collections.Generic.Dictionary<TKey, TValue> loadDictionary<TKey, TValue>(string _path)
	{		
		System.Collections.Generic.Dictionary<TKey, TValue> dictionary
			= new System.Collections.Generic.Dictionary<TKey, TValue>();
		
		string temp = loadString(_path);
		if (temp == null){ CGLog.Normal("LOADING DIC / CANNOT LOAD FROM "+_path); return dictionary;}
		
		string[] items = temp.Split(itemDivider);
		foreach (string item in items)
		{
			string[] keyNValue = item.Split(objectDivider);
			// Entries with an empty key, such as the one after the trailing '^', are skipped; a
			// repeated key makes Dictionary.Add throw, and a parse failure reaches the caller.
			if (!string.IsNullOrEmpty(keyNValue[0]) && !string.IsNullOrEmpty(keyNValue[1]))
			{
				TKey key = parseValue<TKey>(keyNValue[0]);
				TValue value = parseValue<TValue>(keyNValue[1]);
				dictionary.Add(key, value);
			}
		}
		
		return dictionary;
	}
	
	/// <summary>
	/// Writes each pair as key, ',', value, '^' using ToString, in the dictionary's enumeration
	/// order, so {1:"a", 2:"b"} can become "1,a^2,b^".
	/// </summary>
	public static bool saveDictionary<TKey, TValue>(string _path, System.Collections.Generic.Dictionary<TKey, TValue> _dic)
	{
		string savingString = string.Empty;
		foreach (TKey key in _dic.Keys)
		{
			TValue value = _dic[key];
			savingString += key.ToString()+objectDivider.ToString()+value.ToString()+itemDivider.ToString();
		}
		
		return saveString(_path, savingString);
	}

	/// <summary>
	/// Splits the stored text on ',' and parses each non-empty item; an item that fails to parse is
	/// logged and left out instead of aborting the load.
	/// </summary>
	public static List<T> loadList<T>(string _path)
	{
		List<T> list = new List<T>();
		
		string temp = loadString(_path);
		if (temp == null) return list;
		
		string[] items = temp.Split(objectDivider);
		foreach (string item in items)
		{
			if (!string.IsNullOrEmpty(item))
			{
				T value = default(T);
				try
				{
					value = parseValue<T>(item);
					list.Add(value);
				}
				catch (Exception E)
				{
					CGLog.Warning(E+": NO "+item+" IS THERE");
				}
			}
		}
		
		return list;
	}
	
	/// <summary>
	/// Writes every item followed by ',', e.g. [3, 5] becomes "3,5,"; loadList skips the empty
	/// piece after the final comma.
	/// </summary>
	public static bool saveList<T>(string _path, List<T> _list)
	{
		string savingString = string.Empty;
		foreach (T value in _list)
		{
			savingString += value.ToString()+objectDivider.ToString();
		}
		
		return saveString(_path, savingString);
	}

	//USE WHEN DATA IS SAVED IN FILE
	private static string loadString(string _path)
	{
		byte[] loadedData = NGUITools.Load(_path);
		
		// Null means nothing could be loaded; loadDictionary, loadList, isValueStored and
		// loadValue all read it as "nothing stored".
		if (_path == null || loadedData == null) return null;
		
		string returnString = System.Text.Encoding.Default.GetString(loadedData);
		return returnString;
	}

	//USE WHEN DATA IS SAVED AT PREFERENCE
	private static string loadStringFromPref(string _key)
	{
		// Looks in PlayerPrefs instead of a file; a missing key gives null, as loadString does.
		if (_key == null) return null;
		if (!PlayerPrefs.HasKey(_key)) return null;
		
		string returnValue = PlayerPrefs.GetString(_key);
		
		return returnValue;
	}

	/// <summary>
	/// A null path returns false without touching storage; a null _value, as sent by
	/// resetSavedData, reaches NGUITools.Save as null bytes, and any other text is stored as UTF-8.
	/// </summary>
	private static bool saveString(string _path, string _value)
	{
		if (_path == null) return false;
		
		byte[] binary=null;
        
		if (_value != null)
        { binary = System.Text.Encoding.UTF8.GetBytes(_value); }
		
		return NGUITools.Save(_path, binary);
	}
	
	/// <summary>
	/// Stores the text in PlayerPrefs; only a null key is rejected.
	/// </summary>
	private static bool saveStringToPref(string _key, string _value)
	{
		if (_key == null) return false;
		
		PlayerPrefs.SetString(_key, _value);
		return true;
	}

	public static bool isValueStored(string _path)
	{
		string savedString = loadString(_path);
		if (savedString == null) return false;
		return true;
	}

	/// <summary>
	/// Returns default(T) when nothing is stored, so for int a stored 0 and missing data both read
	/// as 0.
	/// </summary>
	public static T loadValue<T>(string _path)
	{
		string savedString = loadString(_path);
		if (savedString == null) return default(T);
		
		return parseValue<T>(savedString);
	}

	/// <summary>
	/// Stores _value.ToString(), so loadValue reads it back only if parseValue can convert that
	/// text to T, as with numbers, strings and enum names.
	/// </summary>
	public static bool saveValue<T>(string _path, T _value)
	{
		string savingString = _value.ToString();
		
		return saveString(_path, savingString);
	}

	/// <summary>
	/// Null or empty text gives default(T); enums are parsed from a member name or number with
	/// Enum.Parse, other types through Convert.ChangeType, which throws when the text does not fit
	/// T, e.g. "abc" as int.
	/// </summary>
	private static T parseValue<T>(string _s)
	{
		Type returnType = typeof(T);
		if (string.IsNullOrEmpty(_s)) return default(T);
		if (returnType.IsEnum)
			return (T)Enum.Parse(returnType, _s);
		
		return (T)Convert.ChangeType(_s, typeof(T));
	}

	/// <summary>
	/// Clears stored data by saving a null value through saveString.
	/// </summary>
	public static bool resetSavedData(string _path)
	{
		return saveString(_path, null);
	}

	/// <summary>
	/// Only the listed bomb and lizard types map to other score types; every other tile type scores
	/// as Match3.
	/// </summary>
	public static EScoreAddType scoreTypeWithTileType(ETileType _type)
	{
		EScoreAddType returnType = EScoreAddType.Match3;
		switch (_type)
		{
		case ETileType.Bomb_M4: returnType = EScoreAddType.Match4; break;
		case ETileType.Bomb_M5: returnType = EScoreAddType.Match5; break;
		case ETileType.Bomb_M6: returnType = EScoreAddType.Match6; break;
		
		case ETileType.Lizard: returnType = EScoreAddType.Make_Lizard; break;
		case ETileType.EggLizard: returnType = EScoreAddType.Make_EggLizard; break;
		}
		return returnType;
	}

	/// <summary>
	/// Formats seconds as minutes and zero-padded seconds, e.g. 125 becomes "2:05" and 600 becomes
	/// "10:00".
	/// </summary>
	public static string SecondString(int _second)
	{
		int min = _second/60;
		int sec = _second%60;
		string retString = min.ToString()+":";
		if (sec < 10) retString += "0";
		retString += sec.ToString();
		
		return retString;
	}

	public static ETileType FindCombineType(Tile _target, Tile _aiming)
	{
		// Comparing a tile with itself gives Normal before either tile type is read.
		if (_target == _aiming) return ETileType.Normal;
		
		ETileType aimingType = _aiming.getTileType();
		ETileType targetType = _target.getTileType();
		
		ETileType returnType = ETileType.Normal;
		
		if ((int)aimingType>16 && (int)aimingType<15)
			returnType = aimingType;
		
		return returnType;
	}

	/// <summary>
	/// Item types are numbered per kind: kind 0 maps index n to n, InGame to 100 + n, and AfterGame
	/// to 115 whatever the index, while any other kind gives -1 cast to EItemType; InGame index 3
	/// gives 103.
	/// </summary>
	public static EItemType FindItemType(int _index, EItemKindType _kindType)
	{
		int typeValue = -1;
		if ((int)_kindType == 0)
			typeValue = -1+_index+1;
		else if (_kindType == EItemKindType.InGame)
			typeValue = 99+_index+1;
		else if (_kindType == EItemKindType.AfterGame)
			typeValue = 115;
		
		EItemType returnType = (EItemType)typeValue;
		
		return returnType;
	}
	
	/// <summary>
	/// Reverses FindItemType: InGame type 103 gives index 3, AfterGame gives 0, and an unknown kind
	/// gives -1.
	/// </summary>
	public static int FindItemIndex(EItemKindType _kindType, EItemType type)
	{
		if ((int)_kindType == 0)
			return ((int)type - (-1) - 1);
		else if (_kindType == EItemKindType.InGame)
			return ((int)type - 99 - 1);
		else if (_kindType == EItemKindType.AfterGame)
			return ((int)type - 115);
		return -1;
	}

	public static Color bgColor(EGameSuccessType _type)
	{
		// Channels are written on a 0-255 scale and divided by 255 at the end, so GatherMarble
		// (21, 206, 0) becomes about (0.08, 0.81, 0); alpha starts at 255 to end at 1, and a type
		// with no case stays black.
		Color returnValue = new Color(0,0,0,255);
		switch (_type)
		{
		case EGameSuccessType.GatherMarble:
			returnValue.r = 21;
			returnValue.g = 206;
			returnValue.b = 0;
			break;
		case EGameSuccessType.OverScore:
			returnValue.r = 203;
			returnValue.g = 22;
			returnValue.b = 255;
			break;
		case EGameSuccessType.RemoveShadow:
			returnValue.r = 0;
			returnValue.g = 159;
			returnValue.b = 232;
			break;
		case EGameSuccessType.ShootDwarf:
			returnValue.r = 244;
			returnValue.g = 160;
			returnValue.b = 0;
			break;
		}
		returnValue /= 255f;
		
		return returnValue;
	}
	
	/// <summary>
	/// Values 0 to 5 and 7 have their own colors; every other value, including 6, is grey at
	/// 125/255, about 0.49.
	/// </summary>
	public static Color blockColor(ETileColor _color)
	{
		Color returnValue = Color.black;
		switch ((int)_color)
		{
		case 0:
			returnValue.r = 255;
			returnValue.g = 0;
			returnValue.b = 0;
			break;
			
		case 1:
			returnValue.r = 0;
			returnValue.g = 246;
			returnValue.b = 0;
			break;
			
		case 2:
			returnValue.r = 0;
			returnValue.g = 185;
			returnValue.b = 255;
			break;
			
		case 3:
			returnValue.r = 255;
			returnValue.g = 216;
			returnValue.b = 0;
			break;
			
		case 4:
			returnValue.r = 255;
			returnValue.g = 129;
			returnValue.b = 0;
			break;
			
		case 5:
			returnValue.r = 222;
			returnValue.g = 61;
			returnValue.b = 255;
			break;
			
		case 7:
			returnValue.r = 230;
			returnValue.g = 230;
			returnValue.b = 230;
			break;
			
		default:
			returnValue.r = 125;
			returnValue.g = 125;
			returnValue.b = 125;
			break;
		}
		returnValue /= 255f;
		// Color.black starts with alpha 1, which the division by 255 shrinks to about 0.004, so
		// alpha is reset to 1 afterwards.
		returnValue.a = 1f;
		return returnValue;
	}
	
	/// <summary>
	/// Picks a goal or failure text for the success type; a type without a case keeps "ERROR".
	/// </summary>
	public static string modeString(MapData _mData, EGameSuccessType _otherSuccessType, bool _isSucceeded, bool _gamePlayed)
	{
		EGameSuccessType typeToCheck = _otherSuccessType;
		string returnString = "ERROR";
		
		switch (typeToCheck)
		{
		case EGameSuccessType.OverScore:
			int star = 1;
			// Before play the score target for one star is shown; after play it is the target for
			// the star count the current score reaches, substituted for "##".
			if (_gamePlayed) star = _mData.starCount(GameManager.Instance.getScore());
			int score = _mData.getScoreLimit(star);
			if (!_isSucceeded)
				returnString = Localization.Get("failed_score");
			else
				returnString = Localization.Get("target_score").Replace("##",score.ToString());
			
			break;
		case EGameSuccessType.RemoveShadow:
			if (_isSucceeded)
				returnString = Localization.Get("target_shadow");
			else
				returnString = lineChangeConvertedString(Localization.Get("failed_shadow"));
			break;
		case EGameSuccessType.GatherMarble:
			if (_isSucceeded)
				returnString = "Coming Soon!";
			else
				returnString = "Coming Soon!";
			break;
		case EGameSuccessType.ShootDwarf:
			if (_isSucceeded)
				returnString = Localization.Get("target_dwarf");
			else
				returnString = Localization.Get("failed_dwarf");
			break;

		case EGameSuccessType.AchieveMission:
			if (_isSucceeded)
				returnString = Localization.Get("target_mission");
			else
				returnString = Localization.Get("failed_mission");
			break;
		
		case EGameSuccessType.BreakMirror:
			if (_isSucceeded)
				returnString = "Break mirrors";
			else
				returnString = "Mirrors left";
			break;

		case EGameSuccessType.CollectSomething:
			if (_isSucceeded)
				returnString = Localization.Get("target_collection");
			else
				returnString = Localization.Get("failed_collection");
			break;

		case EGameSuccessType.MakeExplosiveBomb:
			if (_isSucceeded)
				returnString = Localization.Get("target_makebomb");
			else
				returnString = Localization.Get("failed_makebomb");
			break;
		}
		// Boss maps (bossID >= 0) add a boss line to success texts but replace failure texts
		// entirely with the boss failure text.
		if (_mData.bossID >= 0)
		{
			if (_isSucceeded)
				returnString += "\n"+Localization.Get("target_boss_suffix");
			else
				returnString = returnString = Localization.Get("failed_boss");
		}
		
		// Localized texts mark line breaks with '/', converted here once the text is final.
		returnString = lineChangeConvertedString(returnString);
		return returnString;
	}
	
	public static string modeString(MapData _mData, bool _isSucceeded, bool _gamePlayed)
	{
		// Uses the map's first success type.
		return modeString(_mData, _mData.firstSuccessType, _isSucceeded, _gamePlayed);
	}

	/// <summary>
	/// When _isOnMapScene is false the id is the current map's 1-based index; otherwise it is one
	/// past the highest reached stage.
	/// </summary>
	public static int mapIDForLog(bool _isOnMapScene)
	{
		if (!_isOnMapScene)
			return GameManager.mapData.GetIndex()+1;
		else
			return GameDataManager.Instance.MaxReachedStageNumber + 1;
	}

	public static int mapIDForLog(EItemType _type)
	{
		// Item types 100 to 106 pass false and so log the current map's index; all other types log
		// one past the highest reached stage.
		bool isMap = !((int)_type > 99 && (int)_type < 107);
		return mapIDForLog(isMap);
	}

	/// <summary>
	/// Returns a unit step: Up (0, 1), Left (-1, 0), Right (1, 0), and any other direction (0, -1).
	/// </summary>
	public static void setGravityValue(EGravityDirection _dir, out int _xValue, out int _yValue)
	{
		int xV = 0;
		int yV = 0;
		switch (_dir)
		{
		case EGravityDirection.Up:
			yV = 1;
			break;
		case EGravityDirection.Left:
			xV = -1;
			break;
		case EGravityDirection.Right:
			xV = 1;
			break;
		default:
			yV = -1;
			break;
		}
		_xValue = xV;
		_yValue = yV;
	}
	
	public static string lineChangeConvertedString(string _origin)
	{
		// "Clear/all" becomes two lines; a null string throws here.
		string changedString = _origin.Replace("/", "\n");
		return changedString;
	}

	public static void GetMapGuide(int chapter, ref string bgTextureName, ref List<Vector3> positionList)
	{
		string path = string.Empty;
		// Scenes whose name contains "web" read "MapGuide/w_guide_<chapter>", others
		// "MapGuide/guide_<chapter>".
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("web"))
			path = "MapGuide/w_guide_";
		else
			path = "MapGuide/guide_";

		TextAsset txtAsset = Resources.Load<TextAsset>(path + chapter);
        
		// A missing asset returns with both ref arguments unchanged.
		if (txtAsset == null)
		{
			return;
		}
		string totalString = txtAsset.text;
		
		if (totalString == null) return;
		// The first line is the background texture name and the second holds "x,y;x,y" points,
		// each appended at z = -10 to the caller's list; later lines are ignored.
		string[] totalStrSplit = totalString.Split('\n');
		bgTextureName = totalStrSplit[0];
		string[] posStrings = totalStrSplit[1].Split(';');
		foreach (string posStr in posStrings)
		{
			string[] tmpStr = posStr.Split(',');
			float xV = Convert.ToSingle(tmpStr[0]);
			float yV = Convert.ToSingle(tmpStr[1]);
			Vector3 pos = new Vector3(xV, yV, -10);
			positionList.Add(pos);
		}
	}

	public static bool isTablet
	{
		get
		{
			// Counts a device as a tablet when DisplayMetricsAndroid reports a diagonal of 6.8
			// inches or more.
			if (DisplayMetricsAndroid.Inches >= 6.8f)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}

	public static bool ANDROID_GOOGLE_PLAY
	{
		get
		{
			return mAndroidPlatform == E_ANDROID_PLATFORM.PLATFORM_GOOGLEPLAY;
		}
	}

	public static bool ANDROID_AMAZON
	{
		get
		{
			return mAndroidPlatform == E_ANDROID_PLATFORM.PLATFORM_AMAZON;
		}
	}
	/// <summary>
	/// Starts at 0, which is PLATFORM_GOOGLEPLAY.
	/// </summary>
	private static E_ANDROID_PLATFORM mAndroidPlatform = 0;

	/// <summary>
	/// Groups stages into bands of 50 with the upper bound inclusive, so 50 is "Stage 1-50" and 51
	/// is "Stage 51-100"; stages of 0 or below, or above 1000, get the bare "Stage " label.
	/// </summary>
	public static string FiveRocksCategory(int stage)
	{
		string category="Stage ";

		if (stage>0 && stage <=50)
		{
			category="Stage 1-50";
		}
		else if (stage>50 && stage <=100)
		{
			category="Stage 51-100";
		}
		else if (stage>100 && stage <=150)
		{
			category="Stage 101-150";
		}
		else if (stage>150 && stage <=200)
		{
			category="Stage 151-200";
		}
		else if (stage>200 && stage <=250)
		{
			category="Stage 201-250";
		}
		else if (stage>250 && stage <=300)
		{
			category="Stage 251-300";
		}
		else if (stage>300 && stage <=350)
		{
			category="Stage 301-350";
		}
		else if (stage>350 && stage <=400)
		{
			category="Stage 351-400";
		}
		else if (stage>400 && stage <=450)
		{
			category="Stage 401-450";
		}
		else if (stage>450 && stage <=500)
		{
			category="Stage 451-500";
		}
		else if (stage>500 && stage <=550)
		{
			category="Stage 500-550";
		}
		else if (stage>550 && stage <=600)
		{
			category="Stage 551-600";
		}
		else if (stage>600 && stage <=650)
		{
			category="Stage 600-650";
		}
		else if (stage>650 && stage <=700)
		{
			category="Stage 650-700";
		}
		else if (stage>700 && stage <=750)
		{
			category="Stage 700-750";
		}
		else if (stage>750 && stage <=800)
		{
			category="Stage 750-800";
		}
		else if (stage>800 && stage <=850)
		{
			category="Stage 800-850";
		}
		else if (stage>850 && stage <=900)
		{
			category="Stage 850-900";
		}
		else if (stage>900 && stage <=950)
		{
			category="Stage 900-950";
		}
		else if (stage>950 && stage <=1000)
		{
			category="Stage 950-1000";
		}
		return category;
	}

	/// <summary>
	/// Collection ids 1 to 25 map to tile types; any other id gives Invalid.
	/// </summary>
	public static ETileType FindTileTypeFromCollectionId(int id)
	{
		ETileType type = ETileType.Invalid;

		switch (id)
		{
		case 1:
			type = ETileType.Bomb_M4;
			break;
		case 2:
			type = ETileType.Bomb_M5;
			break;
		case 3:
			type = ETileType.Bomb_M6;
			break;
		case 4:
			type = ETileType.Bomb_Clear;
			break;
		case 5:
			type = ETileType.Bomb_Explosive_3COMBO;
			break;
		case 6:
			type = ETileType.Bomb_Explosive_CrossDiagonal;
			break;
		case 7:
			type = ETileType.Bomb_Explosive_Chess;
			break;
		case 8:
			type = ETileType.Bomb_Explosive_5COMBO;
			break;
		case 9:
			type = ETileType.Bomb_Explosive_7COMBO;
			break;
		case 10:
			type = ETileType.Bomb_Explosive_Clear;
			break;
		case 11:
			type = ETileType.Explosive_Hor;
			break;
		case 12:
			type = ETileType.Explosive_Ver;
			break;
		case 13:
			type = ETileType.Explosive_3COMBO;
			break;
		case 14:
			type = ETileType.Explosive_CrossDiagonal;
			break;
		case 15:
			type = ETileType.Explosive_Chess;
			break;
		case 16:
			type = ETileType.Explosive_5COMBO;
			break;
		case 17:
			type = ETileType.Explosive_7COMBO;
			break;
		case 18:
			type = ETileType.Virus;
			break;
		case 19:
			type = ETileType.Rock;
			break;
		case 20:
			type = ETileType.Wire;
			break;
		case 21:
			type = ETileType.Crystal;
			break;
		case 22:
			type = ETileType.WeakVirus;
			break;
		case 23:
			type = ETileType.CrystalVirus;
			break;
		case 24:
			type = ETileType.CrystalWeakVirus;
			break;
		case 25:
			type = ETileType.Lizard;
			break;
		}

		return type;
	}

	/// <summary>
	/// Matches the loaded scene name exactly; scenes other than the three listed give an empty
	/// prefix.
	/// </summary>
	public static string GetEventLabelPrefix()
	{
		string scene = Application.loadedLevelName;
		string prefix = string.Empty;

		if (scene.Equals("intro"))
			prefix = "Start Scene";
		else if (scene.Equals("map new"))
			prefix = "World Map";
		else if (scene.Equals("game"))
			prefix = "Game";

		return prefix;
	}

	/// <summary>
	/// Generated once and kept in PlayerPrefs under DEVICE_UUID, so later calls return the same
	/// value; PlayerPrefs.Save writes it out at once instead of waiting for the application to
	/// quit.
	/// </summary>
	public static string GetUniqueID()
	{
		string key = "DEVICE_UUID";
		string uuid = string.Empty;
		
		if (PlayerPrefs.HasKey(key))
		{
			uuid = PlayerPrefs.GetString(key);
		}
		else
		{
			uuid = System.Guid.NewGuid().ToString();
			PlayerPrefs.SetString(key, uuid);
			PlayerPrefs.Save();
		}

		return uuid;
	}

	public static bool IsIPhoneXDevice()
	{
		// The iPhone X reports itself as model iPhone10,3 or iPhone10,6.
		string model = SystemInfo.deviceModel;
		return model == "iPhone10,3" || model == "iPhone10,6";
	}

	public static void InvokeProgress(MonoBehaviour _behaviour, string _method, object _argument, float _delay)
	{
		_behaviour.Invoke(_method, _argument, _delay);
	}

	public static bool IS_CANVAS_VERSION 
	{
		get
		{
			return false;
		}
	}
}

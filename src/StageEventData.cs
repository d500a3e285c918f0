/*
 * Holds one stage event read from an XML node: numeric ids, an event type, a title, a description
 * and a story key. translateAllString overrides the base class's translation step. It turns the
 * story key into a list of localized story lines.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;


public class StageEventData : LocalStringContainingData {

	public StageEventData (XmlNode _n)
	{
		this.mIndex = Utility.XmlParseInt(_n, "index");
		this.mMapID = Utility.XmlParseInt(_n, "map_id");
		this.mImageIndex = Utility.XmlParseInt(_n, "image_index");
		this.mStoryKey = Utility.XmlParseString(_n, "story");
        // The raw integer is cast to EStageEventType without a range check, so an unknown number
        // yields an undefined enum value.
        int _type = Utility.XmlParseInt(_n, "type");
		this.mEventType = (EStageEventType)_type;
		string _title = Utility.XmlParseString(_n, "title");
		this.mTitle = _title;
		string _desc = Utility.XmlParseString(_n, "desc");
		this.mDesc = _desc;
	}

	/// <summary>
	/// Null until translateAllString has run.
	/// </summary>
	public List<string> storys
	{
		get; protected set;
	}
	public string quote
	{
		get; protected set;
	}

	protected override void translateAllString()
	{
		base.translateAllString();
		string _storyString = Localization.Get(this.mStoryKey);
		// Splits the localized text on '/'; e.g. "a/b/c" gives three lines, and text with no slash
		// gives a single line.
		string[] _storys = _storyString.Split ('/');
		this.storys = new List<string>();
		foreach(string _s in _storys)
		{
			this.storys.Add(_s);
		}
	}

	public int index
	{
		get
		{
			return this.mIndex;
		}
	}
	public int mapID
	{
		get
		{
			return this.mMapID;
		}
	}
	public int imageIndex
	{
		get
		{
			return this.mImageIndex;
		}
	}
	public EStageEventType eventType
	{
		get
		{
			return this.mEventType;
		}
	}
	public string title
	{
		get
		{
			return this.mTitle;
		}
	}
	public string desc
	{
		get
		{
			return this.mDesc;
		}
	}
	public string storyKey
	{
		get
		{
			return this.mStoryKey;
		}
	}

	int mIndex;
	int mMapID;
	int mImageIndex;
	EStageEventType mEventType;
	string mStoryKey;
	string mTitle;
	string mDesc;
}

/*
 * Loads a chapter-based background image from Resources on Start, hides it on blind maps, and
 * scales it to the window width while keeping its aspect ratio.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundManager : MonoBehaviour
{
	private UITexture texture;
	public List<Texture> textures;

	void Start ()
	{
		texture = gameObject.GetComponent<UITexture>();
		if (texture == null) {
			CGLog.Error ("ATTACH UITexture");
		}

		if (GameManager.mapData.getIsBlind ()) {
			texture.alpha = 0f;
		}

		int episodeNum = GameManager.mapData.GetChapterNumber ();
		episodeNum--;
		if (episodeNum < 0) {
			episodeNum = 0;
		}

		int bg_num = 0;
		// Chapters 1 to 10 map straight to images 1 to 10; beyond that, chapter 12 gives
		// episodeNum 11, and 11 % 9 = 2 selects image 3.
		if (episodeNum <= 9) {
			bg_num = episodeNum + 1;
		} else if( episodeNum % 9 == 0) {
			bg_num = 10;
		} else {
			bg_num = (episodeNum % 9) + 1;
		}

		texture.mainTexture = Resources.Load<Texture> ("map_bg_canvas/map_" + bg_num);
        Vector2 window_size = Utility.WindowSize;

        texture.MakePixelPerfect();
        Vector3 size = texture.localSize;

        float ratio = window_size.x / size.x;
        size *= ratio;
        texture.width = (int)(size.x);
		texture.height = (int)(size.y);
    }
}

using UnityEngine;

[ExecuteInEditMode]
public class UILocalizeSprite : MonoBehaviour {	
	
	public bool localizeOnStart = false;
	public bool pixelPerfectOnLocalize = false;
		
	private UISprite sprite;
	
	void Start () {
		sprite = gameObject.GetComponent<UISprite>();
		
		if (localizeOnStart) {
			localize();
		}
	}
		
	/// <summary>
	/// Appends "_" plus the localized "suffix" to the sprite name, unless the name already ends
	/// with it.
	/// </summary>
	public void localize() {
		
		// 2. 접미어 체크
		if (sprite == null) return;		
		
		string suffix = Localization.Get("suffix");
		if (string.IsNullOrEmpty(suffix)) return;
		
		suffix = "_" + suffix;
		
		// 3. 끝 문자열 체크
		string str = sprite.spriteName;				
		// Substring throws if the sprite name is shorter than the suffix.
		if (str.Substring(str.Length - suffix.Length).Equals(suffix)) {
			return;
		}
		
		// 3. 문자열 치환 - str 끝에 접미어 붙이기
		str = str = str + suffix;
		
		// 4. 치환된 문자열 spriteName에 설정
		sprite.spriteName = str;
				
		// 5. 사이즈 적용
		if (pixelPerfectOnLocalize) {
			sprite.MakePixelPerfect();					
		}
	}
}

using UnityEngine;

/// <summary>
/// One row of the leaderboard in the options: rank, photo, name and star count.
/// </summary>
public class RankItemCell : MonoBehaviour
{
    public UILabel labelRank;
    public UILabel labelName;
    public UILabel labelScore;

    public UITexture texturePhoto;

    public void initItem(int _rank, Texture2D _photo_texture, string _photo_url, string _name, int _score, string _id)
    {
        labelRank.text = _rank.ToString();
        labelName.text = _name;
        labelScore.text = _score.ToString();

        // A loaded photo is used as it is; otherwise it is downloaded, from the cached friend data
        // when there is one.
        if (_photo_texture != null)
        {
            texturePhoto.mainTexture = _photo_texture;
        }
        else if (!string.IsNullOrEmpty(_photo_url))
        {
            string photo = _photo_url;

            FacebookUserDataForCache fbData = FBManager.sharedManager.getCacheData(_id);
            if (fbData != null)
            {
                photo = fbData.fbphoto;
            }

            WebTextureCacheManager.Instance.getTexture(photo, new WebTextureCacheCallback(onDownloadImage));
        }
    }

    protected void onDownloadImage(Texture2D texture)
    {
        texturePhoto.mainTexture = texture;
    }
}

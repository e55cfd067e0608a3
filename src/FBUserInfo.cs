/*
 * Classes shaped for Newtonsoft JSON reading of a user: its id and name, plus a nested
 * picture.data holding the url, a silhouette flag and the size.
 */
using Newtonsoft.Json;

[System.Serializable]
public class PictureData
{
    public string url { get; set; }
    public bool is_silhouette { get; set; }
    public int height { get; set; }
    public int width { get; set; }
}

public class Picture
{
    public PictureData data { get; set; }


}
public class FBUserInfo
{
    public string id { get; set; }
    public string name { get; set; }

    public Picture picture { get; set; }
}

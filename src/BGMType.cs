namespace YouYou
{
    /// <summary>
    /// 背景音乐，名字即 Resources/Audio/Bgm/ 下的音频名
    /// </summary>
    public enum BGMType
    {
        main,
        game
    }
}

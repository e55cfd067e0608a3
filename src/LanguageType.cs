/// <summary>
/// Languages the game can show; their order gives the int values 0 to 3.
/// </summary>
public enum LanguageType
{
    Chinese,
    English,
    German,
    Spanish
}

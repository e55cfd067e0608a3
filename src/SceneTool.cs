/*
 * Builds a resource name from a type code. Codes below 4 append the code to preName, so 2 with "p"
 * gives "p2"; 4 and 5 get fixed names, and any other code gives "".
 */
using UnityEngine;

public class SceneTool
{
    public static string GetResName(int type, string preName)
    {
        string name = "";
        if (type < 4)
            name = preName + type;
        else
        {
            if (type == 4)
                name = "xiaoshiban";
            if (type == 5)
                name = "zhangaiban";
        }
        return name;
    }
}

using UnityEngine;
/// <summary>
/// 这是关卡物体，在里面包含了方块、矿工、限制区、起点左边
/// </summary>
public class LevelObject : MonoBehaviour
{
    Transform front;
    Transform back;
    Transform start;
    Transform end;
    Transform Props;
    Transform walls;

    public Vector3 StartPos
    {
        get { return start.transform.position; }
    }
    public Vector3 EndPos
    {
        get { return end.transform.position; }
    }

    /// <summary>
    /// Moves the level to the origin, caches its named children and stretches x by whOffset. It
    /// also hides the first child of the Start and End markers.
    /// </summary>
    public void Init(float whOffset)
    {
        transform.position = Vector3.zero;

        front = ObjUtils.FindChild<Transform>(transform, "front");
        back = ObjUtils.FindChild<Transform>(transform, "back");
        start = ObjUtils.FindChild<Transform>(transform, "Start");
        end = ObjUtils.FindChild<Transform>(transform, "End");
        Props = ObjUtils.FindChild<Transform>(transform, "Props");
        walls = ObjUtils.FindChild<Transform>(transform, "walls");
        // The two-argument Vector3 leaves the z scale at 0.
        transform.localScale = new Vector3(whOffset, 1);
        start.GetChild(0).gameObject.SetActive(false);
        end.GetChild(0).gameObject.SetActive(false);
    }

    /// <summary>
    /// 随机产生
    /// </summary>
    public void Dull()
    {
        // Turns off one random group and turns on the rest. Hidden groups are found too, so a
        // group hidden by an earlier call comes back.
        OriganGroup[] Proparr = Props.GetComponentsInChildren<OriganGroup>(true);
        if (Proparr != null && Proparr.Length != 0)
        {
            int _index = Random.Range(0, Proparr.Length);
            for (int i = 0; i < Proparr.Length; i++)
            {
                Proparr[i].gameObject.SetActive(i != _index);
            }
        }
    }

    public void Restart()
    {

    }
}
